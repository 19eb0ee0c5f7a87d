/*
 * Holds rewards as a type and an amount. A RewardList can be built empty or from an array of
 * counts indexed by GiftType value.
 */
using System.Collections.Generic;

public class MyReward
{
    public GiftType type;
    public int value;

    public bool Valid
    {
        // BonusUtility keeps only the entries that pass this check.
        get { return type != GiftType.error && value > 0; }
    }
}

public class RewardList
{
    public List<MyReward> list = new List<MyReward>();

    public RewardList()
    {
    }

    /// <summary>
    /// The array index becomes the GiftType value, and zero counts are skipped: {0, 5, 0, 2} yields
    /// types 1 and 3 with 5 and 2. Negative counts are kept.
    /// </summary>
    public RewardList(int[] counts)
    {
        list.Clear();
        for (int i = 0; i < counts.Length; i++)
        {
            if (counts[i] == 0)
            {
                continue;
            }

            MyReward reward = new MyReward();
            reward.type = (GiftType) i;
            reward.value = counts[i];
            list.Add(reward);
        }
    }
}
