// Stand-in for Unity (UnityEngine.DeviceType): the kind of device (SystemInfo.deviceType).
namespace UnityEngine
{
    public enum DeviceType
    {
        Handheld = 1
    }
}
