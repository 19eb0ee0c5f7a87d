/*
 * Drives the skill-charge widget for the first ally of scene 0. Each frame Update reads that
 * ally's charge and prints the charge left. It snaps the charge rate down to ninths and grows the
 * fill image toward it at a fixed speed. It starts or stops the full-charge particles as the skill
 * becomes castable while the game runs. InitWithId turns the ally's EnergyFrom bit mask into
 * element icons. While enabled it listens for energy-gain events, flying a pooled trail effect to
 * NodeEnergyTarget before calling the event's callback, and for CharaUIEvent, which fires the
 * animator's Hide trigger.
 */
using System.Collections.Generic;

using CitrusFramework;

using DG.Tweening;

using UnityEngine;
using UnityEngine.UI;

public class UIAllyCD : MonoBehaviour
{

    [SerializeField]
    private Image CharingImg;
    [SerializeField]
    private Button SkillButton;

    public Text CDValue;
    [SerializeField]
    private ParticleSystem FullEff;
    [SerializeField]
    private ParticleSystem FullEffChar;
    [SerializeField]
    private List<Sprite> ElementsSprites;
    [SerializeField]
    private Image ElementImage;
    [SerializeField]
    private Image ElementImage1;
    [SerializeField]
    private Image ElementImage2;

    private float mLastFillAmount = -1f;

    [SerializeField]
    private Transform NodeEnergyTarget;
    [SerializeField]
    private AnimationCurve EnergyGainCurve;

    private Animator mAnimator;
    protected int mMonsterId;

    /// <summary>
    /// The drawn fill rises by mGrowingSpeed per second, so an empty bar takes two seconds to fill
    /// completely; mGrowingAmount holds the value currently drawn.
    /// </summary>
    private float mGrowingSpeed = 0.5f;
    private float mGrowingAmount = 0f;
    #region MonoBehaviour

    private void Awake()
    {
        mAnimator = GetComponent<Animator>();
        SkillButton.onClick.AddListener(() =>
        {
            GameMain.Instance.TouchPet();
        });
    }

    private void OnEnable()
    {
        CitrusEventManager.instance.AddListener<CharaUIEvent>(Hide, false);
        CitrusEventManager.instance.AddListener<PuzzleMonsterAlly.GainEnergyEvent>(OnGainEnergy, false);
    }

    private void OnDisable()
    {
        CitrusEventManager.instance.RemoveListener<CharaUIEvent>(Hide);
        CitrusEventManager.instance.RemoveListener<PuzzleMonsterAlly.GainEnergyEvent>(OnGainEnergy);
    }

    void OnGainEnergy(PuzzleMonsterAlly.GainEnergyEvent e)
    {
        string FileName = "FX_NodeEnergyTrail_Red";
        if (string.IsNullOrEmpty(FileName))
            return;

        // The start point takes the target's depth so the jump tween runs in a single z plane.
        e.StartWorldPoisition.z = NodeEnergyTarget.position.z;
        var fx = GameUtility.PlayPooledAuto(FileName, transform, e.StartWorldPoisition, Vector3.one, Quaternion.identity, null, 0f);
        // One jump of power 3 over 0.8 seconds, shaped by EnergyGainCurve. When it lands, the
        // trail is unloaded, a landing effect plays at the target and AnimDoneCb runs, so the
        // sender can wait for the animation.
        fx.transform.DOJump(NodeEnergyTarget.position, 3, 0, 0.8f)
            .SetEase(EnergyGainCurve).OnComplete(() =>
            {
                GameMain.UnloadObject(fx);
                GameUtility.PlayPooledAuto("FX_NodeEnergyTrailTarget", transform, NodeEnergyTarget.position, Vector3.one, Quaternion.identity, null, 1f);
                if(e.AnimDoneCb!=null)
                    e.AnimDoneCb();
            });
    }

    #endregion

    #region UI

    public void InitWithId(int id)
    {
        if (id == 0)
        {
            CDValue.gameObject.SetActive(false);
            ElementImage.gameObject.SetActive(false);
            ElementImage1.gameObject.SetActive(false);
        }
        else
        {
            CDValue.gameObject.SetActive(true);
            GameDataCharacterAlly monster = GameSkillManager.Instance.LoadAlly(id);
            int src = monster.EnergyFrom;
            int shifted = 0;
            List<int> eles = new List<int>();
            // Each set bit of EnergyFrom adds its bit position as an index into ElementsSprites:
            // 5, binary 101, yields [0, 2], so the sprite list must reach the highest set bit.
            while (src > 0)
            {
                if ((src & 1) == 1)
                    eles.Add(shifted);
                ++shifted;
                src = src >> 1;
            }

            // One element shows ElementImage alone. Two or more show ElementImage1, with
            // ElementImage2 set to the second element. Elements past the second are not shown.
            ElementImage.gameObject.SetActive(eles.Count == 1);
            ElementImage1.gameObject.SetActive(eles.Count >= 2);
            if (eles.Count >= 1)
            {
                ElementImage.sprite = ElementsSprites[eles[0]];
                ElementImage1.sprite = ElementsSprites[eles[0]];
                ElementImage.SetNativeSize();
                ElementImage1.SetNativeSize();
            }
            if (eles.Count >= 2)
            {
                ElementImage2.sprite = ElementsSprites[eles[1]];
                ElementImage2.SetNativeSize();
            }
        }
    }

    public void Hide(CharaUIEvent e)
    {
       mAnimator.SetTrigger("Hide");
    }
    #endregion

    #region EventHandle

    private void Update()
    {
        PuzzleSceneInstance scene = GameMain.Instance.GetScene(0);

        if (scene == null)
            return;

        PuzzleMonster ally = GameMain.Instance.GetScene(0).GetAlly(0);

        if (ally == null)
            return;
        // Particles change only when the castable state switches, so Play is not restarted every
        // frame.
        if (FullEff.isPlaying 
            && (!ally.CanCastSkill() || !GameMain.Instance.IsGameRunning()))
        {
            FullEff.Stop();
            FullEffChar.Stop();
        }
        else if (!FullEff.isPlaying
            && ally.CanCastSkill() && GameMain.Instance.IsGameRunning())
        {
            FullEff.Play();
            FullEffChar.Play();
        }
        float rate = ally.GetSkillChargeRate();
        CDValue.text = ally.GetSkillChargeLeft().ToString();

        // Snaps the rate down to a whole ninth: a rate of 0.5 gives Floor(4.5) = 4, so 0.444, and
        // the bar moves in nine steps.
        float amount = Mathf.Floor(rate / 0.11111111f);
        rate = amount * 0.11111111f;
        mGrowingAmount += (mGrowingSpeed) * Time.deltaTime;
        // The cap also makes the bar drop straight to a lower rate, while rises are animated.
        if (mGrowingAmount > rate)
            mGrowingAmount = rate;
        CharingImg.fillAmount = mGrowingAmount;

        if (rate != mLastFillAmount && mLastFillAmount != -1f && GameMain.Instance.IsGameRunning())
        {
            mLastFillAmount = rate;
        }
    }
    #endregion

    public class CharaUIEvent : CitrusGameEvent { }
}
