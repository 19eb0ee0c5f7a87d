/*
 * A HUD card for one level target. SetUp loads the target's sprite, scales it to a fixed width and
 * activates the matching shadow child. Each frame, Update reads the remaining count for TargetId,
 * shakes the card and replays the hit effect when the count changes, and writes the number. When
 * the count reaches zero it switches off child 0 of the text node, fills the node's image over 0.5
 * seconds and plays the target sound once. Type, CollectionId and TargetId are expected to be set
 * before SetUp runs and before Update reads them.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using CitrusFramework;

/// <summary>
///     PuzzleCounter
///     Comment : 显示目标数量
/// </summary>
public class PuzzleCounter : MonoBehaviourEx
{
    public enum PuzzleCounterType
    {
        Round,
        Square,
        Rocket,
        Bubble,
        None
    };

    [HideInInspector]
    public GameMain.TargetType Type = GameMain.TargetType.None;

    ///////////////////////////////////////////////////////
    /// 数量显示内容节点
    [SerializeField]
    private Transform CounterTextNode;
    /// 数量
    protected int mLastCounter = -1;
    /// 音效
    [SerializeField]
    private AudioClip TargetSFX;
    ///击中目标特效
    [SerializeField]
    private ParticleSystem HitTargetFX;

    /////////////////////////////////////////////////////////
    // 目标小卡片图标
    [SerializeField]
    private Image TargetImage;
    /// <summary>
    /// The sprite's display width. Its height follows the sprite's aspect ratio.
    /// </summary>
    const float width = 116f;
    [HideInInspector]
    public int CollectionId;//对应物品的种类id
    /////////////////////////////////////////////////////////
    // 景深阴影效果
    public GameObject shadowGroup;

    public void SetUp()
    {
        string picPath = UIUtilityManager.GetPicPath(Type, CollectionId);
        // The sprite comes from the Image on a prefab at the path built from Type and
        // CollectionId, not from a sprite asset.
        Sprite targetSprite = Resources.Load<GameObject>(picPath).GetComponent<Image>().sprite;


        TargetImage.sprite = targetSprite;
        
        // For example, a 200×100 sprite rect gives a height of 100 / 200 × 116 = 58.
        TargetImage.rectTransform.sizeDelta = new Vector2(width, targetSprite.rect.height/ targetSprite.rect.width * width);


        PuzzleCounterType shadowType = UIUtilityManager.GetShadow(Type);



        //激活对应种类的阴影效果
        if (shadowGroup != null)
        {
            for (int index = 0; index < shadowGroup.transform.childCount; index++)
            {
                // The shadow child index equals the enum value: Round 0, Square 1, Rocket 2,
                // Bubble 3. None (4) turns on a fifth child if there is one, and otherwise hides
                // them all.
                shadowGroup.transform.GetChild(index).gameObject.SetActive(index == (int)shadowType);
            }
        }
    }

    [HideInInspector]
    public int TargetId;
    // Use this for initialization
    void Start()
    {

    }

    private bool mTargetAnimPlayedThisTurn = false;//本次生成周期已播放过目标动画
    // Update is called once per frame
    void Update()
    {
        if (GameMain.Instance.Level != null)
        {
            int count = GameMain.Instance.Level.GetTargetCounter(TargetId);

            // The -1 starting value makes the first reading silent, and negative counts never
            // trigger the shake. For example, 5 then 4 shakes, while the first reading of 5 does
            // not.
            if (count != mLastCounter && mLastCounter != -1 && count >= 0)
            {
                this.GetComponent<Animator>().SetTrigger("Dither");
                this.mTargetAnimPlayedThisTurn = true;

                this.HitTargetFX.Stop();
                this.HitTargetFX.Play();
            }

            mLastCounter = count;

            // The number is written every frame, even after DisableText has hidden the node.
            UIUtility.SetText(CounterTextNode, count.ToString());
            if (count <= 0)
            {
                // Checking that child 0 is still active makes the completion fill and sound happen
                // only once.
                if (CounterTextNode.GetChild(0).gameObject.activeSelf)
                {
                    CounterTextNode.GetChild(0).gameObject.SetActive(false);
                    CounterTextNode.GetComponent<Image>().DOFillAmount(1f, 0.5f);
                    //添加音效
                    Singleton<GameSoundManager>.Instance.Play(TargetSFX);
                }
            }
        }
    }

    /// <summary>
    /// 只显示目标物品
    /// 用于第一第二关 1 01 001的关卡
    /// 进入关卡是用
    /// </summary>
    public void DisableText()
    {
        // Hides the whole count node, leaving only the target image visible.
        CounterTextNode.gameObject.SetActive(false);
    }
}
