using UnityEngine;
using CitrusFramework;

/// <summary>
/// A character beside the board whose skill charges from popped pieces.
/// </summary>
public class PuzzleMonster
{
    // Energy a full skill charge needs.
    public const int MaxMP = 20;

    protected int mMP;

    public bool CanCastSkill()
    {
        return mMP >= MaxMP;
    }

    public float GetSkillChargeRate()
    {
        return Mathf.Min(1.0f, (float)mMP / MaxMP);
    }

    public int GetSkillChargeLeft()
    {
        return Mathf.Max(0, MaxMP - mMP);
    }
}

/// <summary>
/// The player's ally: it gains one energy for each popped piece of a colour in its EnergyFrom bit
/// mask (bit n = colour n).
/// </summary>
public class PuzzleMonsterAlly : PuzzleMonster
{
    /// <summary>
    /// Raised when a popped piece sends energy to the ally's gauge.
    /// </summary>
    public class GainEnergyEvent : CitrusGameEvent
    {
        public Vector3 StartWorldPoisition;
        public Callback AnimDoneCb;
    }

    public int Id;
    private int mEnergyFrom;

    public PuzzleMonsterAlly(int id)
    {
        Id = id;
        mEnergyFrom = GameSkillManager.Instance.LoadAlly(id).EnergyFrom;
    }

    public void ForceMaxMP()
    {
        mMP = MaxMP;
    }

    /// <summary>
    /// Charges from a popped piece whose colour the ally takes energy from.
    /// </summary>
    public void OnNodePopped(PuzzleNodeInstance node, Vector3 worldPosition)
    {
        if (node.Value == PuzzleNodeInstance.NodeValue.None || (mEnergyFrom & (1 << (int)node.Value)) == 0 || CanCastSkill())
        {
            return;
        }
        mMP++;
        GainEnergyEvent e = new GainEnergyEvent();
        e.StartWorldPoisition = worldPosition;
        CitrusEventManager.instance.Raise(e);
    }
}
