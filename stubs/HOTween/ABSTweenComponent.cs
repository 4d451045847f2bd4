// Stand-in for HOTween 1.x (Holoville.HOTween.ABSTweenComponent): what Tweener and Sequence share -
// time, loops, completion, Play/Kill/Complete and WaitForCompletion for coroutines.
using System.Collections;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        internal float duration;            // one loop, without the delay
        internal float delay;
        internal int loops = 1;             // -1: forever
        internal LoopType _loopType = LoopType.Restart;
        internal TweenDelegate.TweenCallback onComplete;
        internal bool paused;
        internal bool killed;
        internal bool _isComplete;
        internal Sequence owner;            // the Sequence that plays it; null when HOTween plays it
        internal float elapsed;             // time played, delay included (when HOTween plays it)

        public bool isComplete
        {
            get { return _isComplete; }
        }

        public LoopType loopType
        {
            set { _loopType = value; }
        }

        public void Play()
        {
            paused = false;
        }

        /// <summary>Stops it where it is, without callbacks.</summary>
        public void Kill()
        {
            if (killed) return;
            killed = true;
            OnKill();
            HOTween.Remove(this);
        }

        /// <summary>Jumps to the end, running what the rest would have run. Ignored for endless loops.</summary>
        public void Complete()
        {
            if (killed || _isComplete || loops < 0) return;
            elapsed = float.MaxValue;
            GoTo(elapsed);
        }

        /// <summary>For `yield return` in a coroutine: ends when the tween completes (or is killed).</summary>
        public IEnumerator WaitForCompletion()
        {
            while (!_isComplete && !killed)
            {
                yield return null;
            }
        }

        internal float FullDuration
        {
            get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; }
        }

        /// <summary>Moves by one frame's time (HOTween's own tweens only).</summary>
        internal void Advance(float deltaTime)
        {
            if (paused || killed || _isComplete) return;
            elapsed += deltaTime;
            GoTo(elapsed);
        }

        /// <summary>Shows the state at the given time since start (delay included); completes at the end.</summary>
        internal abstract void GoTo(float time);

        internal virtual void OnKill()
        {
        }

        /// <summary>Splits a time after the delay into the loop it falls in and the position in that loop.</summary>
        internal void Split(float t, out int loop, out float position)
        {
            if (loops >= 0 && t >= duration * loops)
            {
                loop = loops > 0 ? loops - 1 : 0;
                position = duration;
            }
            else if (duration <= 0)
            {
                loop = 0;
                position = 0;
            }
            else
            {
                loop = (int)(t / duration);
                position = t - loop * duration;
            }
        }

        internal bool Ended(float t)
        {
            return loops >= 0 && t >= duration * loops;
        }

        internal void Finish()
        {
            if (_isComplete) return;
            _isComplete = true;
            if (owner == null) HOTween.Remove(this);
            if (onComplete != null) onComplete();
        }
    }
}
