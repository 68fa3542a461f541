/*
 * Runs the example's scenes through Host with text input lines (press, drag, key, hold, walk,
 * click, mouse, scroll, rclick, wait), then checks the scene objects, the showing camera and the
 * UI objects Host can find. Most tests begin with Indoors, which starts the host, presses Indoor
 * and waits one frame so the queued scene load has landed before the test's own lines run. World
 * looks scene objects up by exact name and gives null once none is live; Shown asks Host for a UI
 * object by name. ClickOn and ScreenPoint turn world places into screen points through the camera,
 * so clicks and checks reach objects wherever the camera stands.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>One test a job of shared/jobs.md, then the rules the jobs rest on, each run through the example's own
/// scenes and input lines. The engine stand-in is static, so the tests run one at a time in this one class.</summary>
public class JobTests
{
    /// <summary>
    /// The wait covers the frame that the scene load queued by the Indoor press needs before the
    /// interior exists.
    /// </summary>
    static void Indoors(bool furnitureManager, params string[] lines)
    {
        Host.Start(furnitureManager);
        Host.Do("press Indoor");
        Host.Do("wait 1");
        foreach (string line in lines) Host.Do(line);
    }

    static void Do(params string[] lines) { foreach (string line in lines) Host.Do(line); }
    /// <summary>
    /// Copies are looked up under their "(Clone)" names, and a null result is how the tests check
    /// that a piece was destroyed.
    /// </summary>
    static GameObject World(string name) => Engine.Live().FirstOrDefault(go => go.name == name);
    static T The<T>() where T : UnityEngine.Object => UnityEngine.Object.FindFirstObjectByType<T>();
    static bool Shown(string name) => Host.Find(name) != null;
    /// <summary>
    /// The check is a distance, so within is a radius: with within 3, a screen point off by 2 in x
    /// and 2 in y (about 2.83) passes.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual, float within = 0.01f) =>
        Assert.True((expected - actual).magnitude < within, $"expected {expected}, got {actual}");

    /// <summary>Where the camera shows the object's pivot, without the depth.</summary>
    static Vector3 ScreenPoint(Camera cam, GameObject go) =>
        Vector3.Scale(cam.WorldToScreenPoint(go.transform.position), new Vector3(1, 1, 0));

    static void ClickOn(GameObject go)
    {
        // It aims at the centre of the collider box, not the pivot, and goes through the camera
        // that is showing, which is a place camera rather than the main one after a cube click.
        Vector3 s = Engine.ShowingCamera().WorldToScreenPoint(go.GetComponent<Collider>().bounds.center);
        Host.Do($"click {s.x} {s.y}");
    }

    [Fact]
    public void J1_catalogue_drag_places_a_piece_under_the_pointer()
    {
        Indoors(false, "key Z");
        Assert.True(Shown("Seating"));
        Do("press Seating");
        Assert.Equal("ChairIcon", Host.Find("Chair").transform.Find("Icon").GetComponent<Image>().sprite.name);
        Assert.True(Shown("Sofa"));

        // After the drag ends at screen (400, 200), the new copy must sit under that point within
        // 3 pixels, and the hidden drag icon must have followed the pointer there too.
        Do("drag Chair 400 200");
        GameObject chair = World("Chair(Clone)");
        Camera cam = Camera.main;
        Assert.Null(cam.transform.parent);
        Near(new Vector3(0, 3.02f, 1.5f), cam.transform.position);   // top-down over the piece's start, 1.5 ahead
        Assert.Equal(0, chair.transform.eulerAngles.y, 1);
        Near(new Vector3(400, 200, 0), ScreenPoint(cam, chair), 3);
        Assert.False(Shown("DragIcon"));
        Near(new Vector3(400, 200, 0), The<FurnitureSystem>().dragIconImage.transform.position);

        // Holding R for 30 takes the yaw from 0 to 60, so each of the 30 counts adds 2 degrees.
        Do("hold R 30");
        Assert.Equal(60, chair.transform.eulerAngles.y, 1);
        // F confirms: the piece gains its proximity popup, and the camera returns under the Player
        // at eye height 1.6.
        Do("key F");
        Assert.NotNull(chair.GetComponent<FurnitureProximityInteract>());
        Assert.Equal(World("Player").transform, cam.transform.parent);
        Near(new Vector3(0, 1.6f, 0), cam.transform.localPosition);

        Do("press Back");
        Assert.True(Shown("Seating"));
        Assert.False(Shown("Chair"));
    }

    [Fact]
    public void Placement_ignores_Z_and_cancel_destroys_a_new_piece_but_puts_an_edited_one_back()
    {
        // The second Z must not close the placement, since Back is still shown after it.
        Indoors(false, "key Z", "press Seating", "drag Sofa 400 200", "key Z");
        Assert.True(Shown("Back"));
        // A right click on a new piece destroys it and puts the camera back under the player.
        Do("rclick");
        Assert.Null(World("Sofa(Clone)"));
        Assert.NotNull(Camera.main.transform.parent);
        Do("drag Sofa 400 200", "press Exit");
        Assert.Null(World("Sofa(Clone)"));

        Do("drag Chair 400 200", "key F", "key Z", "walk 0.3 1.2");
        GameObject chair = World("Chair(Clone)");
        Vector3 placed = chair.transform.position;
        // The edit both moves and turns the chair, so the right click must restore its position
        // and its yaw of 0.
        Do("press Edit", "mouse 300 300", "hold R 10");
        Assert.NotEqual(placed, chair.transform.position);
        Do("rclick");
        Near(placed, chair.transform.position);
        Assert.Equal(0, chair.transform.eulerAngles.y, 1);
    }

    [Fact]
    public void J2_popup_at_a_placed_piece_edits_and_removes_it()
    {
        // Turned 60 degrees, the chair at z 1.45 still reaches the player at z 0.45 with its trigger box.
        Indoors(false, "key Z", "press Seating", "drag Chair 400 200", "hold R 30", "key F", "key Z", "walk 0 0.45");
        Assert.True(Shown("Remove"));
        // Walking to z -3 takes the player out of the chair's trigger box, which hides the popup.
        Do("walk 0 -3");
        Assert.False(Shown("Remove"));

        Do("walk 0.3 1.2", "press Edit", "mouse 300 300");
        GameObject chair = World("Chair(Clone)");
        Vector3 moved = chair.transform.position;
        // Once F has confirmed the edit, pointer moves no longer carry the chair.
        Do("key F", "mouse 400 300");
        Assert.Equal(moved, chair.transform.position);

        // Walking away and back re-enters the trigger at the moved chair, so the popup opens
        // again.
        Do("walk 0 -3", $"walk {moved.x} {moved.z}");
        Assert.True(Shown("Edit"));
        Do("press Remove");
        Assert.Null(World("Chair(Clone)"));
        Assert.False(Shown("Remove"));
    }

    [Fact]
    public void J3_manager_menu_places_in_top_down_view_and_edits()
    {
        Indoors(true, "key Z");
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        // In the manager setup, picking an item switches to an orthographic top-down view with a
        // Grid object.
        Do("press Seating", "press Chair");
        Camera cam = Camera.main;
        Assert.True(cam.orthographic);
        Assert.NotNull(World("Grid"));
        // A scroll of 0.1 turns the held piece from 0 to a yaw of 15 degrees.
        Do("mouse 400 400", "scroll 0.1");
        GameObject chair = World("Chair(Clone)");
        Near(new Vector3(400, 400, 0), ScreenPoint(cam, chair), 1);
        Assert.Equal(15, chair.transform.eulerAngles.y, 1);

        // Check returns to the perspective view and keeps the piece, which a click then selects
        // for Move or Delete.
        Do("press Check");
        Assert.False(cam.orthographic);
        Assert.NotNull(World("Chair(Clone)"));
        ClickOn(chair);
        Assert.True(Shown("Move"));
        Do("press Delete");
        Assert.Null(World("Chair(Clone)"));
    }

    [Fact]
    public void Manager_drag_holds_until_a_click_cancel_destroys_and_selection_follows_tags()
    {
        // The sofa stays held after the drag, so a mouse move alone carries it to (350, 320).
        Indoors(true, "key Z", "press Seating", "drag Sofa 300 300");
        GameObject sofa = World("Sofa(Clone)");
        Assert.True(Shown("Check"));
        Do("mouse 350 320");
        Near(new Vector3(350, 320, 0), ScreenPoint(Camera.main, sofa), 1);
        Do("press Cancel");
        Assert.Null(World("Sofa(Clone)"));
        Assert.False(Camera.main.orthographic);

        // The chair is only placed by the click that follows the drag, which also leaves the
        // top-down view.
        Do("press Seating", "drag Chair 300 300", "click");
        GameObject chair = World("Chair(Clone)");
        Assert.False(Camera.main.orthographic);
        ClickOn(chair);
        Assert.True(Shown("Move"));
        // A click on the floor clears the selection, so Move is hidden again.
        ClickOn(World("Floor"));
        Assert.False(Shown("Move"));
        ClickOn(chair);
        Vector3 placed = chair.transform.position;
        // Cancel during a Move puts the chair back at its placed position.
        Do("press Move", "mouse 500 300", "press Cancel");
        Near(placed, chair.transform.position);
        ClickOn(chair);
        Do("press Move", "mouse 500 300");
        Assert.True(Camera.main.orthographic);
        // Finishing a Move with a click keeps the chair, and its collider must be enabled
        // afterwards.
        Do("click");
        Assert.NotNull(World("Chair(Clone)"));
        Assert.True(chair.GetComponent<Collider>().enabled);
    }

    [Fact]
    public void J4_guide_pages_through_and_closes()
    {
        Indoors(false, "press Guide");
        Assert.True(Shown("Page1"));
        Assert.False(Host.Find("Prev").GetComponent<Button>().interactable);
        Do("press Next");
        Assert.True(Shown("Page2"));
        Assert.False(Shown("Page1"));
        Do("press Next");
        Assert.True(Shown("Page3"));
        Assert.False(Host.Find("Next").GetComponent<Button>().interactable);
        // Next on the last page does nothing, so a single Prev afterwards lands on Page2.
        Do("press Next", "press Prev");
        Assert.True(Shown("Page2"));
        Assert.False(Shown("Page3"));
        Do("press Close");
        Assert.False(Shown("GuidePanel"));
        // Reopening the guide starts at Page1 again.
        Do("press Guide");
        Assert.True(Shown("Page1"));
    }

    [Fact]
    public void J5_a_cube_shows_its_place_through_its_own_camera()
    {
        Indoors(false);
        // In inspect mode, a cube click switches to that place's camera, fills the place text and
        // hides the cube; clicking a second cube brings the first cube back and leaves its camera
        // no longer live.
        ClickOn(World("KitchenCube"));
        Assert.Equal("KitchenCamera", Engine.ShowingCamera().name);
        Assert.Equal("Kitchen", Host.Find("PlaceName").GetComponent<TMPro.TMP_Text>().text);
        Assert.Null(World("KitchenCube"));
        ClickOn(World("WindowCube"));
        Assert.Equal("WindowCamera", Engine.ShowingCamera().name);
        Assert.Equal("A tall window facing the garden.", Host.Find("Description").GetComponent<TMPro.TMP_Text>().text);
        Assert.NotNull(World("KitchenCube"));
        Assert.Null(World("KitchenCamera"));
    }

    [Fact]
    public void J6_light_switch_prompt_and_E()
    {
        // Standing at x 5 puts the player at the switch, and the lamps start off, as the ON prompt
        // shows.
        Indoors(false, "walk 5 0");
        TMPro.TMP_Text prompt = Host.Find("SwitchPrompt").GetComponent<TMPro.TMP_Text>();
        Assert.Equal("Press E to turn ON lights", prompt.text);
        GameObject[] lamps = The<LightSwitch>().lamps;
        // Two presses of E end where they began: lamps off and the ON prompt.
        Do("key E", "key E");
        Assert.All(lamps, lamp => Assert.False(lamp.activeSelf));
        Assert.Equal("Press E to turn ON lights", prompt.text);
        Do("key E");
        Assert.All(lamps, lamp => Assert.True(lamp.activeSelf));
        Assert.Equal("Press E to turn OFF lights", prompt.text);
        // Back at the origin, the player is away from the switch and the prompt is hidden.
        Do("walk 0 0");
        Assert.False(Shown("SwitchPrompt"));
    }

    [Fact]
    public void Out_of_their_mode_a_cube_click_and_E_do_nothing()
    {
        Indoors(false);
        // With inspect mode off, a cube click keeps the main camera, and an E pressed before
        // reaching the switch leaves the lamps off.
        The<CameraUIManager>().isInspectMode = false;
        ClickOn(World("KitchenCube"));
        Assert.Equal("Main Camera", Engine.ShowingCamera().name);
        Assert.False(Shown("InspectUI"));

        Do("key E", "walk 5 0");
        Assert.Equal("Press E to turn ON lights", Host.Find("SwitchPrompt").GetComponent<TMPro.TMP_Text>().text);
    }

    [Fact]
    public void J7_lights_button_toggles_the_holder()
    {
        Indoors(false);
        // The holder starts inactive, and each Lights press flips it.
        GameObject holder = The<LightToggleManager>().lightsHolder;
        Assert.False(holder.activeSelf);
        Do("press Lights");
        Assert.True(holder.activeSelf);
        Do("press Lights");
        Assert.False(holder.activeSelf);
    }

    [Fact]
    public void J8_indoor_button_loads_the_interior_by_its_key()
    {
        Host.Start(false);
        // Console output is captured to catch the load message and restored in finally, so later
        // output still reaches the real console.
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try { Host.Do("press Indoor"); } finally { Console.SetOut(console); }
        Assert.Contains("loading scene", output.ToString());
        // The press only queues the load: the Start scene is still open until one frame passes,
        // after which its loader object is gone.
        Assert.Equal("Start", SceneManager.GetActiveScene().name);
        Host.Do("wait 1");
        Assert.Equal("ArchVizPRO_Interior_Vol.7_URP", SceneManager.GetActiveScene().name);
        Assert.NotNull(World("Player"));
        Assert.Null(World("SceneLoader"));
    }
}
