/*
 * Toggles a set of lamp objects with E while a Player-tagged collider is inside this object's
 * trigger. The trigger callbacks set playerInRange and show the prompt, and Update reads that flag
 * every frame.
 */
using UnityEngine;
using TMPro;

public class LightSwitch : MonoBehaviour
{
    public GameObject[] lamps;           // ← LightsHolder 제외, 실제 조명 오브젝트들만!
    public TMP_Text messageText;

    private bool playerInRange = false;
    /// <summary>
    /// Lamps count as off at start whatever their scene state, so the first press turns all of them
    /// on.
    /// </summary>
    private bool isOn = false;

    void Start()
    {
        if (messageText != null)
            messageText.gameObject.SetActive(false);
    }

    void Update()
    {
        if (playerInRange && Input.GetKeyDown(KeyCode.E))
        {
            ToggleLights();
        }
    }

    void ToggleLights()
    {
        isOn = !isOn;

        // 실제 조명 오브젝트만 껐다 켰다!
        foreach (GameObject lamp in lamps)
        {
            if (lamp != null)
                lamp.SetActive(isOn);
        }

        // Refreshes the prompt so it offers the opposite of the new state.
        if (messageText != null)
            messageText.text = isOn ? "Press E to turn OFF lights" : "Press E to turn ON lights";
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            playerInRange = true;
            if (messageText != null)
            {
                // Text is set before showing so it reflects the latest state.
                messageText.text = isOn ? "Press E to turn OFF lights" : "Press E to turn ON lights";
                messageText.gameObject.SetActive(true);
            }
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            // Leaving only stops E from toggling, and the lamps keep their state.
            playerInRange = false;
            if (messageText != null)
                messageText.gameObject.SetActive(false);
        }
    }
}
