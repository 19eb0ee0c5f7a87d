/*
 * The score bar and star markers shown during a level. Awake registers this object as GameMain's
 * puzzleStars and creates the particle that follows the bar's tip. Each frame, UpdateScore moves
 * the animated score toward the level's score and writes it as digits, then ShowScoreAndStars
 * reads three star thresholds and maps the animated score onto the bar's fill piecewise. It also
 * moves the particle along a curve and lights star markers when a threshold is crossed. In special
 * levels the user's total sunflowers are added to every score comparison, and the thresholds come
 * from three consecutive event entries.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class PuzzleStarsAndSocre : PuzzleStars
{

    public Image scroeBar;
    public Text[] scoreTexts;



    /// <summary>
    /// Fill positions on the bar where the score reaches the first, second and third thresholds,
    /// and the full bar.
    /// </summary>
    private const float Start = 0;
    private const float Star1 = 0.44f;
    private const float Star2 = 0.686f;
    private const float Star3 = 0.969f;
    private const float End = 1f;
    private const float TotalLength =   862.2f;// PlaceHolder/ProgressBar 上图片所占长度
    private int LevelStar1;
    private int LevelStar2;
    private int LevelStar3;

    protected GrowingNumber mGrowingScore;
    protected int LastScore = 0;

    [SerializeField]
    private BezierCurve ParticleCurve;
    [SerializeField]
    private GameObject GrowingParticlePrefeb;
    private GameObject mParticle;

    [SerializeField]
    private GameObject SunHitEffect;
    [SerializeField]
    private AudioClip GetScoreStarSFX;

    void Awake()
    {
        GameMain.Instance.puzzleStars = this;
        mGrowingScore = this.GetComponent<GrowingNumber>();

        mParticle = GameObject.Instantiate(GrowingParticlePrefeb);
        mParticle.transform.SetParent(transform);
    }
	// Update is called once per frame
	void Update () {
	    UpdateScore();
        ShowScoreAndStars();
	}

    public void ShowScoreAndStars()
    {
        if(GameMain.Instance.Level == null)
        {
            return;
        }

        if (GameLevelManager.Instance.IsSpecialLevel)
        {
            int currentLevelIndex = GameEventManager.Instance.GetCurrentRewardLevel();
            // The index is capped so that index + 2 is the last entry. For example, with 10
            // entries and a current index of 9, entries 7, 8 and 9 are read.
            currentLevelIndex = Mathf.Min(currentLevelIndex, GameEventManager.Instance.GetTotalRewardCount()-3);//防止数组越界

            LevelStar1 = GameEventManager.Instance.GetEventData(currentLevelIndex).Flower;
            LevelStar2 = GameEventManager.Instance.GetEventData(currentLevelIndex+1).Flower;
            LevelStar3 = GameEventManager.Instance.GetEventData(currentLevelIndex+2).Flower;
        }
        else
        {
            LevelStar1 = GameMain.Instance.Level.LData.MLevelData.star1;
            LevelStar2 = GameMain.Instance.Level.LData.MLevelData.star2;
            LevelStar3 = GameMain.Instance.Level.LData.MLevelData.star3;
        }

        // The int second argument selects this class's ShowStars(int, int), which lights the
        // marker for star 0, 1 or 2.
        ShowStars(LevelStar1, 0);
        ShowStars(LevelStar2, 1);
        ShowStars(LevelStar3, 2);

        float score = mGrowingScore.GetCurrent();
        if (GameLevelManager.Instance.IsSpecialLevel)
        {
            score += UserStatusManager.Instance.GetTotalSunflower();
        }

        float pos = 0;
        // With thresholds 1000/2000/3000 and a score of 1500, the second branch gives 0.5, then
        // 0.44 + 0.5 × 0.246 = 0.563. Any score at or above the third threshold fills the bar
        // completely.
        if (score < LevelStar1)
        {
            //若为0-LevelStar1
            pos = score / LevelStar1;
            pos *= Star1;
        }
        else if (score < LevelStar2)
        {
            //若为LevelStar1-LevelStar2
            pos = (score - LevelStar1) / (LevelStar2 - LevelStar1);
            pos = Star1 + pos * (Star2 - Star1);
        }
        else if (score < LevelStar3)
        {
            //若为LevelStar2-LevelStar3
            pos = (score - LevelStar2) / (LevelStar3 - LevelStar2);
            pos = Star2 + pos * (Star3 - Star2);
        }
        else
        {
            pos = End;
        }

        scroeBar.fillAmount = pos;

        // Since End is 1, the curve parameter equals the fill amount, so the particle tracks the
        // bar's tip.
        mParticle.transform.position = ParticleCurve.GetPointAt(pos / End);

        // The particle plays only while the animated score is still growing toward its target.
        bool growing = mGrowingScore.IsGrowing();

        ParticleSystem ps = mParticle.GetComponentInChildren<ParticleSystem>();
        if (growing && !ps.isPlaying)
        {
            ps.Play(true);
        }
        else if (!growing && ps.isPlaying)
        {
            ps.Stop(true);
        }
    }

    public Vector3 GetParticlePosition()
    {
        return mParticle.transform.position;
    }

    public void ShowHitEffect()
    {
        if (GameLevelManager.Instance.IsSpecialLevel)
        {
            SunHitEffect.transform.position = mParticle.transform.position;
            // The effect is switched off and then on so it replays even if it is already active.
            SunHitEffect.SetActive(false);
            SunHitEffect.SetActive(true);
        }
    }

    private void UpdateScore()
    {
        if (GameMain.Instance.Level == null)
        {
            // With no level, the score animates toward 0.
            mGrowingScore.AddTo(0);
        }
        else
        {
            mGrowingScore.AddTo(GameMain.Instance.Level.GameScore);
        }

        int extraScore = 0;

        if (GameLevelManager.Instance.IsSpecialLevel)
        {
            extraScore = UserStatusManager.Instance.GetTotalSunflower();
        }

        int score = mGrowingScore.GetCurrent() + extraScore;

        bool nonZeroSeen = false;
        // Slots 5 down to 1 receive the digits for 10^5 down to 10^1, and slot 0 gets the units
        // digit and is always shown. For example, 4032 hides slots 5 and 4 and shows 4, 0, 3 and
        // then 2. Scores of 1,000,000 or more put a multi-digit number into slot 5.
        for (int i = 5; i > 0; i--)
        {
            int mask = (int)Mathf.Pow(10, i);

            int digit = score / mask;

            scoreTexts[i].text = digit.ToString();
            score = score % mask;

            if (!nonZeroSeen && digit > 0)
            {
                nonZeroSeen = true;
            }
            // nonZeroSeen stays true once a nonzero digit is seen, so inner zeros still show.
            scoreTexts[i].enabled = nonZeroSeen;
        }
        scoreTexts[0].text = score.ToString();
    }

    public void ShowStars(int starScore, int starId)
    {
        int extrScore = 0;
        if (GameLevelManager.Instance.IsSpecialLevel)
        {
            extrScore = UserStatusManager.Instance.GetTotalSunflower();
        }

        // A star is reached when the previous value was below its threshold and the current one is
        // at or above it, for example threshold 1000 with last 980 and current 1010. The sound
        // plays only on that crossing.
        if (mGrowingScore.GetLast() + extrScore < starScore && mGrowingScore.GetCurrent() + extrScore >= starScore)
        {
            //添加音效
            Singleton<GameSoundManager>.Instance.Play(GetScoreStarSFX);

            starsList[starId].transform.GetChild(0).gameObject.SetActive(true);
        }

        if (GameLevelManager.Instance.IsSpecialLevel)
        {
            // In special levels the marker is switched on, without sound, whenever the score is
            // already at or past the threshold, including when sunflowers exceed it from the
            // start.
            if (mGrowingScore.GetCurrent() + extrScore >= starScore)
            {
                starsList[starId].transform.GetChild(0).gameObject.SetActive(true);
            }
        }
    }
}
