// Stand-in for DOTween's tween types: a tween runs over time on the frame loop, with delay, loops, ease curve and a completion callback.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public enum PathType
    {
        Linear,
        CatmullRom
    }

    public enum PathMode
    {
        Ignore,
        Full3D
    }

    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType;
        internal AnimationCurve easeCurve;
        internal bool isRelative;
        internal TweenCallback onComplete;
        internal bool inSequence;
        internal bool finished;

        float position;
        bool started;

        // Reads the start values; called when the delay has passed.
        internal abstract void Startup();

        // Sets the animated value for progress p of one loop (0 = start, 1 = end, after easing).
        internal abstract void Evaluate(float p);

        // Duration of delay plus all loops (an infinite loop counts once).
        internal float FullDuration
        {
            get { return delay + duration * (loops < 0 ? 1 : loops); }
        }

        // Moves the tween to time t (delay included). Returns true once it has finished.
        internal bool Goto(float t)
        {
            if (finished)
            {
                return true;
            }
            Object unityTarget = target as Object;
            if (!ReferenceEquals(unityTarget, null) && unityTarget == null)
            {
                // The target object was destroyed: the tween stops without completing.
                finished = true;
                return true;
            }
            position = t;
            if (position < delay)
            {
                return false;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            float time = position - delay;
            if (loops >= 0 && time >= duration * loops)
            {
                Complete();
                return true;
            }
            int loop = duration > 0f ? (int)(time / duration) : 0;
            float f = duration > 0f ? (time - loop * duration) / duration : 1f;
            Render(loop, f);
            return false;
        }

        internal bool Advance(float dt)
        {
            return Goto(position + dt);
        }

        // Sets the end value of the last loop and calls OnComplete (once). Infinite loops do not complete.
        internal void Complete()
        {
            if (finished || loops < 0)
            {
                finished = true;
                return;
            }
            if (!started)
            {
                started = true;
                Startup();
            }
            Render(loops - 1, 1f);
            finished = true;
            if (onComplete != null)
            {
                onComplete();
            }
        }

        void Render(int loop, float f)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1)
            {
                f = 1f - f;
            }
            Evaluate(easeCurve != null ? easeCurve.Evaluate(f) : f);
        }
    }

    /// <summary>A tween of one value of one target.</summary>
    public class Tweener : Tween
    {
        readonly System.Action startup;
        readonly System.Action<float> evaluate;

        internal Tweener(object target, float duration, System.Action startup, System.Action<float> evaluate)
        {
            this.target = target;
            this.duration = duration;
            this.startup = startup;
            this.evaluate = evaluate;
            DOTween.Add(this);
        }

        internal override void Startup()
        {
            startup();
        }

        internal override void Evaluate(float p)
        {
            evaluate(p);
        }
    }

    /// <summary>Tweens played one after another.</summary>
    public sealed class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();
        readonly List<float> offsets = new List<float>();

        internal Sequence()
        {
            DOTween.Add(this);
        }

        /// <summary>Adds the tween to the end of the sequence; it then runs only as part of it.</summary>
        public Sequence Append(Tween t)
        {
            t.inSequence = true;
            offsets.Add(duration);
            children.Add(t);
            duration += t.FullDuration;
            return this;
        }

        internal override void Startup()
        {
        }

        internal override void Evaluate(float p)
        {
            float time = p * duration;
            for (int i = 0; i < children.Count; i++)
            {
                if (time >= offsets[i])
                {
                    children[i].Goto(time - offsets[i]);
                }
            }
        }
    }
}
