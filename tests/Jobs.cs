/*
 * Plays whole scenarios through Host's commands and then checks objects, component fields, the
 * active scene and the saved progress. Load registers the scenes and asks for one. It runs the
 * frame that builds it and returns its first live behaviour of the asked type. Engine state is
 * static and the save is a file in the working folder, so each test starts by loading the scene it
 * needs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// One test a job, played through the start's scenes and commands; the engine is static, so one class runs them in turn.
public class Jobs
{
    /// <summary>
    /// Saved progress values: per the asserts, First leaves only the first level button open and
    /// Three the first three.
    /// </summary>
    const string First = "-100000000000000000000000000000", Three = "-111000000000000000000000000000";

    /// <summary>
    /// Each line goes through Host.Do, so every command but wait is followed by one frame.
    /// </summary>
    static void Do(params string[] lines) => Array.ForEach(lines, Host.Do);

    static T[] All<T>() => UnityEngine.Object.FindObjectsOfType<T>();

    static T Load<T>(string scene)
    {
        Host.Register();
        SceneManager.LoadScene(scene);
        Engine.Frame();
        return All<T>()[0];
    }

    // A fresh progress, saved by the main menu, then level 1.
    static Manager Level()
    {
        PlayerPrefs.DeleteAll();
        Load<MainMenu>("Main-Menu");
        return Load<Manager>("Lvl-1");
    }

    /// <summary>
    /// Reloads the main menu, replacing the current scene, so the buttons reflect the progress
    /// saved at that moment.
    /// </summary>
    static bool[] Open(int n) => Load<MainMenu>("Main-Menu").btLvl.Take(n).Select(b => b.interactable).ToArray();

    [Fact]
    public void MainMenuOpens()
    {
        PlayerPrefs.DeleteAll();
        Assert.Equal(new[] { true, false }, Open(2));
        Assert.Equal(First, PlayerPrefs.GetString("Lvl"));
        // After 2.5 s the menu is expected to have shrunk its load picture to nothing and let both
        // titles fall.
        Do("wait 2.5");
        var m = All<MainMenu>()[0];
        Assert.Equal((Vector3.zero, true, true), (m.LoadPicture.localScale, m.rg1.useGravity, m.rg2.useGravity));
        PlayerPrefs.SetString("Lvl", Three);
        Assert.Equal(new[] { true, true, true, false }, Open(4));
    }

    [Fact]
    public void MainMenuMovesAndQuits()
    {
        var m = Load<MainMenu>("Main-Menu");
        PlayerPrefs.SetString("Lvl", Three);
        // Play lifts the camera from 5.7 to 17.7 within 3 s, and Retour brings it back. Backspace
        // then resets the progress to First.
        Do("click MainMenu Play", "wait 3");
        Assert.Equal(17.7, m.C.position.y, 2);
        Do("click MainMenu Retour", "wait 3");
        Assert.Equal(5.7, m.C.position.y, 2);
        Do("key Backspace");
        Assert.Equal(First, PlayerPrefs.GetString("Lvl"));
        // Engine.quit is static and outlives each test, so it is cleared before Exit is checked.
        Engine.quit = false;
        Do("click MainMenu Exit");
        Assert.True(Engine.quit);
    }

    [Fact]
    public void LevelIsChosen()
    {
        var m = Load<MainMenu>("Main-Menu");
        Do("wait 2.5", "click MainMenu TriggerDeloadScene 2", "wait 1");
        Assert.True(m.LoadPicture.localScale.x > .9f);
        Do("wait .6");
        var M = All<Manager>()[0];
        Assert.Equal(("Lvl-2", 3), (SceneManager.active, M.lvlToUnlock));
        Assert.True(M.LoadPicture.localScale.x < .9f);
    }

    [Fact]
    public void Inventory()
    {
        var I = Level().I;
        Assert.Equal("1", I.UINbBlocks[1].text);
        Do("key Tab");
        Assert.Equal("AnimInventoryOpenIdle", I.anim.state);
        Do("key Tab");
        Assert.Equal("AnimInventoryCloseIdle", I.anim.state);
        // Level 1 holds one plank, so the second request is refused. The count reaches 0, one
        // block exists, and holding it keeps canStart false.
        Do("click Inventory InstantiateBlock 1", "click Inventory InstantiateBlock 1");
        Assert.Equal(("0", 1, false), (I.UINbBlocks[1].text, All<Block>().Length, I.M.canStart));
        I.M.isPlaying = true;
        Do("key Tab");
        Assert.Equal("AnimInventoryCloseIdle", I.anim.state);
    }

    [Fact]
    public void Block()
    {
        var M = Level();
        // Through the build camera at (10, 0, 0), turned -90 about y, screen point (3.2, 1.7)
        // becomes world (10, 1.7, 3.2). The held block is expected at x 0, with its B child at (0,
        // 2, 3).
        Do("click Inventory InstantiateBlock 1", "mouse 3.2 1.7");
        var b = All<Block>()[0];
        Assert.Equal((0f, new Vector3(0, 2, 3)), (b.transform.position.x, b.B.transform.position));
        // Mouse1 turns the plank 90 degrees, and Mouse0 places it at (0, 2.5, 3.5), which allows a
        // start. The cube below ignores Mouse1, and Backspace drops it, restoring its count to 2.
        Do("key Mouse1", "key Mouse0");
        Assert.Equal((90f, new Vector3(0, 2.5f, 3.5f), true), (b.transform.eulerAngles.x, b.transform.position, M.canStart));
        Do("click Inventory InstantiateBlock 0", "key Mouse1");
        Assert.Equal(0, All<Block>()[1].transform.eulerAngles.x);
        Do("key Backspace");
        Assert.Equal(("2", 1), (M.I.UINbBlocks[0].text, All<Block>().Length));
        Do("click Block MouseIn");
        Assert.True(b.Previsualisation.activeSelf);
        Do("click Block MouseOut");
        Assert.False(b.Previsualisation.activeSelf);
        M.isPlaying = true;
        Do("click Block MoveBlock", "click Block MouseIn");
        Assert.False(b.isMoving || b.Previsualisation.activeSelf);
        M.isPlaying = false;
        Do("click Block MoveBlock");
        Assert.True(b.isMoving && !M.canStart);
    }

    [Fact]
    public void Objects()
    {
        var v = Level().V;
        Do("click Inventory InstantiateObject 0", "mouse 3.2 1.7", "key Mouse0", "click Inventory InstantiateObject 1", "key Mouse0");
        Assert.Equal(new Vector3(0, 2.5f, 3), All<Object>()[0].transform.position);
        Do("enter Vehicle#1 Object#1", "enter Vehicle#2 Object#2");
        Assert.Equal((new Vector3(0, 20000, 0), new Vector3(0, 0, 20000)), (v[0].rg.velocity, v[1].rg.velocity));
        // Object#3 is the TeleportIn in both enters, since the TeleportOut copy joins objs after
        // it. With no exit the vehicle goes back to its start; with one placed at mouse (7, 4) it
        // lands at (0, 4.5, 7).
        Do("click Inventory InstantiateObject 2", "key Mouse0", "enter Vehicle#1 Object#3");
        Assert.Equal(v[0].StartPosition, v[0].transform.position);
        Do("click Inventory InstantiateObject 3", "mouse 7 4", "key Mouse0", "enter Vehicle#1 Object#3");
        Assert.Equal(new Vector3(0, 4.5f, 7), v[0].transform.position);
    }

    [Fact]
    public void Run()
    {
        var M = Level();
        // Space does nothing while a block is still held.
        Do("click Inventory InstantiateBlock 0", "key Space");
        Assert.False(M.isPlaying);
        Do("mouse 3.2 1.7", "key Mouse0", "click Inventory InstantiateObject 0", "mouse 5 1", "key Mouse0", "click Block MouseIn", "key Tab", "key Space");
        Assert.Equal((true, "AnimInventoryCloseIdle"), (M.isPlaying, M.I.anim.state));
        // After a second of play: full motor torque, no brakes, gravity and colliders on, preview
        // hidden, and the camera at its playing x.
        Do("wait 1");
        Block b = All<Block>()[0];
        Object o = All<Object>()[0];
        Assert.All(M.V.SelectMany(v => v.WC), w => Assert.Equal((500f, 0f), (w.motorTorque, w.brakeTorque)));
        Assert.Equal((true, true, true, false), (b.rg.useGravity, o.rg.useGravity, b.C[0].enabled, b.Previsualisation.activeSelf));
        Assert.Equal(M.CamPosPlaying.x, Camera.main.transform.position.x, 0);
        M.V[0].transform.position = b.transform.position = o.transform.position = Vector3.one;
        Do("key Space", "wait 1");
        Assert.Equal((M.V[0].StartPosition, new Vector3(0, 2, 3), new Vector3(0, 1.5f, 5)), (M.V[0].transform.position, b.transform.position, o.transform.position));
        Assert.False(b.rg.useGravity || o.rg.useGravity);
        Assert.Equal(M.CamPosBuild.x, Camera.main.transform.position.x, 0);
    }

    [Fact]
    public void Finish()
    {
        var M = Level();
        // One vehicle at the finish is braked but does not complete the level. The second
        // completes it, saves progress beginning -11 and opens the Lvl-2 button.
        Do("enter Vehicle#1 Manager");
        Assert.Equal((10000f, false), (M.V[0].WC[3].brakeTorque, M.lvlComplete.activeSelf));
        Do("enter Vehicle#2 Manager");
        Assert.Equal((true, true, "-11"), (M.partFinish.isPlaying, M.lvlComplete.activeSelf, PlayerPrefs.GetString("Lvl")[..3]));
        Assert.Equal(new[] { true, true }, Open(2));
    }

    [Fact]
    public void PauseMenu()
    {
        var M = Level();
        // MouseInMenu before the menu opens leaves PrevMenu hidden; once the menu is open, it
        // shows PrevMenu at the given height.
        Do("click Manager MouseInMenu 40", "key Escape");
        Assert.Equal((true, false), (M.Menu.activeSelf, M.PrevMenu.activeSelf));
        Do("click Manager MouseInMenu 40");
        Assert.Equal((true, 40f), (M.PrevMenu.activeSelf, M.PrevMenu.transform.localPosition.y));
        Do("click Manager MouseOutMenu", "click Manager Resume");
        Assert.False(M.PrevMenu.activeSelf || M.Menu.activeSelf);
        Do("key Escape", "key Escape");
        Assert.False(M.Menu.activeSelf);
        Do("click Manager MainMenu", "wait 1.6");
        Assert.Equal("Main-Menu", SceneManager.active);
        Load<Manager>("Lvl-1");
        Do("click Manager LoadNextLevel", "wait 1.6");
        Assert.Equal("Lvl-2", SceneManager.active);
        Engine.quit = false;
        Do("click Manager Exit");
        Assert.True(Engine.quit);
    }
}
