using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The end screen's score: counts up from 0 to the level score over PopTime seconds.
/// </summary>
public class PoppingScore : MonoBehaviour
{
    [SerializeField]
    private Text ScoreText;
    [SerializeField]
    private float PopTime = 1.0f;

    public void StartPopping()
    {
        StopAllCoroutines();
        StartCoroutine(crPopping(GameMain.Instance.Level.GameScore));
    }

    IEnumerator crPopping(int score)
    {
        float time = 0.0f;
        while (time < PopTime)
        {
            ScoreText.text = ((int)(score * time / PopTime)).ToString();
            yield return null;
            time += Time.deltaTime;
        }
        ScoreText.text = score.ToString();
    }
}
