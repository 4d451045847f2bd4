// Stand-in for Unity (UnityEngine.RuntimePlatform): the platform the game runs on (the stand-in is Android).
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11
    }
}
