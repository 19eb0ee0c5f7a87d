using CitrusFramework;

/// <summary>
/// Fetches the rewards the game server holds for this player (gift links, compensations) and keeps
/// them in the player's reward list, which the start screen hands out. The server is not
/// reachable, so the request fails and nothing is added.
/// </summary>
public class RewardUtility : Singleton<RewardUtility>
{
    public void GetReward()
    {
        BonusUtility.GetBonus(this, list =>
        {
            UserStatusManager.Instance.AddRewardList(list);
        }, () =>
        {
            GameDebug.Log("No server rewards");
        });
    }
}
