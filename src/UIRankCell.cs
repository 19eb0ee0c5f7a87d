using UnityEngine;
using UnityEngine.UI;
using CitrusFramework;

/// <summary>
/// One row of the sunflower event ranking: a friend (rank, name, flowers), the player's own row,
/// or the row asking to connect Facebook.
/// </summary>
public class UIRankCell : MonoBehaviour
{
    public GameObject rankGroup;
    public GameObject connectGroup;
    public GameObject selfMark;
    public Text rankText;
    public Text nameText;
    public Text scoreText;

    public void UpdateCell(int rank, string facebookName, int sunflowerScore, string facebookIcon)
    {
        ShowRank(rank, facebookName, sunflowerScore);
        selfMark.SetActive(false);
    }

    /// <summary>
    /// A rank below 1 shows as "-" (not ranked).
    /// </summary>
    public void UpdateSelfCell(int myRank)
    {
        ShowRank(myRank, "You", UserStatusManager.Instance.GetTotalSunflower());
        selfMark.SetActive(true);
    }

    public void UpdateConnectCell()
    {
        gameObject.SetActive(true);
        rankGroup.SetActive(false);
        connectGroup.SetActive(true);
    }

    public void Connect()
    {
        Singleton<NetworkHost>.Instance.LoginWithFB(FacebookLogInPlace.None);
    }

    void ShowRank(int rank, string name, int score)
    {
        gameObject.SetActive(true);
        rankGroup.SetActive(true);
        connectGroup.SetActive(false);
        rankText.text = rank > 0 ? rank.ToString() : "-";
        nameText.text = name;
        scoreText.text = score.ToString();
    }
}
