// Stand-in for UnityEngine.Debug's line drawing (Unity engine): lines show in the editor's scene view only, a build draws nothing.
namespace UnityEngine
{
    public static partial class Debug
    {
        public static void DrawRay(Vector3 start, Vector3 dir, Color color)
        {
        }
    }
}
