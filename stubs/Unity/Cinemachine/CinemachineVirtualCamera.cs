// Stand-in for Cinemachine (camera package): virtual cameras with priority, lens, Follow and LookAt, and the brain
// on the real camera that takes the pose and lens of the live one (the enabled one of highest priority).
using UnityEngine;

namespace Cinemachine
{
    [System.Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public int m_Priority = 10;
        public Transform m_Follow;
        public Transform m_LookAt;
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 10f };
        Transform followed;
        Vector3 followOffset;

        public Transform Follow
        {
            get { return m_Follow; }
            set { m_Follow = value; }
        }

        public Transform LookAt
        {
            get { return m_LookAt; }
            set { m_LookAt = value; }
        }

        // Keeps the offset to the Follow target that the camera had when it was given it, and aims at LookAt.
        internal void Track()
        {
            if (m_Follow != followed)
            {
                followed = m_Follow;
                if (followed != null)
                    followOffset = transform.position - followed.position;
            }
            if (followed != null)
                transform.position = followed.position + followOffset;
            if (m_LookAt != null)
                transform.LookAt(m_LookAt);
        }
    }

    public class CinemachineBrain : MonoBehaviour
    {
        void LateUpdate()
        {
            CinemachineVirtualCamera live = null;
            foreach (CinemachineVirtualCamera vcam in FindObjectsOfType<CinemachineVirtualCamera>())
                if (vcam.enabled && (live == null || vcam.m_Priority > live.m_Priority))
                    live = vcam;
            if (live == null)
                return;
            live.Track();
            Camera cam = GetComponent<Camera>();
            cam.transform.position = live.transform.position;
            cam.transform.rotation = live.transform.rotation;
            cam.orthographicSize = live.m_Lens.OrthographicSize;
        }
    }
}
