// Stand-in for UnityEngine.Camera (Unity engine): the projection between world, viewport and screen, orthographic or perspective.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        // The first enabled camera tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (Camera c in FindObjectsOfType<Camera>())
                {
                    if (c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }
        public float aspect { get { return (float)pixelWidth / pixelHeight; } }

        // Half the view's height at distance 1 (perspective) or in world units (orthographic).
        private float HalfHeight { get { return orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);
        }

        // z is the distance in front of the camera.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 d = position - transform.position;
            Quaternion rot = transform.rotation;
            float x = Vector3.Dot(d, rot * Vector3.right), y = Vector3.Dot(d, rot * Vector3.up), z = Vector3.Dot(d, rot * Vector3.forward);
            float half = orthographic ? HalfHeight : HalfHeight * z;
            return new Vector3(0.5f + x / (2f * half * aspect), 0.5f + y / (2f * half), z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewPoint(ScreenToViewportPoint(position), position.z);
        }

        // From the near plane through the screen point: parallel to the view for orthographic, from the eye for perspective.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 v = ScreenToViewportPoint(pos);
            if (orthographic)
            {
                return new Ray(ViewPoint(v, nearClipPlane), transform.rotation * Vector3.forward);
            }
            Vector3 dir = ViewPoint(v, 1f) - transform.position;
            return new Ray(transform.position + dir * nearClipPlane, dir);
        }

        // The world point at viewport (x, y) and distance z in front of the camera.
        private Vector3 ViewPoint(Vector3 viewport, float z)
        {
            Quaternion rot = transform.rotation;
            float half = orthographic ? HalfHeight : HalfHeight * z;
            return transform.position + rot * new Vector3((viewport.x - 0.5f) * 2f * half * aspect, (viewport.y - 0.5f) * 2f * half, z);
        }
    }
}
