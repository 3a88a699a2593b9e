// Stands in for the Unity engine: maths, input, saved progress and the components that the scripts use.
namespace UnityEngine;

public struct Vector3
{
    public float x, y, z;

    public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + new Vector3(b.x - a.x, b.y - a.y, b.z - a.z) * Math.Clamp(t, 0, 1);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

    public override string ToString() => FormattableString.Invariant($"({x:F2}, {y:F2}, {z:F2})");
}

public struct Quaternion
{
    public float x, y, z, w;

    public Quaternion(float x, float y, float z, float w) => (this.x, this.y, this.z, this.w) = (x, y, z, w);

    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    // Degrees, turned about z, then x, then y, as Unity does.
    public static Quaternion Euler(Vector3 e)
    {
        double h = Math.PI / 360, cx = Math.Cos(e.x * h), sx = Math.Sin(e.x * h), cy = Math.Cos(e.y * h), sy = Math.Sin(e.y * h), cz = Math.Cos(e.z * h), sz = Math.Sin(e.z * h);
        return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz), (float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
    }

    public Vector3 eulerAngles
    {
        get
        {
            double d = 180 / Math.PI;
            return new Vector3((float)(Math.Asin(Math.Clamp(2 * (w * x - y * z), -1, 1)) * d), (float)(Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y)) * d), (float)(Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z)) * d));
        }
    }

    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        t = Math.Clamp(t, 0, 1);
        float s = 1 - t, k = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -t : t;
        var q = new Quaternion(a.x * s + b.x * k, a.y * s + b.y * k, a.z * s + b.z * k, a.w * s + b.w * k);
        float n = MathF.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
        return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        float tx = 2 * (q.y * v.z - q.z * v.y), ty = 2 * (q.z * v.x - q.x * v.z), tz = 2 * (q.x * v.y - q.y * v.x);
        return new Vector3(v.x + q.w * tx + q.y * tz - q.z * ty, v.y + q.w * ty + q.z * tx - q.x * tz, v.z + q.w * tz + q.x * ty - q.y * tx);
    }
}

public static class Mathf
{
    public static int RoundToInt(float f) => (int)Math.Round(f);
}

public class HeaderAttribute : Attribute
{
    public HeaderAttribute(string header) { }
}

public enum KeyCode { Space, Tab, Escape, Backspace, Mouse0, Mouse1 }

public enum ForceMode { Impulse }

// The start and the tests move the mouse and press keys; a key is down for one frame.
public static class Input
{
    public static Vector3 mousePosition;
    public static HashSet<KeyCode> down = new();

    public static bool GetKeyDown(KeyCode key) => down.Contains(key);
}

// Kept as key=value lines in a plain file of the working folder.
public static class PlayerPrefs
{
    const string file = "PlayerPrefs.txt";

    static Dictionary<string, string> Read() => File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1]) : new();

    public static bool HasKey(string key) => Read().ContainsKey(key);

    public static string GetString(string key) => Read().GetValueOrDefault(key, "");

    public static void SetString(string key, string value)
    {
        var d = Read();
        d[key] = value;
        File.WriteAllLines(file, d.Select(p => p.Key + "=" + p.Value));
    }

    public static void DeleteAll() => File.Delete(file);
}

public static class Application
{
    /// <summary>
    /// Only sets a flag that stops Host's command loop, unlike Unity, where Quit closes the player.
    /// </summary>
    public static void Quit() => Engine.quit = true;
}

// One screen pixel is one world unit and the screen's origin is on the camera.
public class Camera : Component
{
    public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

    public Vector3 ScreenToWorldPoint(Vector3 p) => transform.position + transform.rotation * p;
}

// Mass 1: an impulse is added to the velocity.
public class Rigidbody : Component
{
    public bool useGravity, isKinematic;
    /// <summary>
    /// Nothing moves a body by its velocity or applies gravity, unlike Unity's physics: these
    /// values are only stored.
    /// </summary>
    public Vector3 velocity;

    public void AddForce(Vector3 force, ForceMode mode) => velocity += force;
}

public class Collider : Component
{
    public bool enabled = true;
}

public class WheelCollider : Component
{
    public float motorTorque, brakeTorque;
}

public class ParticleSystem : Component
{
    public bool isPlaying;

    public void Play() => isPlaying = true;
}

// The current state and the (state, trigger) -> state transitions that the scene gives it.
public class Animator : Component
{
    public string state;
    public Dictionary<(string, string), string> moves = new();

    /// <summary>
    /// The layer is ignored, as only one state is kept.
    /// </summary>
    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo { name = state };

    public void SetTrigger(string trigger)
    {
        // The state changes at once, unlike Unity, where a trigger is consumed at the next
        // animator update.
        if (moves.TryGetValue((state, trigger), out var s)) { state = s; }
    }
}

public struct AnimatorStateInfo
{
    public string name;

    public bool IsName(string n) => name == n;
}
