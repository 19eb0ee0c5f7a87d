using System.Collections;
using CitrusFramework;
using UnityEngine;

/// <summary>
/// The level's opening banner that shows the targets (their icons sit under Grid) for ShowTime
/// seconds, then hands over to the caller.
/// </summary>
public class UIGameTargeting : MonoBehaviour
{
    public Transform Grid;
    [SerializeField]
    private float ShowTime = 1.5f;

    public void Play(Callback cb)
    {
        StartCoroutine(crPlay(cb));
    }

    IEnumerator crPlay(Callback cb)
    {
        yield return new WaitForSeconds(ShowTime);
        cb();
    }
}
