// Stand-in for Unity's SceneManager and TextMeshPro's UI text: the host's loader builds a scene
// from its build index, and text is kept, not drawn.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        // Set by the host: builds a build index's scene, or returns false where there is none.
        public static Func<int, bool> loader;
        static int active;
        static int? asked;

        public static Scene GetActiveScene() => new() { buildIndex = active };

        public static void LoadScene(int sceneBuildIndex) => asked = sceneBuildIndex;

        // At the end of the frame: once the new scene is built, every object of the old one goes.
        internal static void Finish()
        {
            if (asked is int index)
            {
                asked = null;
                var old = Engine.scene.ToList();
                if (loader(index))
                {
                    old.ForEach(Object.Destroy);
                    active = index;
                }
            }
        }
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text;
    }
}
