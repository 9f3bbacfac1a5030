// Stand-in for UnityEngine's rendering types (Unity engine): Renderer, MeshRenderer, ParticleSystem, Material,
// Sprite, Canvas, Shader globals and QualitySettings. Nothing is drawn; they keep their values.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;

        // Seen by the main camera: enabled, active and inside its view.
        public bool isVisible
        {
            get
            {
                Camera cam = Camera.main;
                if (!enabled || !gameObject.activeInHierarchy || cam == null)
                    return false;
                Vector3 p = cam.WorldToViewportPoint(transform.position);
                return p.z > 0f && p.x >= 0f && p.x <= 1f && p.y >= 0f && p.y <= 1f;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;

        public void Play()
        {
            isPlaying = true;
        }
    }

    public class Canvas : Behaviour
    {
    }

    public static class Shader
    {
        public static readonly Dictionary<string, Vector4> GlobalVectors = new Dictionary<string, Vector4>();
        public static readonly Dictionary<string, float> GlobalFloats = new Dictionary<string, float>();

        public static void SetGlobalColor(string name, Color value) { GlobalVectors[name] = value; }

        public static void SetGlobalVector(string name, Vector4 value) { GlobalVectors[name] = value; }

        public static void SetGlobalFloat(string name, float value) { GlobalFloats[name] = value; }
    }

    public static class QualitySettings
    {
        public static float shadowDistance = 150f;
    }
}
