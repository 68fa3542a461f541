/*
 * Shows and hides one parent object, which is forced hidden in Start; each ToggleLights call, such
 * as from a button, flips it.
 */
using UnityEngine;

public class LightToggleManager : MonoBehaviour
{
    [Header("Lights Holder (Parent Object)")]
    public GameObject lightsHolder;

    private bool isOn = false;

    void Start()
    {
        // 맨 처음에는 끄기
        lightsHolder.SetActive(isOn);
    }

    // 버튼 클릭할 때 실행
    public void ToggleLights()
    {
        isOn = !isOn;
        lightsHolder.SetActive(isOn);
    }
}
