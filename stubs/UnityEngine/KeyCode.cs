// Stand-in for Unity (UnityEngine.KeyCode): a key (only Escape is read).
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27
    }
}
