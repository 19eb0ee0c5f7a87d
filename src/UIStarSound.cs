/*
 * Plays a per-star sound and raises an UpdateStarInfoEvent carrying that star's number and false,
 * but only for stars up to the stored star count. Star1Finished, Star2Finished and Star3Finished
 * each compare starCount against their own star number.
 */
using CitrusFramework;
using UnityEngine;

public class UIStarSound : MonoBehaviour
{
    public AudioClip star1Clip;
    public AudioClip star2Clip;
    public AudioClip star3Clip;

    /// <summary>
    /// Defaults to 3, so every star plays until SetStarCount lowers it; a count of 0 or less
    /// silences all three and raises no events.
    /// </summary>
    private int starCount = 3;
    void Start()
    {

    }

    void Update()
    {

    }

    public void SetStarCount(int count)
    {
        starCount = count;
    }

    public void Star1Finished()
    {
        if (starCount >= 1)
        {
            GameSoundManager.Instance.Play(star1Clip, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
            CitrusEventManager.instance.Raise(new UpdateStarInfoEvent(1, false));
        }
    }

    public void Star2Finished()
    {
        if (starCount >= 2)
        {
            GameSoundManager.Instance.Play(star2Clip, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
            CitrusEventManager.instance.Raise(new UpdateStarInfoEvent(2, false));
        }
    }

    public void Star3Finished()
    {
        if (starCount >= 3)
        {
            GameSoundManager.Instance.Play(star3Clip, 0.1f, true, GameSoundManager.SFXPriority.Kickable, GameSoundManager.SFXSourceType.Basic);
            CitrusEventManager.instance.Raise(new UpdateStarInfoEvent(3, false));
        }
    }
}
