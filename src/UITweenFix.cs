/*
 * Gives a button a shrink effect. ButtonScale stops tweens on the transform, sets a starting
 * scale, then tweens the scale to zero over half a second.
 */
using DG.Tweening;
using DG.Tweening.Core.Enums;
using UnityEngine;

public class UITweenFix : MonoBehaviour
{
    public void ButtonScale(float scale = 1f)
    {
        DOTween.Kill(this.transform);
        transform.localScale = Vector3.one * scale;
        // The easing comes from a DOTweenAnimation component on the same object, which must be
        // present.
        transform.DOScale(Vector3.zero, 0.5f)
            .SetEase(this.GetComponent<DOTweenAnimation>().easeCurve);
    }

    void Start()
    {
    }

    void Update()
    {
    }
}
