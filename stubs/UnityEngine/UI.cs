// Stands in for the Unity engine: the UI components that the scripts use.
namespace UnityEngine.UI;

public class Text : Component
{
    public string text;
}

public class Button : Component
{
    /// <summary>
    /// Starts false in this stub. A Unity Button starts interactable.
    /// </summary>
    public bool interactable;
}
