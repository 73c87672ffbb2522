// Stand-in for Unity's scene loading (no Unity on this machine): the host registers code that builds
// each scene in place of the scene assets.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
    }

    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();

        /// <summary>
        /// Not Unity's: the host's scene, built in code when the scene loads.
        /// </summary>
        public static void AddScene(string sceneName, Action build) => s_Builders[sceneName] = build;

        /// <summary>
        /// Takes effect at the end of the frame: every object not kept by DontDestroyOnLoad is
        /// destroyed, then the scene is built.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (s_Builders.ContainsKey(sceneName))
                Engine.s_PendingScene = sceneName;
            else
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
        }
    }
}
