// Stand-in for Unity (UnityEngine.Time): the virtual clock of the player loop; each frame
// (StandIns.Player.Frame) advances it by StandIns.Settings.FrameStep.
namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)StandIns.Loop.time; } }
        public static float deltaTime { get { return StandIns.Loop.deltaTime; } }
        public static float fixedTime { get { return (float)StandIns.Loop.time; } }
    }
}
