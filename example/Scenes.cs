using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>The player's movement script. The walk line moves the player only while it is enabled.</summary>
public class PlayerMovement : MonoBehaviour
{
}

/// <summary>
/// The scenes, built in code as their scene files would hold them and wired as the Inspector would wire them.
/// The art is blank: boxes of each piece's size and named empty sprites.
/// </summary>
public static class Scenes
{
    public const string First = "Start";
    /// <summary>
    /// The scene is registered under its full asset path. J8 expects the active scene's name to be
    /// only the file name, without the folder or .unity.
    /// </summary>
    public const string Interior = "Assets/ArchVizPRO_Interior_Vol.7_URP/3D SCENE/ArchVizPRO_Interior_Vol.7_URP.unity";

    /// <summary>The interior holds FurnitureSystem, or FurnitureManager in its place.</summary>
    public static void Register(bool furnitureManager)
    {
        // Each scene is built by a delegate when it loads. The interior's lambda captures the
        // flag, so one Register call fixes which catalogue every later load builds.
        Engine.RegisterScene(First, BuildFirst);
        Engine.RegisterScene(Interior, () => BuildInterior(furnitureManager));
    }

    static void BuildFirst()
    {
        // Camera.main finds this camera by the MainCamera tag.
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        new GameObject("EventSystem", typeof(EventSystem));
        GameObject canvas = Ui("Canvas", null, typeof(Canvas));
        indoor_view loader = new GameObject("SceneLoader").AddComponent<indoor_view>();
        // J8 expects SceneLoader to be gone once the interior has loaded.
        Btn("Indoor", canvas, loader.LoadIndoor);
    }

    static void BuildInterior(bool furnitureManager)
    {
        // With the bottom pivot, the 0.1 high box at y -0.1 spans y -0.1 to 0, so its top is the
        // floor level. It has a collider but no renderer.
        Box("Floor", null, new Vector3(0, -0.1f, 0), new Vector3(20, 0.1f, 20), false);
        new GameObject("EventSystem", typeof(EventSystem));

        // The Rigidbody lets the switch's trigger and the pieces' triggers meet the player.
        // Kinematic and without gravity, it stays wherever the code puts it.
        GameObject player = new GameObject("Player", typeof(BoxCollider), typeof(Rigidbody), typeof(PlayerMovement));
        player.tag = "Player";
        // The collider runs from the feet at y 0 to y 1.8.
        player.GetComponent<BoxCollider>().center = new Vector3(0, 0.9f, 0);
        player.GetComponent<BoxCollider>().size = new Vector3(0.6f, 1.8f, 0.6f);
        player.GetComponent<Rigidbody>().isKinematic = true;
        player.GetComponent<Rigidbody>().useGravity = false;
        GameObject cam = new GameObject("Main Camera", typeof(Camera));
        cam.tag = "MainCamera";
        // After placement, J1 expects the camera back under the player at this local pose.
        cam.transform.SetParent(player.transform, false);
        // The eye is at 1.6 and tilted 20 degrees down.
        cam.transform.localPosition = new Vector3(0, 1.6f, 0);
        cam.transform.localRotation = Quaternion.Euler(20, 0, 0);

        GameObject canvas = Ui("Canvas", null, typeof(Canvas));
        GameObject categoryPanel = Ui("CategoryPanel", canvas);
        Btn("Seating", categoryPanel);
        Btn("Tables", categoryPanel);
        GameObject itemPanel = Ui("ItemPanel", canvas);
        GameObject content = Ui("Content", itemPanel);
        Button back = Btn("Back", itemPanel);
        GameObject placementUI = Ui("PlacementUI", canvas);

        // This button has no parent and is marked as a prefab, so it is only an asset. J1 reads
        // its icon through the child named Icon.
        GameObject itemButton = Ui("ItemButton", null, typeof(Button), typeof(Image));
        Ui("Label", itemButton, typeof(Text));
        Ui("Icon", itemButton, typeof(Image));
        Engine.MarkPrefab(itemButton);
        // FurnitureManager lifts a piece by half its height, so its pieces have their pivot at their centre.
        float pivot = furnitureManager ? 0.5f : 0f;
        GameObject chair = Piece("Chair", new Vector3(0.5f, 1f, 0.5f), pivot), sofa = Piece("Sofa", new Vector3(2f, 0.9f, 0.9f), pivot);
        GameObject table = Piece("Table", new Vector3(1.2f, 0.75f, 0.8f), pivot), lamp = Piece("Floor Lamp", new Vector3(0.4f, 1.6f, 0.4f), pivot);

        if (furnitureManager)
        {
            FurnitureManager manager = new GameObject("FurnitureManager").AddComponent<FurnitureManager>();
            manager.categoryPanel = categoryPanel;
            manager.itemPanel = itemPanel;
            manager.itemPrefab = itemButton;
            manager.placementUI = placementUI;
            // The Check and Cancel buttons only get listeners from the manager. Unlike
            // FurnitureSystem's Exit, they get none here.
            manager.checkButton = Btn("Check", placementUI);
            manager.cancelButton = Btn("Cancel", placementUI);
            manager.editUI = Ui("EditUI", canvas);
            manager.moveButton = Btn("Move", manager.editUI);
            manager.deleteButton = Btn("Delete", manager.editUI);
            manager.playerMovement = player.GetComponent<PlayerMovement>();
            manager.gridPlane = new GameObject("Grid", typeof(Renderer));
            // The grid is a flat 10 by 10 plane around its origin, and it stays hidden until the
            // manager shows it.
            manager.gridPlane.GetComponent<Renderer>().localBounds = new Bounds(Vector3.zero, new Vector3(10, 0, 10));
            manager.gridPlane.SetActive(false);
            manager.categories = new List<FurnitureManager.FurnitureCategory>
            {
                new FurnitureManager.FurnitureCategory { name = "Seating", icon = new Sprite("SeatingIcon"), items = new List<FurnitureManager.FurnitureData> { ManagerItem(chair), ManagerItem(sofa) } },
                new FurnitureManager.FurnitureCategory { name = "Tables", icon = new Sprite("TablesIcon"), items = new List<FurnitureManager.FurnitureData> { ManagerItem(table), ManagerItem(lamp) } },
            };
            back.onClick.AddListener(manager.BackToCategories);
        }
        else
        {
            FurnitureSystem system = new GameObject("FurnitureSystem").AddComponent<FurnitureSystem>();
            system.categoryPanel = categoryPanel;
            system.itemPanel = itemPanel;
            system.itemContent = content.transform;
            system.itemButtonPrefab = itemButton;
            system.placementUI = placementUI;
            // The Exit button cancels placement directly. The test presses it as "Exit".
            Btn("Exit", placementUI, system.CancelPlacement);
            system.interactionPanel = Ui("InteractionPanel", canvas, typeof(CanvasGroup));
            system.interactionRemoveButton = Btn("Remove", system.interactionPanel);
            system.interactionEditButton = Btn("Edit", system.interactionPanel);
            system.player = player.transform;
            system.playerMovement = player.GetComponent<PlayerMovement>();
            system.uiCanvas = canvas.GetComponent<Canvas>();
            system.dragIconImage = Ui("DragIcon", canvas, typeof(Image)).GetComponent<Image>();
            system.categories = new List<FurnitureSystem.FurnitureCategory>
            {
                new FurnitureSystem.FurnitureCategory { categoryName = "Seating", items = new List<FurnitureSystem.FurnitureData> { SystemItem(chair), SystemItem(sofa) } },
                new FurnitureSystem.FurnitureCategory { categoryName = "Tables", items = new List<FurnitureSystem.FurnitureData> { SystemItem(table), SystemItem(lamp) } },
            };
            // Back is wired in both branches, so the item panel can always return to the
            // categories.
            back.onClick.AddListener(system.BackToCategories);
        }

        GameObject guide = Ui("GuidePanel", canvas, typeof(GuidePanelController));
        GuidePanelController guidePanel = guide.GetComponent<GuidePanelController>();
        guidePanel.pages = new[]
        {
            Label("Page1", guide, "Z opens the furniture catalogue."),
            Label("Page2", guide, "Drag an item into the room; R turns it, F or a click places it."),
            Label("Page3", guide, "Walk up to a piece to remove or move it; E at the switch turns the lights."),
        };
        guidePanel.nextButton = Btn("Next", guide);
        guidePanel.prevButton = Btn("Prev", guide);
        guidePanel.closeButton = Btn("Close", guide);
        // The pages and buttons are wired before the panel is hidden. Only the Guide button opens
        // it.
        guide.SetActive(false);
        Btn("Guide", canvas, guidePanel.OpenPanel);

        GameObject inspectUI = Ui("InspectUI", canvas);
        CameraUIManager inspect = new GameObject("InspectManager").AddComponent<CameraUIManager>();
        inspect.isInspectMode = true;
        inspect.mainCamera = cam;
        inspect.inspectUI = inspectUI;
        inspect.placeNameText = Ui("PlaceName", inspectUI, typeof(TMP_Text)).GetComponent<TMP_Text>();
        inspect.descriptionText = Ui("Description", inspectUI, typeof(TMP_Text)).GetComponent<TMP_Text>();
        // The inspect UI starts hidden. A cube click shows it.
        inspectUI.SetActive(false);
        Cube(inspect, "KitchenCube", new Vector3(-2, 0, 6), "Kitchen", "An open kitchen with an island.");
        Cube(inspect, "WindowCube", new Vector3(2, 0, 6), "Window", "A tall window facing the garden.");

        GameObject holder = new GameObject("LightsHolder");
        GameObject lamp1 = new GameObject("Lamp1"), lamp2 = new GameObject("Lamp2");
        lamp1.transform.SetParent(holder.transform, false);
        lamp2.transform.SetParent(holder.transform, false);
        lamp1.transform.localPosition = new Vector3(-3, 2.5f, 3);
        // The lamps sit 2.5 up, 6 apart, under one holder. This lets the Lights button switch them
        // all through the holder.
        lamp2.transform.localPosition = new Vector3(3, 2.5f, 3);
        LightToggleManager lights = new GameObject("LightToggleManager").AddComponent<LightToggleManager>();
        lights.lightsHolder = holder;
        Btn("Lights", canvas, lights.ToggleLights);
        // The bottom pivot makes the switch span x 4.25 to 5.75 and y 0 to 2, so "walk 5 0" puts
        // the player inside it. It has no renderer.
        GameObject lightSwitch = Box("LightSwitch", null, new Vector3(5, 0, 0), new Vector3(1.5f, 2, 1.5f), false);
        // The box is a trigger, so the player walks into it instead of being stopped.
        lightSwitch.GetComponent<BoxCollider>().isTrigger = true;
        LightSwitch switchScript = lightSwitch.AddComponent<LightSwitch>();
        switchScript.lamps = new[] { lamp1, lamp2 };
        switchScript.messageText = Ui("SwitchPrompt", canvas, typeof(TMP_Text)).GetComponent<TMP_Text>();
    }

    static GameObject Ui(string name, GameObject parent, params Type[] types)
    {
        // RectTransform goes first, so the GameObject constructor gives a RectTransform instead of
        // a plain Transform.
        var all = new List<Type> { typeof(RectTransform) };
        all.AddRange(types);
        GameObject go = new GameObject(name, all.ToArray());
        // Passing false keeps the local pose as given, with no change to keep the world pose.
        if (parent != null) go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject Label(string name, GameObject parent, string text)
    {
        GameObject go = Ui(name, parent, typeof(Text));
        go.GetComponent<Text>().text = text;
        return go;
    }

    static Button Btn(string label, GameObject parent, UnityAction onClick = null)
    {
        // The object is named after its label, so a button is found by the same word it shows.
        GameObject go = Ui(label, parent, typeof(Button), typeof(Image));
        Label("Label", go, label);
        if (onClick != null) go.GetComponent<Button>().onClick.AddListener(onClick);
        return go.GetComponent<Button>();
    }

    /// <summary>A box with a renderer and a collider of its size, its pivot at its bottom or, with pivot 0.5, its centre.</summary>
    static GameObject Box(string name, GameObject parent, Vector3 position, Vector3 size, bool renderer = true, float pivot = 0)
    {
        GameObject go = new GameObject(name, typeof(BoxCollider));
        if (parent != null) go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = position;
        // The centre's height is size.y × (0.5 − pivot). For the 1 high chair, pivot 0 gives a
        // centre of 0.5, so the box stands on its position. Pivot 0.5 gives 0, so the box sits
        // around its position.
        var local = new Bounds(new Vector3(0, size.y * (0.5f - pivot), 0), size);
        go.GetComponent<BoxCollider>().center = local.center;
        go.GetComponent<BoxCollider>().size = size;
        if (renderer) go.AddComponent<Renderer>().localBounds = local;
        return go;
    }

    static GameObject Piece(string name, Vector3 size, float pivot)
    {
        GameObject piece = Box(name, null, Vector3.zero, size, true, pivot);
        // The Furniture tag marks pieces for selection. Marking the piece as a prefab keeps it out
        // of the scene, so only its "(Clone)" copies are live.
        piece.tag = "Furniture";
        Engine.MarkPrefab(piece);
        return piece;
    }

    static FurnitureSystem.FurnitureData SystemItem(GameObject prefab) =>
        new FurnitureSystem.FurnitureData { name = prefab.name, prefab = prefab, icon = new Sprite(prefab.name + "Icon") };

    static FurnitureManager.FurnitureData ManagerItem(GameObject prefab) =>
        new FurnitureManager.FurnitureData { itemName = prefab.name, prefab = prefab, icon = new Sprite(prefab.name + "Icon") };

    static void Cube(CameraUIManager manager, string name, Vector3 position, string placeName, string description)
    {
        InspectorCube cube = Box(name, null, position, Vector3.one).AddComponent<InspectorCube>();
        cube.uiManager = manager;
        cube.placeName = placeName;
        cube.description = description;
        cube.fixedCamera = new GameObject(placeName + "Camera", typeof(Camera));
        // Each cube gets a fixed camera at half its x, 2 up and at z 1. The kitchen cube at x -2
        // gives (-1, 2, 1). The camera stays off until its cube is clicked.
        cube.fixedCamera.transform.position = new Vector3(position.x / 2, 2f, 1f);
        cube.fixedCamera.transform.rotation = Quaternion.Euler(20, 0, 0);
        cube.fixedCamera.SetActive(false);
    }
}
