using UnityEngine;

public class InspectorCube : MonoBehaviour
{
    public CameraUIManager uiManager; // 인스펙트 UI 매니저
    public GameObject fixedCamera;    // 이 큐브에 대응하는 카메라

    [Header("Info")]
    public string placeName;          // 설명 제목
    [TextArea(3, 6)]
    public string description;        // 설명 본문

    /// <summary>
    /// Needs a collider on this object. uiManager must be assigned.
    /// </summary>
    private void OnMouseDown()
    {
        // Clicks do nothing outside inspect mode.
        if (!uiManager.isInspectMode) return;

        // 큐브에서 넘겨준 내용 전달
        uiManager.SwitchToFixedCamera(fixedCamera, gameObject, placeName, description);
    }
}
