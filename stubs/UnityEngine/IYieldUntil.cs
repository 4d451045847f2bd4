// Stand-in for Unity (host-facing side, not part of Unity): anything a coroutine may yield to wait
// until Done turns true (checked once a frame, after Update and LateUpdate).
namespace StandIns
{
    public interface IYieldUntil
    {
        bool Done { get; }
    }
}
