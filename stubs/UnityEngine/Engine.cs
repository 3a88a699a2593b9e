// Stands in for the Unity engine, which is not rebuilt: objects, components, behaviours and the engine's
// loop (frames, coroutines, messages, scenes) in their plainest working form. Nothing is rendered.
using System.Collections;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine;

public class Object
{
    internal object Copy() => MemberwiseClone();

    public static implicit operator bool(Object o) => o is not null;

    // A live copy of a prefab and its child objects; the copy's references into the prefab point at the copy's own parts.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var map = new Dictionary<object, object>();
        void Add(GameObject g)
        {
            map[g] = g.Copy();
            g.comps.ForEach(c => map[c] = c.Copy());
            g.kids.ForEach(Add);
        }
        Add(original);
        foreach (var n in map.Values)
        {
            foreach (var f in n.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var v = f.GetValue(n);
                if (v is IList l)
                {
                    l = v is Array a ? (IList)a.Clone() : (IList)Activator.CreateInstance(v.GetType(), v);
                    for (int i = 0; i < l.Count; i++)
                    {
                        if (l[i] != null && map.TryGetValue(l[i], out var m)) { l[i] = m; }
                    }
                    f.SetValue(n, l);
                }
                else if (v != null && map.TryGetValue(v, out var m)) { f.SetValue(n, m); }
            }
            // Every copied child enters objs as an object of its own, and only the root is placed
            // below. Unlike Unity, children keep the prefab's positions instead of following their
            // parent.
            if (n is GameObject g) { Engine.objs.Add(g); }
        }
        var r = (GameObject)map[original];
        r.transform.position = position;
        r.transform.rotation = rotation;
        return r;
    }

    public static void Destroy(GameObject g)
    {
        // Removal is immediate and the object still tests true as a bool. In Unity, Destroy takes
        // effect after the current update loop, and the object then equals null.
        Engine.objs.Remove(g);
        g.kids.ForEach(Destroy);
    }

    public static T[] FindObjectsOfType<T>() => Engine.Live().SelectMany(g => g.comps.OfType<T>()).ToArray();
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    public bool activeSelf = true;
    public Transform transform;
    public List<Component> comps = new();
    public List<GameObject> kids = new();

    public GameObject(string name)
    {
        this.name = name;
        transform = AddComponent<Transform>();
    }

    public T AddComponent<T>() where T : Component, new()
    {
        var c = new T { gameObject = this };
        comps.Add(c);
        return c;
    }

    public T GetComponent<T>() => comps.OfType<T>().FirstOrDefault();

    public void SetActive(bool value) => activeSelf = value;

    public void SendMessage(string method, object value) => comps.ForEach(c => Engine.Send(c, method, value));

    public static GameObject FindGameObjectWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();

    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.Live().Where(g => g.tag == tag).ToArray();
}

public class Component : Object
{
    public GameObject gameObject;
    public Transform transform => gameObject.transform;

    public T GetComponent<T>() => gameObject.GetComponent<T>();

    public bool CompareTag(string tag) => gameObject.tag == tag;
}

// No parents: the local position is the position.
public class Transform : Component
{
    public Vector3 position, localScale = Vector3.one;
    Vector3 e;

    public Vector3 localPosition { get => position; set => position = value; }
    public Vector3 eulerAngles { get => e; set => e = new Vector3(Turn(value.x), Turn(value.y), Turn(value.z)); }
    public Quaternion rotation { get => Quaternion.Euler(e); set => eulerAngles = value.eulerAngles; }
    public Vector3 up => rotation * new Vector3(0, 1, 0);
    public Vector3 forward => rotation * new Vector3(0, 0, 1);

    public void Rotate(float x, float y, float z) => eulerAngles = new Vector3(e.x + x, e.y + y, e.z + z);

    static float Turn(float a) => (a % 360 + 360) % 360;
}

public class MonoBehaviour : Component
{
    internal bool started;

    public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
}

public class WaitForSeconds
{
    public float seconds;

    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

// The engine's loop, which the start and the tests drive: one frame is 0.02 s of game time.
public static class Engine
{
    public static List<GameObject> objs = new();
    public static double time;
    public static bool quit;
    static List<(MonoBehaviour b, IEnumerator e, double t)> waits = new();

    public static List<GameObject> Live() => objs.Where(g => g.activeSelf).ToList();

    public static void Frame()
    {
        if (SceneManager.next != null)
        {
            objs.Clear();
            waits.Clear();
            SceneManager.active = SceneManager.next;
            SceneManager.next = null;
            SceneManager.scenes[SceneManager.active]();
        }
        time += .02;
        var bs = Object.FindObjectsOfType<MonoBehaviour>();
        foreach (var b in bs.Where(b => !b.started))
        {
            b.started = true;
            Send(b, "Start");
        }
        foreach (var b in bs) { Send(b, "Update"); }
        // FixedUpdate runs once, after Update; Unity runs it before Update, as often as its fixed
        // step needs.
        foreach (var b in bs) { Send(b, "FixedUpdate"); }
        foreach (var w in waits.ToList())
        {
            // A coroutine whose object is inactive still resumes, unlike Unity, which stops
            // coroutines when their object is deactivated.
            if (time >= w.t - 1e-6 && waits.Remove(w) && objs.Contains(w.b.gameObject)) { Try(() => Resume(w.b, w.e)); }
        }
        Input.down.Clear();
    }

    internal static void Resume(MonoBehaviour b, IEnumerator e)
    {
        if (e.MoveNext()) { waits.Add((b, e, time + ((e.Current as WaitForSeconds)?.seconds ?? 0))); }
    }

    // Calls a script's method by name, as Unity sends its messages; an exception is printed and the game goes on.
    public static void Send(Component c, string method, params object[] args)
    {
        var m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        if (m != null && Live().Contains(c.gameObject)) { Try(() => m.Invoke(c, args)); }
    }

    static void Try(Action a)
    {
        try { a(); }
        catch (Exception e) { Console.WriteLine(e is TargetInvocationException ? e.InnerException : e); }
    }
}
