/*
 * Shows one page of a guide at a time. Each page change updates currentPage and then calls
 * UpdateUI, which activates only the matching page object and enables the back and forward buttons
 * only where a neighbouring page exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class GuidePanelController : MonoBehaviour
{
    [Header("UI Panels")]
    public GameObject[] pages; // 여러 장의 가이드 이미지
    public int currentPage = 0;

    [Header("Buttons")]
    public Button nextButton;
    public Button prevButton;
    public Button closeButton;


    void Start()
    {
        // Syncs pages and buttons to the Inspector value of currentPage, which may be nonzero,
        // before any click happens.
        UpdateUI();

        if (closeButton != null)
            closeButton.onClick.AddListener(ClosePanel);
        if (nextButton != null)
            nextButton.onClick.AddListener(NextPage);
        if (prevButton != null)
            prevButton.onClick.AddListener(PrevPage);
    }

    public void OpenPanel()
    {
        gameObject.SetActive(true);
        // Reopening always restarts at the first page.
        currentPage = 0;
        UpdateUI();
    }

    public void ClosePanel()
    {
        gameObject.SetActive(false);
    }

    public void NextPage()
    {
        // With an empty pages array the bound is -1, so the page never advances.
        if (currentPage < pages.Length - 1)
        {
            currentPage++;
            UpdateUI();
        }
    }

    public void PrevPage()
    {
        if (currentPage > 0)
        {
            currentPage--;
            UpdateUI();
        }
    }

    void UpdateUI()
    {
        for (int i = 0; i < pages.Length; i++)
        {
            if (pages[i] != null)
                pages[i].SetActive(i == currentPage);
        }

        if (prevButton != null)
            prevButton.interactable = currentPage > 0;
        // For 3 pages, this stays enabled only while currentPage is 0 or 1.
        if (nextButton != null)
            nextButton.interactable = currentPage < pages.Length - 1;
    }
}
