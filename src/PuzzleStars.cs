/*
 * Shows a star count on a list of Image slots. The first N slots get the lit sprite and the rest
 * the dark sprite, with an optional pop tween and optional one-by-one lighting staggered by 0.45
 * seconds. nowStarsNum starts at 0, so a first call with 0 changes nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;
using System.Collections.Generic;

public class PuzzleStars : MonoBehaviourEx
{
    public List<Image> starsList = new List<Image>();
    public Sprite lightStar;
    public Sprite darkStar;
    protected int nowStarsNum;
    private int oneByOneNum;

    void Start()
    {
        
    }

    public virtual void ShowStars(int starNumber, bool needPopAnimation = false, bool needOneByOne = false)
    {
        // Repeating the current count returns at once, so no sprite changes or animation replay.
        if (starNumber == nowStarsNum)
        {
            return;
        }

        nowStarsNum = starNumber;
        // Lightings still pending from an earlier count are dropped.
        StopAllCoroutines();
        int starsMaxNum = starsList.Count;
        // Counts above the slot count are clamped. For example, 5 with 3 slots becomes 3.
        if (nowStarsNum > starsMaxNum)
        {
            nowStarsNum = starsMaxNum;
        }

        // With 3 slots and 1 star, i runs 2 then 1, darkening indexes 1 and 2.
        for (int i = starsMaxNum - nowStarsNum; i > 0; i--)
        {
            ReplaceStar(starsMaxNum - i, darkStar, needPopAnimation);
        }
        for (int i = 0; i < nowStarsNum; i++)
        {
            if (needOneByOne)
            {
                oneByOneNum = nowStarsNum;
                // The timers fire at 0, 0.45, 0.9 seconds and so on. Each call lights index
                // nowStarsNum minus oneByOneNum, then decrements it, so with 3 stars the indexes
                // light in the order 0, 1, 2.
                Singleton<UnityTimer>.Instance.StartTimer(this, 0.45f * i, OneByOneShowLightStar);
            }
            else
            {
                ReplaceStar(i, lightStar, needPopAnimation);
            }
        }
    }

    private void ReplaceStar(int index, Sprite sprite,bool needPopAnimation = false)
    {
        starsList[index].sprite = sprite;
        if(needPopAnimation)
        {
            DG.Tweening.DOTweenAnimation popAnimation = starsList[index].GetComponent<DG.Tweening.DOTweenAnimation>();
            if(popAnimation)
            {
                popAnimation.DORestart(false);
            }
        }
    }

    private void OneByOneShowLightStar()
    {
        ReplaceStar(nowStarsNum - oneByOneNum, lightStar,true);
        oneByOneNum--;
    }

    void OnDestroy()
    {
        for(int i=0; i<starsList.Count; i++)
        {
            // All slot sprites are cleared on destroy.
            starsList[i].sprite = null;
        }
    }
}
