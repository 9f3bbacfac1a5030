// Stand-in for UnityEngine.SceneManagement.Scene (Unity engine): a handle on a loaded (or loading) scene.
using System.Linq;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData
    {
        public string name;
        public int buildIndex;
        public bool isLoaded;
    }

    public struct Scene
    {
        readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name { get { return data == null ? null : data.name; } }

        public bool isLoaded { get { return data != null && data.isLoaded; } }

        public GameObject[] GetRootGameObjects()
        {
            // An invalid scene gives an empty array here; Unity throws an ArgumentException.
            return data == null ? new GameObject[0] : EngineLoop.Roots(data);
        }
    }
}
