// Stand-in for DOTween Pro's DOTweenAnimation component: one configured tween of its transform, played by DORestart.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening
{
    /// <summary>
    /// This stub has no Awake or Start, so nothing plays until DORestart is called. DOTween Pro's
    /// component differs: its autoPlay setting starts the tween on its own.
    /// </summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public enum AnimationType
        {
            None,
            LocalMove,
            LocalRotate,
            Scale
        }

        public string id = string.Empty;
        public AnimationType animationType;
        public Vector3 endValueV3;
        public float duration = 1f;
        public float delay;
        public bool isRelative;
        public AnimationCurve easeCurve;
        public UnityEvent onComplete = new UnityEvent();

        Tween tween;
        bool haveStart;
        Vector3 startValue;

        /// <summary>
        /// Stops the running tween and plays it again: from the value the transform had when this
        /// component first played, or, with fromHere, from where it is now.
        /// </summary>
        public void DORestart(bool fromHere = false)
        {
            if (tween != null)
            {
                tween.finished = true;
                tween = null;
            }
            if (!haveStart)
            {
                haveStart = true;
                startValue = Current();
            }
            else if (!fromHere)
            {
                Set(startValue);
            }
            if (animationType == AnimationType.None)
            {
                return;
            }
            Vector3 end = isRelative ? Current() + endValueV3 : endValueV3;
            Tweener t;
            if (animationType == AnimationType.LocalMove)
            {
                t = transform.DOLocalMove(end, duration);
            }
            else if (animationType == AnimationType.LocalRotate)
            {
                t = transform.DOLocalRotate(end, duration);
            }
            else
            {
                t = transform.DOScale(end, duration);
            }
            tween = t.SetDelay(delay).SetEase(easeCurve).OnComplete(() =>
            {
                onComplete.Invoke();
                ListenerBinding.Fire(gameObject, id);
            });
        }

        /// <summary>Restarts every DOTweenAnimation on this game object whose id is id.</summary>
        public void DORestartById(string id)
        {
            // Only animations on this same game object are restarted here. DOTween Pro's
            // DORestartById restarts every tween with that id, wherever it lives.
            foreach (DOTweenAnimation animation in GetComponentsInChildren<DOTweenAnimation>(true))
            {
                if (animation.gameObject == gameObject && animation.id == id)
                {
                    animation.DORestart();
                }
            }
        }

        Vector3 Current()
        {
            if (animationType == AnimationType.LocalMove)
            {
                return transform.localPosition;
            }
            if (animationType == AnimationType.LocalRotate)
            {
                return transform.localRotation.eulerAngles;
            }
            return transform.localScale;
        }

        void Set(Vector3 value)
        {
            if (animationType == AnimationType.LocalMove)
            {
                transform.localPosition = value;
            }
            else if (animationType == AnimationType.LocalRotate)
            {
                transform.localRotation = Quaternion.Euler(value);
            }
            else
            {
                transform.localScale = value;
            }
        }
    }
}
