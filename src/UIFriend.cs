/*
 * Fills one friend ranking row with a score, a rank shown as an image or text, a name and an icon.
 */
using UnityEngine;
using UnityEngine.UI;
using UIExtension;
using CitrusFramework;

/// <summary>
/// Class UIFriend.
/// </summary>
public class UIFriend : MonoBehaviourEx
{
    public Image img;
    public Text nameText;
    public Text gameScore;
    public Transform aRank;
    public Transform bRank;
    public System.Collections.Generic.List<Sprite> rankPics;

    /// <summary>
    /// Starts this instance.
    /// </summary>
    void Start()
    {
    }

    /// <summary>
    /// A null friend leaves the previous icon and name in the row.
    /// </summary>
    private void SetFriendInfo(FriendInfo friend)
    {
        if (friend != null)
        {
            img.sprite = UIUtilityManager.GetUserSprite(friend.Icon);
            nameText.text = friend.Name;
        }
    }

    public void SetFriend(string id, FriendInfo friend, string scoreNum, int rank)
    {

        gameScore.text = scoreNum;
        // With 3 rank images, rank 2 shows rankPics[1], rank 10 shows "10" and rank 30 or above
        // shows "UnRanked".
        bool aRankActive = (rank <= rankPics.Count);
        aRank.gameObject.SetActive(aRankActive);
        bRank.gameObject.SetActive(!aRankActive);
        if (aRankActive)
            UIUtility.SetImage(aRank, rankPics[rank - 1]);
        else if (rank < 30)
            UIUtility.SetText(bRank, rank.ToString());
        else
            UIUtility.SetText(bRank, "UnRanked");
        SetFriendInfo(friend);
    }
}
