/*
 * Runs a furniture catalogue and placement mode. Z toggles a UI mode that shows category buttons,
 * and picking a category fills the item panel with buttons built from itemPrefab. Choosing an item
 * spawns its prefab and switches the main camera to an orthographic top-down view. While placing,
 * each frame moves the piece under the mouse, turns it with the scroll wheel and confirms it on a
 * left click off UI; otherwise a left click selects the root of a hit object tagged Furniture and
 * shows Move and Delete. ToggleTopDownView(true) saves the camera state that ConfirmPlacement and
 * CancelPlacement restore.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using TMPro;

public class FurnitureManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the latest awakened instance, so a second manager in the scene would replace
    /// the first.
    /// </summary>
    public static FurnitureManager Instance;

    [Header("Categories")]
    public GameObject categoryPanel;
    public GameObject itemPanel;
    public GameObject itemPrefab;

    [Header("Placement UI")]
    public GameObject placementUI;
    public UnityEngine.UI.Button checkButton;
    public UnityEngine.UI.Button cancelButton;

    [Header("Edit UI")]
    public GameObject editUI;
    public UnityEngine.UI.Button moveButton;
    public UnityEngine.UI.Button deleteButton;

    [Header("Placement References")]
    public MonoBehaviour playerMovement; 
    public GameObject gridPlane;

    [Header("Placement Settings")]
    public LayerMask placementLayer;
    /// <summary>
    /// Extra height added on top of half the renderer's height while the piece follows the mouse.
    /// </summary>
    public float groundOffset; 
    /// <summary>
    /// Serves both as the screen depth passed to ScreenToWorldPoint and as the camera's height
    /// above the piece in top-down view, which keeps the two matched.
    /// </summary>
    public float topDownHeight = 10f;
    /// <summary>
    /// Degrees of turn per unit of scroll axis; with the default 150, a scroll reading of 0.1 turns
    /// the piece 15 degrees.
    /// </summary>
    public float rotationSpeed = 150f;

    // Camera Backup
    private Vector3 originalCamPos;
    private Quaternion originalCamRot;
    private bool originalOrtho;
    private float originalOrthoSize;
    /// <summary>
    /// Set only by StartPreview; Update keeps running placement while either this or isPlacing is
    /// true.
    /// </summary>
    private bool isDragging = false;

    [Header("Furniture Data")]
    public List<FurnitureCategory> categories;

    /// <summary>
    /// The piece being placed or moved. ConfirmPlacement leaves it in the scene, and
    /// CancelPlacement destroys it or puts it back.
    /// </summary>
    private GameObject currentObject;
    /// <summary>
    /// Furniture root picked by a click; Move and Delete act on it.
    /// </summary>
    private GameObject selectedObject;
    
    private bool isPlacing = false;
    /// <summary>
    /// Flipped by Z; together with isPlacing it decides whether the cursor is free or locked.
    /// </summary>
    private bool isUIMode = false;
    
    /// <summary>
    /// Holds only the colliders this manager switched off, so EnableColliders leaves colliders that
    /// were already disabled alone.
    /// </summary>
    private List<Collider> disabledColliders = new List<Collider>();

    // Set by Move, so Cancel puts the existing piece back instead of destroying it.
    private bool isMovingExisting = false;
    private Vector3 movingFromPosition;
    private Quaternion movingFromRotation;

    /// <summary>
    /// Serializable so categories and their items can be filled in the Inspector; list order is
    /// matched to the order of the buttons under categoryPanel.
    /// </summary>
    [System.Serializable]
    public class FurnitureCategory
    {
        public string name;
        public Sprite icon;
        public List<FurnitureData> items;
    }

    [System.Serializable]
    public class FurnitureData
    {
        public string itemName;
        public GameObject prefab; 
        public Sprite icon;  
    }

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        categoryPanel.SetActive(false);
        itemPanel.SetActive(false);
        placementUI.SetActive(false);
        editUI.SetActive(false);

        checkButton.onClick.AddListener(ConfirmPlacement);
        cancelButton.onClick.AddListener(CancelPlacement);
        
        moveButton.onClick.AddListener(StartMovingSelected);
        deleteButton.onClick.AddListener(DeleteSelected);

        SetupCategoryButtons();
        // Locks and hides the cursor at start, since neither UI mode nor placement is on yet.
        UpdateCursorState();
    }

    void Update()
    {
        HandleInput();

        // While a piece is being placed, clicks go to UpdatePlacement rather than selecting
        // objects.
        if ((isPlacing || isDragging) && currentObject != null)
        {
            UpdatePlacement();
        }
        else
        {
            HandleSelection();
        }
    }

    void HandleInput()
    {
        // Leaving UI mode hides both panels and drops the selection, but leaves a placement in
        // progress as it is.
        if (Input.GetKeyDown(KeyCode.Z))
        {
            isUIMode = !isUIMode;
            
            if(isUIMode)
            {
                ShowCategories();
            }
            else
            {
                categoryPanel.SetActive(false);
                itemPanel.SetActive(false);
                Deselect(); 
            }
            
            UpdateCursorState();
        }
    }

    void UpdateCursorState()
    {
        if (isUIMode || isPlacing)
        {
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true; 
        }
        else
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }
    }

    void SetupCategoryButtons()
    {
        // includeInactive is true because categoryPanel is hidden when Start runs, and its buttons
        // would otherwise not be found.
        UnityEngine.UI.Button[] catButtons = categoryPanel.GetComponentsInChildren<UnityEngine.UI.Button>(true);

        // Buttons are paired with categories by their order in the hierarchy; extra categories get
        // no button, and extra buttons are not touched.
        for (int i = 0; i < categories.Count; i++)
        {
            if (i < catButtons.Length)
            {
                // A copy of the loop variable, so that each lambda keeps its own index instead of
                // sharing i.
                int index = i;
                catButtons[i].onClick.RemoveAllListeners(); 
                catButtons[i].onClick.AddListener(() => ShowItems(index));
            }
        }
    }

    public void ShowCategories()
    {
        categoryPanel.SetActive(true);
        itemPanel.SetActive(false);
    }

    public void ShowItems(int categoryIndex)
    {
        // Out-of-range indices are ignored, and the panels stay as they are.
        if (categoryIndex < 0 || categoryIndex >= categories.Count)
            return;

        categoryPanel.SetActive(false);
        itemPanel.SetActive(true);

        // Find searches only direct children named Content.
        Transform contentTransform = itemPanel.transform.Find("Content");
        if (contentTransform == null) {
            Debug.LogError("Content not found inside ItemPanel.");
            return;
        }

        // Destroy takes effect at the end of the frame, so the old buttons are gone before the
        // next frame.
        foreach (Transform child in contentTransform) Destroy(child.gameObject);

        foreach (var data in categories[categoryIndex].items)
        {
            GameObject newButtonObj = Instantiate(itemPrefab, contentTransform);
            
            // The label is looked up as a legacy UI Text; an item button without one keeps its
            // prefab text.
            var text = newButtonObj.GetComponentInChildren<UnityEngine.UI.Text>();
            if (text != null) text.text = data.itemName;
            
            Transform iconT = newButtonObj.transform.Find("Icon");
            if (iconT != null)
            {
                var img = iconT.GetComponent<UnityEngine.UI.Image>();
                if (img != null && data.icon != null) img.sprite = data.icon;
            }

            DraggableUIItem drag = newButtonObj.AddComponent<DraggableUIItem>();
            drag.data = data;

            UnityEngine.UI.Button btn = newButtonObj.GetComponent<UnityEngine.UI.Button>();
            if (btn == null) btn = newButtonObj.AddComponent<UnityEngine.UI.Button>();

            // A click goes through StartPlacing, which spawns the piece and goes straight into the
            // dropped state.
            btn.onClick.AddListener(() => StartPlacing(data));
        }
    }

    public void BackToCategories()
    {
        itemPanel.SetActive(false);
        categoryPanel.SetActive(true);
    }

    // --- Placement & Dragging Logic ---

    public void StartPreview(FurnitureData data)
    {
        // A piece already held in currentObject is destroyed before the new one is spawned.
        if (currentObject != null) Destroy(currentObject);

        currentObject = Instantiate(data.prefab);
        isMovingExisting = false;
        // Colliders stay off while the piece follows the mouse and come back on in
        // ConfirmPlacement.
        DisableColliders(currentObject);

        isDragging = true;
        isPlacing = true;
        
        // This must come after Instantiate, because the camera and the grid are centred on the new
        // piece's position.
        ToggleTopDownView(true); // Switch to TopDown

        placementUI.SetActive(true);
        
        UpdateCursorState();
    }

    public void FinalizeDrop()
    {
        if (currentObject == null) return;

        // Ends the drag but keeps isPlacing, so the piece still follows the mouse until Check,
        // Cancel or a click confirms it.
        isDragging = false;
        isPlacing = true;
        gridPlane.SetActive(true);
        
        placementUI.SetActive(true);
        itemPanel.SetActive(false);
        categoryPanel.SetActive(false);
        
        UpdateCursorState();
    }
    
    /// <summary>
    /// Because preview and drop run back to back, isDragging is set and cleared within this one
    /// call.
    /// </summary>
    public void StartPlacing(FurnitureData data)
    {
        StartPreview(data);
        FinalizeDrop();
    }

    void UpdatePlacement()
    {
        if (Camera.main == null || currentObject == null) return;

        // TopDown Movement
        Vector3 mousePos = Input.mousePosition;
        // The camera looks straight down from topDownHeight above the piece, so this depth lands
        // near the ground; y is overwritten just after.
        mousePos.z = topDownHeight;
        Vector3 worldPos = Camera.main.ScreenToWorldPoint(mousePos);
        
        worldPos.y = 0f; 

        Renderer rend = currentObject.GetComponentInChildren<Renderer>();
        if (rend != null)
        {
            // Places the piece's position at half the first renderer's world height plus
            // groundOffset; for example, a 2-unit-tall renderer with offset 0.1 gives y = 1.1.
            worldPos.y += rend.bounds.extents.y + groundOffset;
        }

        currentObject.transform.position = worldPos;

        float scroll = Input.GetAxis("Mouse ScrollWheel");
        if (scroll != 0)
        {
            currentObject.transform.Rotate(Vector3.up, scroll * rotationSpeed);
        }
        
        // The same click that starts placement can confirm it only on a later frame, because
        // HandleSelection and UpdatePlacement never both run in one Update. A press over UI is left
        // to its button (Check, Cancel), as in HandleSelection.
        if (Input.GetMouseButtonDown(0) && !(EventSystem.current != null && EventSystem.current.IsPointerOverGameObject()))
        {
            ConfirmPlacement();
        }
    }
    
    /// <summary>
    /// Enabling saves the camera's position, rotation, projection and size before overriding them,
    /// and disabling restores those saved values. A second enable before a disable would save the
    /// top-down state in place of the original.
    /// </summary>
    void ToggleTopDownView(bool enable)
    {
        Camera cam = Camera.main;
        if (cam == null) return;

        if (enable)
        {
            originalCamPos = cam.transform.position;
            originalCamRot = cam.transform.rotation;
            originalOrtho = cam.orthographic;
            originalOrthoSize = cam.orthographicSize;

            cam.orthographic = true;
            // An orthographic size of 5 shows 10 world units vertically.
            cam.orthographicSize = 5f;
            
            Vector3 centerPos = currentObject.transform.position;
            cam.transform.position = new Vector3(centerPos.x, centerPos.y + topDownHeight, centerPos.z);
            // A pitch of 90 degrees points the camera straight down.
            cam.transform.rotation = Quaternion.Euler(90f, 0f, 0f);

            if (playerMovement != null) playerMovement.enabled = false;
            
            if(gridPlane != null) 
            {
                gridPlane.SetActive(true);
                // The grid sits 0.01 above the piece's centre height at the moment the view is
                // entered.
                gridPlane.transform.position = new Vector3(centerPos.x, centerPos.y + 0.01f, centerPos.z);
            }
        }
        else
        {
            cam.transform.position = originalCamPos;
            cam.transform.rotation = originalCamRot;
            cam.orthographic = originalOrtho;
            cam.orthographicSize = originalOrthoSize;

            if (playerMovement != null) playerMovement.enabled = true;
            
            if(gridPlane != null) gridPlane.SetActive(false);
        }
    }

    public void ConfirmPlacement()
    {
        if (currentObject == null) return;

        // Colliders come back on before the reference is dropped, so raycasts can select the piece
        // again.
        EnableColliders();
        // Clearing the reference leaves the piece in the scene as placed furniture.
        currentObject = null; 

        isPlacing = false;
        isDragging = false;
        
        ToggleTopDownView(false);
        placementUI.SetActive(false);
        
        // In UI mode the category panel comes back for the next choice.
        if(isUIMode) ShowCategories();
        UpdateCursorState();
    }

    public void CancelPlacement()
    {
        // Cancelling destroys a new piece. A piece moved through StartMovingSelected goes back to
        // where it was, with its colliders on again.
        if (currentObject != null)
        {
            if (isMovingExisting)
            {
                currentObject.transform.position = movingFromPosition;
                currentObject.transform.rotation = movingFromRotation;
                EnableColliders();
            }
            else Destroy(currentObject);
        }
        // Cleared in every case, including when there was no piece.
        currentObject = null;

        isPlacing = false;
        isDragging = false;
        
        // Restores the camera even when no piece was held.
        ToggleTopDownView(false);
        placementUI.SetActive(false);
        
        if(isUIMode) ShowCategories();
        UpdateCursorState();
    }

    // --- Selection & Editing Logic ---

    void HandleSelection()
    {
        if (Camera.main == null)
            return;

        // Clicks over any UI element are ignored, so pressing Move or Delete keeps the selection.
        bool pointerOverUI = EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        if (Input.GetMouseButtonDown(0) && !pointerOverUI)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            // A click that hits nothing keeps the selection; a hit on an object whose root is not
            // tagged Furniture clears it.
            if (Physics.Raycast(ray, out RaycastHit hit))
            {
                // Find the root parent of the hit collider
                GameObject root = hit.collider.transform.root.gameObject;
                
                // Only the topmost root is checked, so the Furniture tag must be on the root and
                // not on a child.
                if (root.CompareTag("Furniture"))
                {
                    SelectObject(root);
                }
                else
                {
                    Deselect();
                }
            }
        }
    }

    void SelectObject(GameObject obj)
    {
        selectedObject = obj;
        editUI.SetActive(true);
    }

    void Deselect()
    {
        selectedObject = null;
        editUI.SetActive(false);
    }
    
    /// <summary>
    /// Reuses placement for an existing piece. Its pose is saved first so CancelPlacement can put
    /// it back; isDragging stays false.
    /// </summary>
    void StartMovingSelected()
    {
        if (selectedObject == null) return;
        
        currentObject = selectedObject;
        isMovingExisting = true;
        movingFromPosition = currentObject.transform.position;
        movingFromRotation = currentObject.transform.rotation;
        DisableColliders(currentObject);
        isPlacing = true;
        
        ToggleTopDownView(true); 

        placementUI.SetActive(true); 
        // The edit UI is hidden, but selectedObject still refers to the piece.
        editUI.SetActive(false);
        UpdateCursorState();
    }
    
    void DeleteSelected()
    {
        if (selectedObject == null) return;
        // Destroys the whole root, children included.
        Destroy(selectedObject);
        Deselect();
    }

    void DisableColliders(GameObject obj)
    {
        // Clearing first means colliders are tracked for only one object at a time.
        disabledColliders.Clear();
        Collider[] cols = obj.GetComponentsInChildren<Collider>();
        foreach (var c in cols)
        {
            if (c.enabled)
            {
                c.enabled = false;
                disabledColliders.Add(c);
            }
        }
    }

    void EnableColliders()
    {
        foreach (var c in disabledColliders)
            if (c != null) c.enabled = true;
        disabledColliders.Clear();
    }
}
