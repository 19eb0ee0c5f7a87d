using UnityEngine;
using CitrusFramework;
using DG.Tweening;

/// <summary>
/// The cover of the fader layer: FadeIn covers the screen and then runs the given action (a scene
/// change); SceneFaderEvent FadeOut uncovers it after the given delay.
/// </summary>
public class SceneFader : MonoBehaviour
{
    public class SceneFaderEvent : CitrusGameEvent
    {
        public enum Mode
        {
            FadeIn,
            FadeOut,
        }

        public Mode mode;
        public float delay;

        public SceneFaderEvent(Mode mode, float delay)
        {
            this.mode = mode;
            this.delay = delay;
        }
    }

    public CanvasGroup cover;
    public float FadeTime = 0.3f;

    void Awake()
    {
        CitrusEventManager.instance.AddListener<SceneFaderEvent>(OnSceneFaderEvent);
    }

    void OnDestroy()
    {
        CitrusEventManager.instance.RemoveListener<SceneFaderEvent>(OnSceneFaderEvent);
    }

    public void FadeIn(TweenCallback onCovered)
    {
        cover.gameObject.SetActive(true);
        cover.DOKill();
        cover.alpha = 0f;
        cover.DOFade(1f, FadeTime).OnComplete(onCovered);
    }

    void OnSceneFaderEvent(SceneFaderEvent e)
    {
        if (e.mode == SceneFaderEvent.Mode.FadeIn)
        {
            FadeIn(null);
            return;
        }
        cover.DOKill();
        cover.DOFade(0f, FadeTime).SetDelay(e.delay).OnComplete(() => cover.gameObject.SetActive(false));
    }
}
