// Stand-in for DOTween's shortcut methods on Transform, Image, CanvasGroup and Component.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3To(target, () => target.localPosition, v => target.localPosition = snapping ? Round(v) : v,
                endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return FloatTo(target, () => target.localPosition.y,
                y => target.localPosition = new Vector3(target.localPosition.x, y, target.localPosition.z),
                endValue, duration);
        }

        /// <summary>Turns the local rotation to the given euler angles, each axis the short way round.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            Vector3 to = endValue;
            Tweener t = null;
            t = new Tweener(target, duration,
                () =>
                {
                    from = target.localRotation.eulerAngles;
                    to = t.isRelative ? from + endValue : from + new Vector3(
                        ShortAngle(from.x, endValue.x), ShortAngle(from.y, endValue.y), ShortAngle(from.z, endValue.z));
                },
                p => target.localRotation = Quaternion.Euler(from + (to - from) * p));
            return t;
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3To(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        /// <summary>
        /// Moves the world position to endValue in a straight line while numJumps arcs (at least
        /// one) of height jumpPower lift it on the way.
        /// </summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration)
        {
            // This stub returns a single Tweener that adds a parabolic lift per jump. DOTween
            // instead returns a Sequence of separate horizontal and vertical tweens.
            int jumps = Math.Max(1, numJumps);
            Vector3 from = Vector3.zero;
            Vector3 to = endValue;
            Tweener t = null;
            t = new Tweener(target, duration,
                () =>
                {
                    from = target.position;
                    to = t.isRelative ? from + endValue : endValue;
                },
                p =>
                {
                    Vector3 v = from + (to - from) * p;
                    float f = p * jumps - (float)Math.Floor(p * jumps);
                    v.y += jumpPower * 4f * f * (1f - f);
                    target.position = v;
                });
            return t;
        }

        /// <summary>
        /// Moves the world position from where it is through the waypoints, at even speed along
        /// the path (straight segments, or a Catmull-Rom curve through the points).
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType,
            PathMode pathMode, int resolution)
        {
            // The resolution and pathMode arguments are ignored here, and spacing comes from
            // straight chord lengths. DOTween samples the curve at the given resolution.
            List<Vector3> points = new List<Vector3>();
            List<float> lengths = new List<float>();
            float total = 0f;
            return new Tweener(target, duration,
                () =>
                {
                    points.Clear();
                    lengths.Clear();
                    points.Add(target.position);
                    points.AddRange(path);
                    total = 0f;
                    for (int i = 1; i < points.Count; i++)
                    {
                        float length = (points[i] - points[i - 1]).magnitude;
                        lengths.Add(length);
                        total += length;
                    }
                },
                p =>
                {
                    if (points.Count < 2)
                    {
                        return;
                    }
                    float distance = p * total;
                    int i = 0;
                    while (i < lengths.Count - 1 && distance > lengths[i])
                    {
                        distance -= lengths[i];
                        i++;
                    }
                    float u = lengths[i] > 0f ? Math.Min(1f, distance / lengths[i]) : 1f;
                    target.position = pathType == PathType.CatmullRom
                        ? CatmullRom(points[Math.Max(0, i - 1)], points[i], points[i + 1],
                            points[Math.Min(points.Count - 1, i + 2)], u)
                        : points[i] + (points[i + 1] - points[i]) * u;
                });
        }

        /// <summary>Adds byValue to the local position over time, on top of any other movement.</summary>
        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration)
        {
            Vector3 applied = Vector3.zero;
            return new Tweener(target, duration,
                () => applied = Vector3.zero,
                p =>
                {
                    Vector3 want = byValue * p;
                    target.localPosition = target.localPosition + (want - applied);
                    applied = want;
                });
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color from = target.color;
            return new Tweener(target, duration,
                () => from = target.color,
                p => target.color = new Color(
                    from.r + (endValue.r - from.r) * p,
                    from.g + (endValue.g - from.g) * p,
                    from.b + (endValue.b - from.b) * p,
                    from.a + (endValue.a - from.a) * p));
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            // End values outside 0..1 pass through unchanged in this stub. DOTween clamps them to
            // that range first.
            return FloatTo(target, () => target.fillAmount, v => target.fillAmount = v, endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return FloatTo(target, () => target.alpha, v => target.alpha = v, endValue, duration);
        }

        /// <summary>Stops the tweens whose target is this component; see DOTween.Kill.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        static Tweener Vector3To(object target, Func<Vector3> get, Action<Vector3> set, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            Vector3 to = endValue;
            Tweener t = null;
            t = new Tweener(target, duration,
                () =>
                {
                    from = get();
                    to = t.isRelative ? from + endValue : endValue;
                },
                p => set(from + (to - from) * p));
            return t;
        }

        static Tweener FloatTo(object target, Func<float> get, Action<float> set, float endValue, float duration)
        {
            float from = 0f;
            float to = endValue;
            Tweener t = null;
            t = new Tweener(target, duration,
                () =>
                {
                    from = get();
                    to = t.isRelative ? from + endValue : endValue;
                },
                p => set(from + (to - from) * p));
            return t;
        }

        // The signed turn (-180..180 degrees) from angle from to angle to.
        static float ShortAngle(float from, float to)
        {
            float delta = (to - from) % 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        static Vector3 Round(Vector3 v)
        {
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
        {
            float u2 = u * u;
            float u3 = u2 * u;
            return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * u2
                + (p1 * 3f - p0 - p2 * 3f + p3) * u3) * 0.5f;
        }
    }
}
