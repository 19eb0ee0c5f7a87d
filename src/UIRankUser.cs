using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the friends' score list at the end of a level: rank, name, score; the last row has
/// no separator.
/// </summary>
public class UIRankUser : MonoBehaviour
{
    public Text rankText;
    public Text nameText;
    public Text scoreText;
    public GameObject separator;

    public void UpdateInformation(FriendScore score, int rank, bool bLast)
    {
        rankText.text = rank.ToString();
        nameText.text = score.Name;
        scoreText.text = score.Score;
        separator.SetActive(!bLast);
    }
}
