// The start: does the host's part of Unity and no more. It builds in code the objects that the
// game's scene files would hold (blank art: a name, a tag and components), loads "Main-Menu",
// and turns typed commands into the player's input, one frame after each.
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Host
{
    /// <summary>
    /// LoadScene only marks the scene as next, so this first Frame builds the menu and runs its
    /// Start and first Update before any command is read. The loop stops at the end of input or
    /// once Application.Quit has set Engine.quit.
    /// </summary>
    public static void Main()
    {
        Register();
        SceneManager.LoadScene("Main-Menu");
        Engine.Frame();
        string l;
        while (!Engine.quit && (l = Console.ReadLine()) != null)
        {
            Do(l);
        }
    }

    public static void Register()
    {
        SceneManager.scenes["Main-Menu"] = Menu;
        // Lvl-1 to Lvl-30 share one builder that takes the level number.
        for (int i = 1; i <= 30; i++)
        {
            // The copy gives each lambda its own number. The for variable is one variable for the
            // whole loop, so capturing i would build every level as 31.
            int n = i;
            SceneManager.scenes["Lvl-" + n] = () => Level(n);
        }
    }

    /// <summary>
    /// A bad command throws inside the try and is only reported; this covers a missing argument, a
    /// failed parse or no match. Every command except wait then runs one frame. A key put in
    /// Input.down is therefore seen by one round of Update and FixedUpdate before Frame clears it.
    /// </summary>
    public static void Do(string line)
    {
        var a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        try
        {
            switch (a[0])
            {
                case "key": Input.down.Add(Enum.Parse<KeyCode>(a[1])); break;
                case "mouse": Input.mousePosition = new Vector3(F(a[1]), F(a[2]), 0); break;
                case "click":
                    var c = Find(a[1]);
                    // Every parameter of the named method is converted from the one argument a[3]:
                    // "click Inventory InstantiateBlock 1" passes the int 1. GetMethod without
                    // flags finds only public methods. A null result or a missing a[3] throws into
                    // the catch.
                    var args = c.GetType().GetMethod(a[2]).GetParameters().Select(p => Convert.ChangeType(a[3], p.ParameterType, CultureInfo.InvariantCulture));
                    Engine.Send(c, a[2], args.ToArray());
                    break;
                // Both sides get OnTriggerEnter with the other's Collider, offered to every
                // component of each object. An object without a Collider passes null.
                case "enter":
                    GameObject x = Find(a[1]).gameObject, y = Find(a[2]).gameObject;
                    x.SendMessage("OnTriggerEnter", y.GetComponent<Collider>());
                    y.SendMessage("OnTriggerEnter", x.GetComponent<Collider>());
                    break;
                case "wait":
                    // Frames run until game time reaches the start plus the given seconds. The
                    // 1e-6 slack absorbs the rounding of adding 0.02 over and over, so "wait 1"
                    // runs exactly 50 frames and never a stray 51st. The return skips the extra
                    // frame below.
                    for (double t = Engine.time + F(a[1]) - 1e-6; Engine.time < t;) { Engine.Frame(); }
                    return;
                case "show": Show(a.Length > 1 ? a[1] : null); break;
                default: throw new FormatException();
            }
        }
        catch (Exception)
        {
            Console.WriteLine("not done (unknown command or nothing live): " + line);
        }
        Engine.Frame();
    }

    /// <summary>
    /// Invariant culture makes "3.2" parse with a point whatever the machine's locale.
    /// </summary>
    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    // TYPE#N: the Nth live behaviour of that type in this scene, counted from 1; TYPE: the latest.
    static Component Find(string s)
    {
        var p = s.Split('#');
        // Searches Engine.objs by exact type name in creation order, inactive objects included.
        // Prefabs and their parts are not in objs, so only live copies count.
        var all = Engine.objs.SelectMany(g => g.comps).Where(c => c.GetType().Name == p[0]).ToList();
        // An empty match or an index past the end throws, and Do reports it as not done;
        // "Vehicle#1" takes index 0.
        return p.Length > 1 ? all[int.Parse(p[1]) - 1] : all.Last();
    }

    static void Show(string type)
    {
        Console.WriteLine(SceneManager.active + " " + PlayerPrefs.GetString("Lvl"));
        foreach (var g in Engine.objs.Where(g => type == null || g.comps.Any(c => c.GetType().Name == type)))
        {
            Console.WriteLine($"{g.name} {g.tag} active={g.activeSelf} {g.transform.position} {g.transform.eulerAngles} {g.transform.localScale}");
            // Skips the Transform, which the GameObject constructor adds first and whose values
            // the line above already prints.
            foreach (var c in g.comps.Skip(1))
            {
                // Only public fields are listed, and gameObject is left out since its owner is
                // already named above.
                Console.WriteLine("    " + c.GetType().Name + string.Concat(c.GetType().GetFields().Where(f => f.Name != "gameObject").Select(f => $" {f.Name}={Text(f.GetValue(c))}")));
            }
        }
    }

    /// <summary>
    /// The string case comes before IEnumerable so text prints whole rather than as characters.
    /// Objects and components print by name, and list items go through Text again.
    /// </summary>
    static string Text(object v) => v switch
    {
        null => "null",
        GameObject g => g.name,
        Component c => c.gameObject.name,
        string s => s,
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Text)) + "]",
        _ => v.ToString()
    };

    /// <summary>
    /// live false keeps the object out of Engine.objs, so it gets no Start or Update and no command
    /// finds it, as prefabs and their parts need. active false keeps it in objs but out of
    /// Engine.Live.
    /// </summary>
    static GameObject Go(string name, string tag = "Untagged", bool live = true, bool active = true)
    {
        var g = new GameObject(name) { tag = tag, activeSelf = active };
        if (live) { Engine.objs.Add(g); }
        return g;
    }

    static void Menu()
    {
        var m = Go("MainMenu").AddComponent<MainMenu>();
        m.C = Go("Camera", "MainCamera").AddComponent<Camera>().transform;
        m.C.position = new Vector3(9, 5.7f, 5);
        m.LoadPicture = Go("LoadPicture").transform;
        m.rg1 = Go("Title1").AddComponent<Rigidbody>();
        m.rg2 = Go("Title2").AddComponent<Rigidbody>();
        // The buttons are ButtonLvl1 to ButtonLvl30 in order, so btLvl[i] is level i + 1.
        m.btLvl = Enumerable.Range(1, 30).Select(i => Go("ButtonLvl" + i).AddComponent<Button>()).ToArray();
    }

    static void Level(int n)
    {
        var cam = Go("Camera", "MainCamera").AddComponent<Camera>().transform;
        var M = Go("Finish", "Manager").AddComponent<Manager>();
        M.gameObject.AddComponent<Collider>();
        // Each level unlocks the next, e.g. Lvl-2 sets 3; level 30, the last registered, gives 30.
        M.lvlToUnlock = n == 30 ? 30 : n + 1;
        // The camera starts at the build pose, and the chained assignment stores the same values
        // in the Manager.
        cam.position = M.CamPosBuild = new Vector3(10, 0, 0);
        cam.eulerAngles = M.CamRotaBuild = new Vector3(0, -90, 0);
        M.CamPosPlaying = new Vector3(25, 6, 0);
        M.CamRotaPlaying = new Vector3(15, -90, 0);
        M.B = new List<Block>();
        M.O = new Object[0];
        M.Menu = Go("Menu", active: false);
        M.PrevMenu = Go("PrevMenu", active: false);
        M.lvlComplete = Go("lvlComplete", active: false);
        M.LoadPicture = Go("LoadPicture").transform;
        M.partFinish = Go("Particles").AddComponent<ParticleSystem>();

        var I = M.I = Go("Inventory", "Inventory").AddComponent<Inventory>();
        I.M = M;
        I.anim = I.gameObject.AddComponent<Animator>();
        // Only these two transitions exist. A trigger that does not fit the current state, e.g.
        // Open while already open, leaves it unchanged.
        I.anim.state = "AnimInventoryCloseIdle";
        I.anim.moves[("AnimInventoryCloseIdle", "Open")] = "AnimInventoryOpenIdle";
        I.anim.moves[("AnimInventoryOpenIdle", "Close")] = "AnimInventoryCloseIdle";
        // Index 0 is the cube and 1 the plank. Only the plank may turn, and NbBlocks gives two
        // cubes and one plank.
        I.PrefabsBlocks = new[] { Prefab<Block>("Cube", "Block", 0), Prefab<Block>("Plank", "Block", 1) };
        I.PrefabsBlocks[1].GetComponent<Block>().canRotate = true;
        I.NbBlocks = new[] { 2, 1 };
        I.UINbBlocks = Counts("Blocks", 2);
        var names = new[] { "Bumper", "Boost", "TeleportIn", "TeleportOut" };
        I.PrefabsObject = Enumerable.Range(0, 4).Select(i => Prefab<Object>(names[i], i == 3 ? "TeleportOut" : "Untagged", i)).ToArray();
        I.NbObject = new[] { 1, 1, 1, 1 };
        I.UINbObject = Counts("Objects", 4);

        M.V = new Vehicle[2];
        for (int i = 0; i < 2; i++)
        {
            // Two vehicles start one unit up, at z -3 and -6 for i 0 and 1.
            var v = M.V[i] = Go("Vehicle" + (i + 1), "Vehicle").AddComponent<Vehicle>();
            v.rg = v.gameObject.AddComponent<Rigidbody>();
            v.gameObject.AddComponent<Collider>();
            v.WC = Enumerable.Range(0, 4).Select(k => v.gameObject.AddComponent<WheelCollider>()).ToArray();
            v.speed = 500;
            v.transform.position = v.StartPosition = new Vector3(0, 1, -3 - 3 * i);
        }
    }

    static Text[] Counts(string name, int n) => Enumerable.Range(0, n).Select(i => Go(name + "Count" + i).AddComponent<Text>()).ToArray();

    // A block or an object as its prefab holds it: it follows the mouse once taken, with its preview, its canvas
    // (shown once placed) and its highlight; the blocks' colliders are off until a run.
    static GameObject Prefab<T>(string name, string tag, int i) where T : MonoBehaviour, new()
    {
        var g = Go(name, tag, false);
        // dynamic lets one body set the fields that Block and Object each declare, which the
        // MonoBehaviour constraint does not expose. A name missing on T fails only when its line
        // runs.
        dynamic p = g.AddComponent<T>();
        p.typeBlock = i;
        p.isMoving = true;
        p.rg = g.AddComponent<Rigidbody>();
        var c = g.AddComponent<Collider>();
        if (p is Block) { p.C = new[] { c }; c.enabled = false; }
        else { p.type = (Object.typeOfBlock)i; }
        foreach (var k in new[] { "Canvas", "B", "Previsualisation" })
        {
            // Only the B child starts active. Each child goes into T's public field of the same
            // name, so the three names must be fields of both Block and Object. Being in kids is
            // what makes Instantiate copy them and Destroy remove them.
            var kid = Go(name + k, live: false, active: k == "B");
            g.kids.Add(kid);
            typeof(T).GetField(k).SetValue(p, kid);
        }
        return g;
    }
}
