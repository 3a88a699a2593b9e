// Stands in for the Unity engine: scenes registered by name; Engine.Frame builds the next one.
namespace UnityEngine.SceneManagement;

public static class SceneManager
{
    public static Dictionary<string, Action> scenes = new();
    public static string active, next;

    public static void LoadScene(string name)
    {
        if (scenes.ContainsKey(name)) { next = name; }
        else { Console.WriteLine("Scene '" + name + "' is not in the build"); }
    }
}
