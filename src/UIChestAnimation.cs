/*
 * Plays a chest sound each time the object is enabled. OpenPackage plays the open sound and fires
 * the animator's Open trigger. PlayFinished deactivates the object, so the next enable plays the
 * come-out sound again.
 */
using CitrusFramework;
using UnityEngine;

public class UIChestAnimation : MonoBehaviour
{
    public AudioClip comeOutSound;
    public AudioClip openSound;
    void Start()
    {

    }

    void Update()
    {

    }

    void OnEnable()
    {
        Singleton<GameSoundManager>.Instance.Play(comeOutSound);
    }

    public void PlayFinished()
    {
        gameObject.SetActive(false);
    }

    public void OpenPackage()
    {
        Singleton<GameSoundManager>.Instance.Play(openSound);
        GetComponent<Animator>().SetTrigger("Open");
    }
}
