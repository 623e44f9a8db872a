// Stand-in for UnityEngine.SceneManagement (scene loads at the end of the frame: non-persistent objects go, the new scene starts empty).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName ?? ""; } }
    }

    public static class SceneManager
    {
        // Scene names in load order: a scene's build index is its place here.
        static readonly List<string> buildOrder = new List<string>();
        static string activeScene = "";
        static string pendingLoad;
        static readonly List<AsyncOperation> operations = new List<AsyncOperation>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene() { return new Scene(activeScene); }

        public static void LoadScene(string sceneName) { pendingLoad = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation { sceneName = sceneName };
            operations.Add(op);
            return op;
        }

        // Runs after the frame's deferred destroys.
        internal static void EndOfFrame()
        {
            foreach (AsyncOperation op in operations.ToArray())
            {
                // Progress grows by 0.3 each end of frame up to 0.9, so an allowed load activates
                // on the third EndOfFrame, whatever the scene. Unity's timing follows the real
                // loading work.
                if (op.progress < 0.9f)
                    op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.progress >= 0.9f && op.allowSceneActivation)
                {
                    operations.Remove(op);
                    Load(op.sceneName);
                    op.progress = 1f;
                    op.isDone = true;
                }
            }
            if (pendingLoad != null)
            {
                string name = pendingLoad;
                pendingLoad = null;
                Load(name);
            }
        }

        /// <summary>
        /// Any name is accepted and gives an empty scene, while Unity refuses to load a scene that
        /// is not in the build settings.
        /// </summary>
        static void Load(string name)
        {
            if (name == null)
                return;
            Scene old = GetActiveScene();
            List<GameObject> survivors = new List<GameObject>();
            foreach (GameObject go in Engine.objects.ToArray())
            {
                if (go.destroyed || go.isAsset || go.transform.parent != null)
                    continue;
                if (go.dontDestroyOnLoad)
                    survivors.Add(go);
                else
                    Engine.DestroyNow(go);
            }
            if (!buildOrder.Contains(name))
                buildOrder.Add(name);
            activeScene = name;
            Time.timeSinceLevelLoad = 0f;
            if (sceneUnloaded != null)
                sceneUnloaded(old);
            if (sceneLoaded != null)
                sceneLoaded(GetActiveScene(), LoadSceneMode.Single);
            int index = buildOrder.IndexOf(name);
            foreach (GameObject go in survivors)
                if (!go.destroyed)
                    foreach (Transform part in go.GetComponentsInChildren<Transform>())
                        part.gameObject.SendMessage("OnLevelWasLoaded", index, SendMessageOptions.DontRequireReceiver);
        }

        internal static void ResetState()
        {
            buildOrder.Clear();
            activeScene = "";
            pendingLoad = null;
            operations.Clear();
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
