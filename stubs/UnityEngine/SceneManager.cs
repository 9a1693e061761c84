// Stand-in for UnityEngine.SceneManagement (Unity engine): the player's Build Settings are the host's scene list; a load
// replaces the scene's objects at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    // One entry of the Build Settings: a name, the component types of its root objects, and two optional steps:
    // sizes runs once the root objects stand, before the fill (to give an array field its size); setup runs after the
    // fill, before the scene wakes (to leave a referenced object inactive).
    public class BuildScene
    {
        public string name;
        public Type[] roots;
        public Action sizes, setup;
        public BuildScene(string name, params Type[] roots) { this.name = name; this.roots = roots; }
    }

    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static readonly List<BuildScene> buildSettings = new List<BuildScene>();
        static Scene active = new Scene { buildIndex = -1 };

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(int sceneBuildIndex) { LoadSceneAsync(sceneBuildIndex); }
        public static void LoadScene(string sceneName) { LoadSceneAsync(sceneName); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(buildSettings.FindIndex(s => s.name == sceneName));
        }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return LoadSceneAsync(sceneName);
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildSettings.Count)
                throw new ArgumentException("Scene " + sceneBuildIndex + " is not in the build settings");
            AsyncOperation op = new AsyncOperation();
            op.onActivate = () => Engine.endOfFrame += () =>
            {
                if (op.isDone) return;
                if (!op.allowSceneActivation) { op.progress = 0.9f; op.onActivate(); return; }
                active = new Scene { name = buildSettings[sceneBuildIndex].name, buildIndex = sceneBuildIndex };
                Engine.LoadScene(buildSettings[sceneBuildIndex]);
                op.progress = 1f;
                op.isDone = true;
            };
            op.onActivate();
            return op;
        }
    }
}
