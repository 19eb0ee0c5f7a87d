/*
 * Shows a praise popup after a move. GetAdmire maps a scene's pop count to a tier. Play shows the
 * matching image, plays its sound, and after AnimationTime hides everything and calls onComplete.
 * PlayerAdmirePlaying reports whether any tier image is still visible.
 */
using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

public class UIPlayerAdmire : MonoBehaviour
{
    public enum AdmireType
    {
        None = -1,
        Sad,
        Good,
        Excellent,
        Amazing,
        Count,
    }

    [SerializeField]
    private Image Good;
    [SerializeField]
    private Image Excellent;
    [SerializeField]
    private Image Amazing;

    [SerializeField]
    private AudioClip SFXGood;
    [SerializeField]
    private AudioClip SFXExcellent;
    [SerializeField]
    private AudioClip SFXAmazing;


    [SerializeField]
    private float AnimationTime = 1.5f;

    void Start()
    {

    }

    void Update()
    {

    }

    /// <summary>
    /// 20 or more pops give Amazing, 15 to 19 give Excellent, 10 to 14 give Good, and fewer give
    /// None. This method never returns Sad.
    /// </summary>
    public static AdmireType GetAdmire(PuzzleSceneInstance scene)
    {
        AdmireType type = AdmireType.None;
        int popCount = scene.GamePuzzleInfo.PopCount;
        if (popCount >= 20)
        {
            type = AdmireType.Amazing;
        }
        else if (popCount >= 15)
        {
            type = AdmireType.Excellent;
        }
        else if (popCount >= 10)
        {
            type = AdmireType.Good;
        }

        return type;
    }

    public void Play(Callback onComplete, AdmireType type)
    {
        gameObject.SetActive(true);
        Good.gameObject.SetActive(type == AdmireType.Good);
        Excellent.gameObject.SetActive(type == AdmireType.Excellent);
        Amazing.gameObject.SetActive(type == AdmireType.Amazing);

        if (type == AdmireType.Good)
        {
            GameSoundManager.Instance.Play(SFXGood, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
        }
        else if (type == AdmireType.Excellent)
        {
            GameSoundManager.Instance.Play(SFXExcellent, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
        }
        else if (type == AdmireType.Amazing)
        {
            GameSoundManager.Instance.Play(SFXAmazing, 0.1f, true, GameSoundManager.SFXPriority.Kickable);
        }

        // For None or Sad, no timer starts. The panel stays active with no image shown, and
        // onComplete is not called.
        if (type != AdmireType.None)
        {
            // The hide timer runs on GameMain.Instance as its host.
            UnityTimer.Start(GameMain.Instance, AnimationTime, () =>
            {
                gameObject.SetActive(false);
                Good.gameObject.SetActive(false);
                Excellent.gameObject.SetActive(false);
                Amazing.gameObject.SetActive(false);
                if (onComplete != null)
                {
                    onComplete();
                }
            });
        }
    }

    public bool PlayerAdmirePlaying()
    {
        // This checks the tier images rather than the panel itself, so an active panel with no
        // image reads as not playing.
        return Good.gameObject.activeSelf || Excellent.gameObject.activeSelf || Amazing.gameObject.activeSelf;
    }
}
