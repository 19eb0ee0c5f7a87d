using System.Collections;
using System.Collections.Generic;
using CitrusFramework;

/// <summary>
/// Friends' scores per level, from the game server. The server is a plain stand-in that is never
/// reachable: posted scores go nowhere, and every level's friend list is empty.
/// </summary>
public class RankUtility : Singleton<RankUtility>
{
    private Dictionary<int, List<FriendScore>> mFriendScores = new Dictionary<int, List<FriendScore>>();
    private FriendScore mDefeatedFriendScore = null;

    /// <summary>
    /// The level's ranking with the player's new score in it, best first. A friend whose score the
    /// new score passes, and the player's earlier best did not, becomes the defeated friend (the
    /// best such one).
    /// </summary>
    public List<FriendScore> GetCurrentFriendScoreList(int levelId, int score)
    {
        int oldScore = UserDataManager.Instance.LevelDataSave.GetLevelScores(levelId);
        List<FriendScore> list = new List<FriendScore>();
        List<FriendScore> friends;
        if (mFriendScores.TryGetValue(levelId, out friends))
        {
            foreach (FriendScore friend in friends)
            {
                int friendScore = int.Parse(friend.Score);
                if (friendScore < score && friendScore >= oldScore)
                {
                    if (mDefeatedFriendScore == null || friendScore > int.Parse(mDefeatedFriendScore.Score))
                    {
                        mDefeatedFriendScore = friend;
                    }
                }
                list.Add(friend);
            }
        }
        FriendScore self = new FriendScore();
        self.UDID = UserStatusManager.Instance.GetCurrentUserId();
        self.Name = UserStatusManager.Instance.GetName();
        self.Image = UserStatusManager.Instance.GetIconUrl();
        self.Score = System.Math.Max(score, oldScore).ToString();
        list.Add(self);
        list.Sort((a, b) => int.Parse(b.Score).CompareTo(int.Parse(a.Score)));
        return list;
    }

    public FriendScore GetDefeatedFriendScore()
    {
        return mDefeatedFriendScore;
    }

    public void ResetDefeatedFriendScore()
    {
        mDefeatedFriendScore = null;
    }

    /// <summary>
    /// Lets the next posts refetch the friend scores; the stand-in server is never fetched from.
    /// </summary>
    public void ResetFetchCount()
    {
    }

    /// <summary>
    /// Posts the level's score, then refetches the level's friend scores. The server is not
    /// reachable: the post goes nowhere and the fetch returns an empty list.
    /// </summary>
    public IEnumerator crSetScore(int levelId, int score)
    {
        mFriendScores[levelId] = new List<FriendScore>();
        yield break;
    }
}
