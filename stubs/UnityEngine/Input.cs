// Stand-in for Unity (UnityEngine.Input): this frame's touches, mouse and key presses, fed by the
// host (StandIns.Player.TouchDown/TouchMove/TouchUp/Drag/PressKey). A touch is also reported as
// mouse button 0, as Unity does on a phone.
namespace UnityEngine
{
    public static class Input
    {
        public static Touch[] touches
        {
            get { return StandIns.Loop.input.touches; }
        }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && StandIns.Loop.input.held;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && StandIns.Loop.input.phase == TouchPhase.Began && StandIns.Loop.input.touching;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && StandIns.Loop.input.phase == TouchPhase.Ended && StandIns.Loop.input.touching;
        }

        public static Vector3 mousePosition
        {
            get { return StandIns.Loop.input.position; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return StandIns.Loop.input.keysDown.Contains(key);
        }

        public static DeviceOrientation deviceOrientation { get { return DeviceOrientation.FaceUp; } }
    }
}
