// Stand-in for the engine's scenes and the Addressables package, not them: scenes are built by the host's registered
// builders (Engine.RegisterScene), and a load completes at the start of the next frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle
    {
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.ResourceManagement.AsyncOperations;

    public static class Addressables
    {
        /// <summary>Replaces the open scene with the one under key, a frame later. An unknown key logs an error.</summary>
        public static AsyncOperationHandle LoadSceneAsync(object key)
        {
            string k = key as string;
            if (k == null || !Engine.scenes.ContainsKey(k))
                Debug.LogError($"Addressables: no scene under the key '{key}'.");
            else
                Engine.pendingScene = k;
            return new AsyncOperationHandle();
        }
    }
}
