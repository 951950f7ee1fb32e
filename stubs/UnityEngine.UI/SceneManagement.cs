// Stand-in for Unity's UnityEngine.SceneManagement: no scenes exist here; a load request is recorded and answered with a finished operation.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The scene names asked for, oldest first (for tests).
        public static readonly List<string> requestedScenes = new List<string>();

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            requestedScenes.Add(sceneName);
            return new AsyncOperation();
        }
    }
}
