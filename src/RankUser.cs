/// <summary>
/// One row of the sunflower event's friends ranking as the game server sends it.
/// </summary>
public class RankUser
{
    public string facebookId;
    public string facebookName;
    public string facebookIcon;
    public int sunflowerScore;
}
