// Stand-in for Unity (UnityEngine.DeviceOrientation): how the device is held.
namespace UnityEngine
{
    public enum DeviceOrientation
    {
        Portrait = 1,
        PortraitUpsideDown = 2,
        FaceUp = 5,
        FaceDown = 6
    }
}
