// Stand-in for DOTween's manager: runs the live tweens on each frame end by Time.deltaTime; kill and clear.
using System.Collections.Generic;
using UnityEngine;

namespace DG
{
}

namespace DG.Tweening.Core.Enums
{
    // The namespace exists so that its using line compiles; nothing in it is used.
    internal static class Unused
    {
    }
}

namespace DG.Tweening
{
    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static bool hooked;

        internal static void Add(Tween t)
        {
            if (!hooked)
            {
                hooked = true;
                EngineLoop.FrameEnd += Update;
            }
            tweens.Add(t);
        }

        // Advances every tween that is not part of a sequence; finished ones are dropped.
        static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.inSequence && !t.finished)
                {
                    t.Advance(dt);
                }
            }
            tweens.RemoveAll(t => t.finished || t.inSequence);
        }

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Stops the running tweens of target (with complete, they first jump to their end and complete). Returns how many.</summary>
        public static int Kill(object target, bool complete = false)
        {
            return KillWhere(t => ReferenceEquals(t.target, target), complete);
        }

        public static int KillAll(bool complete = false)
        {
            return KillWhere(t => true, complete);
        }

        /// <summary>Drops every tween without completing any.</summary>
        public static void Clear(bool destroy = false)
        {
            foreach (Tween t in tweens)
            {
                t.finished = true;
            }
            tweens.Clear();
        }

        static int KillWhere(System.Predicate<Tween> match, bool complete)
        {
            int count = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.inSequence && !t.finished && match(t))
                {
                    if (complete)
                    {
                        t.Complete();
                    }
                    t.finished = true;
                    count++;
                }
            }
            tweens.RemoveAll(t => t.finished);
            return count;
        }
    }
}
