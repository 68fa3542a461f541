/*
 * Starts an asynchronous Addressables scene load by address, which in the default mode replaces
 * the loaded scenes; the returned handle is not kept.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;


public class indoor_view : MonoBehaviour
{
    public void LoadIndoor()
    {
        Addressables.LoadSceneAsync("Assets/ArchVizPRO_Interior_Vol.7_URP/3D SCENE/ArchVizPRO_Interior_Vol.7_URP.unity");
        Debug.Log("loading scene");
    }


}
