// Stand-in for UnityEngine.Behaviour (Unity engine): a component that can be switched on and off.
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool enabledSelf = true;

        // Switching a script sends OnEnable/OnDisable when its object is active.
        public bool enabled
        {
            get { return enabledSelf; }
            set
            {
                if (enabledSelf != value)
                {
                    enabledSelf = value;
                    if (this is MonoBehaviour)
                    {
                        ((MonoBehaviour)this).Sync();
                    }
                }
            }
        }

        public bool isActiveAndEnabled { get { return enabledSelf && gameObject.activeInHierarchy; } }
    }
}
