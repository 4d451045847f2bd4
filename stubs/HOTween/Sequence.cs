// Stand-in for HOTween 1.x (Holoville.HOTween.Sequence): tweens and callbacks placed on a time line,
// played together once Play() is called (a new Sequence waits paused). Each tween starts (reads its
// start values) when the time line reaches it; a callback runs when the time line passes it.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class Sequence : ABSTweenComponent
    {
        class Item
        {
            internal float time;
            internal ABSTweenComponent tween;
            internal TweenDelegate.TweenCallback callback;
            internal bool fired;
            internal float shown = -1;      // time last shown on the tween (-1: never)
        }

        readonly List<Item> items = new List<Item>();
        float head;                         // where the time line is within the current loop
        int loop;                           // the loop the time line is in

        public Sequence() : this(null)
        {
        }

        public Sequence(SequenceParms p_parms)
        {
            if (p_parms != null) loops = p_parms.loops;
            paused = true;
            HOTween.Add(this);
        }

        /// <summary>Places the tween at the current end; returns the new length.</summary>
        public float Append(IHOTweenComponent p_twMember)
        {
            Insert(duration, p_twMember);
            return duration;
        }

        /// <summary>Places the callback at the current end; returns the length.</summary>
        public float AppendCallback(TweenDelegate.TweenCallback p_callback)
        {
            InsertCallback(duration, p_callback);
            return duration;
        }

        /// <summary>Adds an empty stretch at the end; returns the new length.</summary>
        public float AppendInterval(float p_duration)
        {
            duration += p_duration;
            return duration;
        }

        public void Insert(float p_time, IHOTweenComponent p_twMember)
        {
            ABSTweenComponent tween = (ABSTweenComponent)p_twMember;
            HOTween.Remove(tween);
            tween.owner = this;
            Place(new Item { time = p_time, tween = tween });
            if (p_time + tween.FullDuration > duration) duration = p_time + tween.FullDuration;
        }

        public void InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
        {
            Place(new Item { time = p_time, callback = p_callback });
            if (p_time > duration) duration = p_time;
        }

        void Place(Item item)
        {
            // Kept in time order; items at the same time keep the order they were added in.
            int i = items.Count;
            while (i > 0 && items[i - 1].time > item.time) i--;
            items.Insert(i, item);
        }

        internal IEnumerable<ABSTweenComponent> Members()
        {
            foreach (Item item in items)
            {
                if (item.tween != null) yield return item.tween;
            }
        }

        internal override void OnKill()
        {
            foreach (Item item in items)
            {
                if (item.tween != null) item.tween.Kill();
            }
        }

        internal override void GoTo(float time)
        {
            if (killed) return;
            if (loops >= 0 && time > FullDuration) time = FullDuration;
            int toLoop;
            float position;
            Split(time, out toLoop, out position);
            while (loop < toLoop && duration > 0)
            {
                // Finish the loop the time line is in, then turn or rewind for the next one.
                MoveTo(Backwards(loop) ? 0 : duration);
                loop++;
                if (_loopType == LoopType.Restart)
                {
                    MoveTo(0);
                    foreach (Item item in items) item.fired = false;
                }
                if (killed) return;
            }
            MoveTo(Backwards(loop) ? duration - position : position);
            if (Ended(time)) Finish();
        }

        bool Backwards(int l)
        {
            return _loopType == LoopType.Yoyo && l % 2 == 1;
        }

        /// <summary>Moves the time line of this loop to the position, showing each tween on the way.</summary>
        void MoveTo(float position)
        {
            if (position >= head)
            {
                for (int i = 0; i < items.Count && !killed; i++)
                {
                    Item item = items[i];
                    if (item.time > position) break;
                    if (item.callback != null)
                    {
                        if (!item.fired)
                        {
                            item.fired = true;
                            item.callback();
                        }
                    }
                    else
                    {
                        Show(item, position - item.time);
                    }
                }
            }
            else
            {
                // Backwards (rewind or yoyo): later items first, so earlier tweens set the final values.
                for (int i = items.Count - 1; i >= 0 && !killed; i--)
                {
                    Item item = items[i];
                    if (item.time > head) continue;
                    if (item.callback != null)
                    {
                        if (item.time > position) item.fired = false;
                    }
                    else if (item.shown >= 0)
                    {
                        Show(item, position - item.time);
                    }
                }
            }
            head = position;
        }

        void Show(Item item, float local)
        {
            if (item.tween.killed) return;
            float full = item.tween.FullDuration;
            if (local > full) local = full;
            if (local < 0) local = 0;
            if (local == item.shown) return;
            item.shown = local;
            item.tween.GoTo(local);
        }
    }
}
