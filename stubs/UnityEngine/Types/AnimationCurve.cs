// Stand-in for Unity's AnimationCurve: keys (time, value) joined by straight lines; Evaluate reads the curve.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] mKeys;

        public AnimationCurve(params Keyframe[] keys)
        {
            mKeys = keys ?? new Keyframe[0];
        }

        // Keys are expected in time order; before the first key and after the last the curve is flat.
        // A curve without keys is 0 everywhere.
        public float Evaluate(float time)
        {
            if (mKeys.Length == 0)
            {
                return 0f;
            }
            if (time <= mKeys[0].time)
            {
                return mKeys[0].value;
            }
            for (int i = 1; i < mKeys.Length; i++)
            {
                if (time <= mKeys[i].time)
                {
                    Keyframe a = mKeys[i - 1];
                    Keyframe b = mKeys[i];
                    float span = b.time - a.time;
                    float t = span > 0f ? (time - a.time) / span : 1f;
                    return a.value + (b.value - a.value) * t;
                }
            }
            return mKeys[mKeys.Length - 1].value;
        }
    }
}
