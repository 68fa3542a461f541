using UnityEngine;
using TMPro;

/// <summary>
/// Inspect UI manager. A clicked InspectorCube hands over its own fixed camera and its place's name
/// and description; the view switches to that camera and the inspect UI shows the text.
/// </summary>
public class CameraUIManager : MonoBehaviour
{
    // Set in the scene. Nothing in code turns it on, and outside it cubes ignore clicks.
    public bool isInspectMode = false;

    public GameObject mainCamera;
    public GameObject inspectUI;
    public TMP_Text placeNameText;
    public TMP_Text descriptionText;

    private GameObject currentCamera;   // the camera that shows now
    private GameObject hiddenCube;      // the cube whose own camera shows

    public void SwitchToFixedCamera(GameObject fixedCamera, GameObject cube, string placeName, string description)
    {
        // The main camera shows until the first cube is clicked.
        if (currentCamera == null) currentCamera = mainCamera;
        currentCamera.SetActive(false);
        currentCamera = fixedCamera;
        currentCamera.SetActive(true);

        placeNameText.text = placeName;
        descriptionText.text = description;
        inspectUI.SetActive(true);

        // The clicked cube is hidden so it does not block its own camera; the one hidden before shows again.
        if (hiddenCube != null) hiddenCube.SetActive(true);
        hiddenCube = cube;
        hiddenCube.SetActive(false);
    }
}
