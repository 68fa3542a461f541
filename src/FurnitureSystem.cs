using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// ───────────────────────────────────────────────────────────────
/// 가구 배치 시스템
///   1) 배치/편집 모드
///      - 마우스로 가구 이동, R로 회전
///      - F / 마우스 좌클릭 = 설치 확정
///      - 우클릭 = 취소 (새 가구는 삭제, 편집 중이던 가구는 원위치)
///      - 설정 시 탑다운 카메라 적용
///   2) 근처 가구 팝업 (Remove / Edit)
///      - Remove : 삭제
///      - Edit   : 편집 진입
/// </summary>
public class FurnitureSystem : MonoBehaviour
{
    /// <summary>
    /// One catalogue entry. name is the button label, prefab is what StartPlacing instantiates, and
    /// icon is used both on the button and as the drag icon.
    /// </summary>
    [System.Serializable]
    public class FurnitureData
    {
        public string name;
        public GameObject prefab;
        public Sprite icon;
    }

    /// <summary>
    /// Categories are matched to the category panel's buttons by position, so their order must
    /// follow the button order in the hierarchy.
    /// </summary>
    [System.Serializable]
    public class FurnitureCategory
    {
        public string categoryName;          // 카테고리 이름
        public List<FurnitureData> items;    // 해당 카테고리의 가구 목록
    }

    [Header("Categories")]
    public List<FurnitureCategory> categories;          // 카테고리 목록

    // 선택 사항 UI (Inspector에서 비워두면 사용하지 않음)
    [Header("UI Panels")]
    public GameObject categoryPanel;
    public GameObject itemPanel;
    public Transform itemContent;
    public GameObject itemButtonPrefab;
    public GameObject placementUI;

    // Interaction popup — Remove / Edit only
    public GameObject interactionPanel;
    public Button interactionRemoveButton;
    public Button interactionEditButton;

    [Header("References")]
    public Transform player;
    /// <summary>
    /// Height of the horizontal plane that furniture slides on. Placed objects always sit at
    /// groundY + placementYExtraOffset.
    /// </summary>
    public float groundY;
    public MonoBehaviour playerMovement;                 // 플레이어 이동 스크립트
    public MonoBehaviour cameraController;               // 플레이어 시점 회전 스크립트

    [Header("Placement Settings")]
    public float placementOffset = 1.5f;
    public float placementYExtraOffset = 0.02f;

    [Header("Rotation")]
    public float rotationSpeed = 120f;

    [Header("Placement Camera")]
    // 가구 배치/편집(Edit) 시 플레이어 카메라 조작을 막고 탑다운 카메라로 변경할지 여부
    public bool useTopDownCameraWhilePlacing = true;
    public float topDownCameraHeight = 3f;
    /// <summary>
    /// Only x and z are used. Yaw is always taken from the player, or from the camera when there is
    /// no player.
    /// </summary>
    public Vector3 topDownCameraEulerAngles = new Vector3(80f, 0f, 0f);

    [Header("Drag Icon")]
    public Canvas uiCanvas;
    public Image dragIconImage;

    /// <summary>
    /// Set in Awake, so with more than one FurnitureSystem the last one to wake wins.
    /// </summary>
    public static FurnitureSystem Instance;

    private GameObject currentObject;       // 현재 배치 중인 오브젝트
    private GameObject nearbyObject;        // 팝업을 켠 근처 오브젝트
    private bool isPlacing = false;         // 배치 모드 여부
    private bool isUIMode = false;          // UI 모드(카테고리/아이템 선택창) 여부
    private bool isRotating = false;        // 현재 회전 중인지 여부 (R 키)

    // Drag flow flags
    private bool isDraggingUI = false;      // 드래그(아이템 → 월드 드롭) 중
    private bool destroyCurrentOnCancel = false; // true = 새로 배치 (취소 시 destroy), false = 편집 (취소 시 원위치)

    // 편집 진입 시점의 원위치/회전 저장 (취소 시 복귀용)
    private Vector3 savedEditPosition;
    private Quaternion savedEditRotation;

    // 카메라 포즈 저장/복원
    private Transform mainCameraTransform;
    private Transform savedCameraParent;
    private Vector3 savedCameraLocalPosition;
    private Quaternion savedCameraLocalRotation;
    private bool cameraPoseSaved = false;

    public bool debugLogs = true;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // 패널 초기화 (UI는 비활성화해야 함)
        if (categoryPanel) categoryPanel.SetActive(false);
        if (itemPanel) itemPanel.SetActive(false);
        if (placementUI) placementUI.SetActive(false);
        if (interactionPanel) interactionPanel.SetActive(false);

        // Player 태그로 찾기 (Inspector 연결이 안 되어 있을 때 대비)
        if (player == null)
        {
            GameObject found = GameObject.FindGameObjectWithTag("Player");
            if (found) player = found.transform;
        }

        // 마우스 숨기기 및 잠금
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // 버튼 리스너 등록
        SetupCategoryButtons();

        if (debugLogs)
            Debug.Log($"[FurnitureSystem] Start. interactionPanel={(interactionPanel != null ? interactionPanel.name : "NULL")}, removeBtn={(interactionRemoveButton != null ? interactionRemoveButton.name : "NULL")}, editBtn={(interactionEditButton != null ? interactionEditButton.name : "NULL")}", this);

        // Interaction popup buttons
        if (interactionRemoveButton != null)
            interactionRemoveButton.onClick.AddListener(RemoveNearbyObject);
        else if (debugLogs)
            Debug.LogWarning("[FurnitureSystem] interactionRemoveButton is not assigned.", this);

        if (interactionEditButton != null)
            interactionEditButton.onClick.AddListener(EditNearbyObject);
        else if (debugLogs)
            Debug.LogWarning("[FurnitureSystem] interactionEditButton is not assigned.", this);

        // Canvas 자동 탐색
        if (uiCanvas == null)
            uiCanvas = FindFirstObjectByType<Canvas>();

        // 아이콘 초기 상태
        if (dragIconImage != null)
        {
            dragIconImage.gameObject.SetActive(false);
            // If the icon were a raycast target it would sit under the pointer, IsPointerOverUI
            // would stay true, and HandleObjectDragging would stop moving the object.
            dragIconImage.raycastTarget = false;
        }
    }

    // ---------------------
    // 카테고리 버튼 연결
    // ---------------------
    void SetupCategoryButtons()
    {
        if (categoryPanel == null) return;

        // Start has hidden the panel already, so inactive buttons are searched too.
        Button[] categoryButtons = categoryPanel.GetComponentsInChildren<Button>(true);
        // Categories without a matching button get no listener and cannot be opened. Buttons
        // beyond the category count are left untouched.
        for (int i = 0; i < categories.Count; i++)
        {
            if (i < categoryButtons.Length)
            {
                // The loop variable is copied so each listener keeps its own index.
                int index = i;
                // This also drops any listeners assigned in the Inspector.
                categoryButtons[i].onClick.RemoveAllListeners();
                categoryButtons[i].onClick.AddListener(() => OpenCategory(index));
            }
        }
    }

    // ---------------------
    // UI 카테고리 → 아이템 선택
    // ---------------------
    public void OpenCategory(int index)
    {
        if (index < 0 || index >= categories.Count) return;

        // UI 미사용 설정이면 아무 일도 하지 않음
        if (categoryPanel == null || itemPanel == null || itemContent == null || itemButtonPrefab == null)
            return;

        categoryPanel.SetActive(false);
        itemPanel.SetActive(true);

        // Destroy is deferred to the end of the frame, so the old buttons are still children while
        // the new ones are appended.
        foreach (Transform child in itemContent)
            Destroy(child.gameObject);

        foreach (FurnitureData item in categories[index].items)
        {
            GameObject btn = Instantiate(itemButtonPrefab, itemContent);

            // 텍스트
            Text txt = btn.GetComponentInChildren<Text>();
            if (txt) txt.text = item.name;

            // 아이콘
            Image icon = btn.transform.Find("Icon")?.GetComponent<Image>();
            if (icon && item.icon) icon.sprite = item.icon;

            // ----------------------------
            // 드래그 이벤트
            // ----------------------------
            EventTrigger trigger = btn.AddComponent<EventTrigger>();

            // Drag Start
            EventTrigger.Entry beginDragEntry = new EventTrigger.Entry();
            beginDragEntry.eventID = EventTriggerType.BeginDrag;
            // Each BeginDrag instantiates a new object. StartPlacing discards an unconfirmed piece
            // from an earlier drag.
            beginDragEntry.callback.AddListener((data) =>
            {
                StartPlacing(item.prefab);
                isDraggingUI = true;

                ShowDragIcon(item.icon);
                UpdateDragIconPosition();
            });

            // Dragging
            EventTrigger.Entry dragEntry = new EventTrigger.Entry();
            dragEntry.eventID = EventTriggerType.Drag;
            dragEntry.callback.AddListener((data) =>
            {
                UpdateDragIconPosition();
            });

            // EndDrag (마우스 업)
            EventTrigger.Entry endDragEntry = new EventTrigger.Entry();
            // Dropping only ends the drag. The object stays in placement until F or left click
            // confirms it, or right click cancels it.
            endDragEntry.eventID = EventTriggerType.EndDrag;
            endDragEntry.callback.AddListener((data) =>
            {
                // 실제 설치는 클릭/F 로 수행, 배치 모드는 유지
                isDraggingUI = false;
                HideDragIcon();
            });

            trigger.triggers.Add(beginDragEntry);
            trigger.triggers.Add(dragEntry);
            trigger.triggers.Add(endDragEntry);
        }
    }

    public void BackToCategories()
    {
        if (itemPanel) itemPanel.SetActive(false);
        if (categoryPanel) categoryPanel.SetActive(true);
    }

    // ---------------------
    // 배치 모드 중 플레이어 조작 차단
    // ---------------------
    void TogglePlayer(bool enable)
    {
        if (playerMovement) playerMovement.enabled = enable;
        if (cameraController) cameraController.enabled = enable;
    }

    // ---------------------
    // 가구 이동
    // ---------------------
    void HandleObjectDragging()
    {
        if (currentObject == null) return;
        // While the pointer is over UI the object keeps its last position instead of jumping under
        // the panels.
        if (IsPointerOverUI()) return;

        Camera cam = Camera.main;
        if (cam == null) return;

        Ray ray = cam.ScreenPointToRay(Input.mousePosition);
        Plane plane = new Plane(Vector3.up, new Vector3(0, groundY, 0));
        // Raycast returns false when the ray is parallel to the plane or points away from it, for
        // example above the horizon. The object then stays where it was.
        if (plane.Raycast(ray, out float enter))
        {
            Vector3 point = ray.GetPoint(enter);
            // Only the hit x and z are used. For example, groundY 0 with offset 0.02 gives y =
            // 0.02.
            currentObject.transform.position = new Vector3(point.x, groundY + placementYExtraOffset, point.z);
        }
    }

    // ---------------------
    // 가구 회전
    // ---------------------
    void RotateObject()
    {
        if (currentObject == null) return;
        // rotationSpeed is in degrees per second. At 120, a full turn takes 3 seconds, or 2° per
        // frame at 60 fps.
        currentObject.transform.Rotate(0f, rotationSpeed * Time.deltaTime, 0f);
    }

    // ---------------------
    // 업데이트 루프
    // ---------------------
    void Update()
    {
        HandlePanelToggle();
        ApplyCursorState();

        // 배치 모드 처리
        if (isPlacing && currentObject != null)
        {
            // Moving comes before confirm, so the position that gets confirmed is this frame's
            // mouse point.
            HandleObjectDragging();

            // R 누르는 동안 회전
            isRotating = Input.GetKey(KeyCode.R);
            if (isRotating) RotateObject();

            // F 키 = 설치 확정
            if (Input.GetKeyDown(KeyCode.F))
                ConfirmPlacement();

            // 좌클릭 = 설치 확정 (UI 위는 제외)
            if (Input.GetMouseButtonDown(0) && !IsPointerOverUI())
                ConfirmPlacement();

            // 우클릭 = 배치 취소
            if (Input.GetMouseButtonDown(1))
                CancelPlacement();
        }

        // 드래그 아이콘 위치 갱신
        if (isDraggingUI)
        {
            UpdateDragIconPosition();
        }
    }

    // ---------------------
    // 근처 오브젝트 지정
    // ---------------------
    public void OnFurnitureProximityEnter(GameObject obj)
    {
        if (obj == null) return;

        nearbyObject = obj;

        if (debugLogs)
            Debug.Log($"[FurnitureSystem] ProximityEnter: nearbyObject='{obj.name}', isPlacing={isPlacing}, isUIMode={isUIMode}", this);

        // 배치/편집 중에는 팝업(Remove/Edit) 숨김
        if (isPlacing) return;
        // nearbyObject is recorded before these checks, so Remove and Edit can still target it
        // while the popup is held back.
        if (isUIMode) return;

        if (interactionPanel)
        {
            interactionPanel.SetActive(true);
            // Moves the popup to the end of its siblings so it draws over the other UI under the
            // same parent.
            interactionPanel.transform.SetAsLastSibling();

            // 혹시 CanvasGroup alpha 0 상태면 켜기
            CanvasGroup cg = interactionPanel.GetComponent<CanvasGroup>();
            if (cg != null)
            {
                cg.alpha = 1f;
                cg.interactable = true;
                cg.blocksRaycasts = true;
            }

            ApplyCursorState();
            if (debugLogs)
                Debug.Log($"[FurnitureSystem] interactionPanel activated. activeSelf={interactionPanel.activeSelf}", this);
        }
        else if (debugLogs)
        {
            Debug.LogWarning("[FurnitureSystem] interactionPanel is not assigned.", this);
        }
    }

    public void OnFurnitureProximityExit(GameObject obj)
    {
        // Leaving a different object does not clear the current target, but the popup is hidden on
        // any exit.
        if (nearbyObject == obj)
            nearbyObject = null;

        if (debugLogs)
            Debug.Log($"[FurnitureSystem] ProximityExit: obj='{(obj != null ? obj.name : "NULL")}'", this);

        if (interactionPanel)
        {
            interactionPanel.SetActive(false);
        }
        ApplyCursorState();

        // 편집/배치 취소는 하지 않음 (Edit가 트리거 밖에서도 동작해야 함)
    }

    // ---------------------
    // 마우스가 UI 위인지 확인
    // ---------------------
    bool IsPointerOverUI()
    {
        // With no EventSystem the pointer never counts as over UI, so left click always confirms.
        if (EventSystem.current == null) return false;
        return EventSystem.current.IsPointerOverGameObject();
    }

    // ---------------------
    // 커서 상태
    // ---------------------
    void ApplyCursorState()
    {
        // The cursor is freed while the catalogue is open, during placement, or while the
        // Remove/Edit popup is shown. Otherwise it is locked.
        bool needCursor = isUIMode || isPlacing || (interactionPanel != null && interactionPanel.activeSelf);
        Cursor.lockState = needCursor ? CursorLockMode.None : CursorLockMode.Locked;
        Cursor.visible = needCursor;
    }

    // ---------------------
    // UI 토글 (Z)
    // ---------------------
    void HandlePanelToggle()
    {
        if (Input.GetKeyDown(KeyCode.Z))
        {
            // Z is ignored while placing. The item panel is always closed here, so reopening
            // starts at the categories.
            if (isPlacing) return;    // 배치 중에는 패널 열지 않음
            isUIMode = !isUIMode;

            // 기본 UI 미사용 상태면 패널 토글하지 않음
            if (categoryPanel) categoryPanel.SetActive(isUIMode);
            if (itemPanel) itemPanel.SetActive(false);
        }
    }

    // ---------------------
    // 근처 오브젝트 선택 → 배치 모드
    // ---------------------
    /// <summary>
    /// 해당 가구 선택 → 편집(배치) 모드 진입
    /// </summary>
    public void SelectObject(GameObject obj)
    {
        if (obj == null) return;
        if (isPlacing) return; // 이미 배치/편집 중이면 무시
        currentObject = obj;
        // An edited object is existing furniture, so cancel restores it instead of destroying it.
        destroyCurrentOnCancel = false;

        // 원위치/회전 저장
        savedEditPosition = currentObject.transform.position;
        savedEditRotation = currentObject.transform.rotation;

        isPlacing = true;
        isDraggingUI = false;
        isUIMode = false;

        // UI 패널 닫기
        if (categoryPanel) categoryPanel.SetActive(false);
        if (itemPanel) itemPanel.SetActive(false);

        TogglePlayer(false);
        if (placementUI) placementUI.SetActive(true);

        // 상호작용 UI는 숨김
        if (interactionPanel) interactionPanel.SetActive(false);

        // 배치용 카메라로 전환
        EnterPlacementCameraView();

        ApplyCursorState();
    }

    // ---------------------
    // 신규 배치 시작 (UI 드래그)
    // ---------------------
    public void StartPlacing(GameObject prefab)
    {
        if (prefab == null) return;

        // 기존 배치중인 오브젝트가 있으면 제거
        if (currentObject != null) Destroy(currentObject);

        // 프리팹 생성
        currentObject = Instantiate(prefab);
        destroyCurrentOnCancel = true;
        isPlacing = true;

        // 플레이어 앞쪽에 배치
        if (player != null)
        {
            Vector3 forward = player.forward;
            forward.y = 0f;
            // The facing is flattened so the object is placed level. For example, a player at the
            // origin facing +z with offset 1.5 and groundY 0 gives (0, 0.02, 1.5).
            forward.Normalize();

            currentObject.transform.position = player.position + forward * placementOffset;
            currentObject.transform.position = new Vector3(
                currentObject.transform.position.x,
                groundY + placementYExtraOffset,
                currentObject.transform.position.z
            );
            // Only the player's yaw is copied, so the piece stays upright.
            currentObject.transform.rotation = Quaternion.Euler(0, player.eulerAngles.y, 0);
        }

        TogglePlayer(false);
        if (placementUI) placementUI.SetActive(true);

        // 배치용 카메라로 전환
        EnterPlacementCameraView();
    }

    // ---------------------
    // 배치 확정
    // ---------------------
    public void ConfirmPlacement()
    {
        if (currentObject != null)
        {
            // Every confirmed piece carries a FurnitureProximityInteract whose system points here.
            // One already on the prefab is reused, not duplicated.
            FurnitureProximityInteract proximity = currentObject.GetComponent<FurnitureProximityInteract>();
            if (proximity == null) proximity = currentObject.AddComponent<FurnitureProximityInteract>();
            proximity.system = this;
        }

        // This also runs with no current object; then it only resets state and restores the
        // camera.
        currentObject = null;
        isPlacing = false;
        isDraggingUI = false;
        destroyCurrentOnCancel = false;
        TogglePlayer(true);
        if (placementUI) placementUI.SetActive(false);

        ExitPlacementCameraView();     // 카메라 되돌림 (바꾼 적 없으면 no-op)

        // 설치 후 플레이어 마우스 조작 복원
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    // ---------------------
    // 근처 오브젝트 삭제
    // ---------------------
    void RemoveNearbyObject()
    {
        if (debugLogs)
            Debug.Log($"[FurnitureSystem] RemoveNearbyObject clicked. nearbyObject='{(nearbyObject != null ? nearbyObject.name : "NULL")}', isPlacing={isPlacing}", this);

        if (nearbyObject == null) return;

        // 배치/편집 중에는 삭제 금지
        if (isPlacing) return;

        Destroy(nearbyObject);
        nearbyObject = null;

        if (interactionPanel) interactionPanel.SetActive(false);
    }

    // ---------------------
    // 근처 오브젝트 편집 (Edit)
    // ---------------------
    void EditNearbyObject()
    {
        if (debugLogs)
            Debug.Log($"[FurnitureSystem] EditNearbyObject clicked. nearbyObject='{(nearbyObject != null ? nearbyObject.name : "NULL")}', isPlacing={isPlacing}", this);

        if (nearbyObject == null) return;
        if (isPlacing) return; // 배치/편집 중에는 Edit 진입 금지
        SelectObject(nearbyObject);
    }

    // ---------------------
    // 배치 취소 (우클릭 / Exit)
    // ---------------------
    public void CancelPlacement()
    {
        // 새로 배치한 경우만 파괴, 편집(Edit) 모드는 원위치로 복귀
        if (currentObject)
        {
            if (destroyCurrentOnCancel)
            {
                Destroy(currentObject);
            }
            else
            {
                // Restores the pose saved when SelectObject started the edit.
                currentObject.transform.position = savedEditPosition;
                currentObject.transform.rotation = savedEditRotation;
            }
        }

        currentObject = null;
        isPlacing = false;
        isDraggingUI = false;
        destroyCurrentOnCancel = false;

        TogglePlayer(true);
        if (placementUI) placementUI.SetActive(false);

        ExitPlacementCameraView();  // 카메라 되돌림 (바꾼 적 없으면 no-op)

        // 설치 후 플레이어 마우스 조작 복원
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;
    }

    // ---------------------
    // 드래그 아이콘
    // ---------------------
    void ShowDragIcon(Sprite icon)
    {
        if (dragIconImage == null) return;

        if (icon != null) dragIconImage.sprite = icon;
        dragIconImage.gameObject.SetActive(true);
    }

    void HideDragIcon()
    {
        if (dragIconImage == null) return;
        dragIconImage.gameObject.SetActive(false);
    }

    void UpdateDragIconPosition()
    {
        if (dragIconImage == null) return;

        RectTransform rt = dragIconImage.rectTransform;

        if (uiCanvas == null)
        {
            rt.position = Input.mousePosition;
            return;
        }

        // An overlay canvas uses screen coordinates, so the mouse position applies directly.
        if (uiCanvas.renderMode == RenderMode.ScreenSpaceOverlay)
        {
            rt.position = Input.mousePosition;
            return;
        }

        // Camera and world-space canvases need a camera to turn the mouse point into world space.
        Camera cam = uiCanvas.worldCamera != null ? uiCanvas.worldCamera : Camera.main;
        if (cam == null)
        {
            rt.position = Input.mousePosition;
            return;
        }

        // Fails when the mouse ray misses the canvas plane. The screen position is used as a
        // fallback.
        if (RectTransformUtility.ScreenPointToWorldPointInRectangle(uiCanvas.transform as RectTransform,
                                                                   Input.mousePosition,
                                                                   cam,
                                                                   out Vector3 world))
        {
            rt.position = world;
        }
        else
        {
            rt.position = Input.mousePosition;
        }
    }

    // ---------------------
    // 배치 중 카메라 강제 탑다운
    // ---------------------
    void EnterPlacementCameraView()
    {
        if (!useTopDownCameraWhilePlacing) return;

        Camera cam = Camera.main;
        if (cam == null) return;

        mainCameraTransform = cam.transform;

        // The pose is saved only on the first entry. A second StartPlacing while already top-down
        // must not overwrite it with the top-down pose.
        if (!cameraPoseSaved)
        {
            savedCameraParent = mainCameraTransform.parent;
            savedCameraLocalPosition = mainCameraTransform.localPosition;
            savedCameraLocalRotation = mainCameraTransform.localRotation;
            cameraPoseSaved = true;
        }

        // Detached so the parent (for example the player) no longer moves the camera. World pose
        // is kept until it is set below.
        if (mainCameraTransform.parent != null)
            mainCameraTransform.SetParent(null, true);

        // For example, an object at (2, 0.02, 5) with height 3 puts the camera at (2, 3.02, 5).
        Vector3 focusPos = currentObject != null ? currentObject.transform.position : (player != null ? player.position : Vector3.zero);
        mainCameraTransform.position = focusPos + Vector3.up * topDownCameraHeight;

        float yaw = player != null ? player.eulerAngles.y : mainCameraTransform.eulerAngles.y;
        mainCameraTransform.rotation = Quaternion.Euler(topDownCameraEulerAngles.x, yaw, topDownCameraEulerAngles.z);
    }

    void ExitPlacementCameraView()
    {
        // Does nothing when the top-down view was never entered, for example when
        // useTopDownCameraWhilePlacing is off.
        if (!cameraPoseSaved) return;
        if (mainCameraTransform == null) return;

        // worldPositionStays is false because the saved local pose is applied right after.
        mainCameraTransform.SetParent(savedCameraParent, false);
        mainCameraTransform.localPosition = savedCameraLocalPosition;
        mainCameraTransform.localRotation = savedCameraLocalRotation;
        // Cleared so the next entry saves a fresh pose.
        cameraPoseSaved = false;
        mainCameraTransform = null;
    }
}
