// Stand-in for UnityEngine.QueryTriggerInteraction (Unity engine): whether a physics query sees trigger colliders.
namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }
}
