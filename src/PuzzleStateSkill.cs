namespace BattleCombat
{
    /// <summary>
    /// A state put on a node by a skill; it lasts Life turns.
    /// </summary>
    public class PuzzleStateSkill : PuzzleState
    {
        public PuzzleStateSkill(PuzzleNodeInstance.NodeState state, int turns)
            : base(state, turns)
        {
        }

        /// <summary>
        /// Turns left.
        /// </summary>
        public int Remaining()
        {
            return Life - Counter;
        }

        public override bool IsDead()
        {
            return Remaining() <= 0;
        }

        /// <summary>
        /// Hits go to the node, not to the skill.
        /// </summary>
        public override void Pop(PuzzlePoppingMethod method)
        {
        }
    }

    /// <summary>
    /// A helmet: takes the node's hits until its Hp is spent, or its turns run out.
    /// </summary>
    public class PuzzleStateHelmet : PuzzleStateSkill
    {
        public int Hp;

        public PuzzleStateHelmet(int turns, int hp)
            : base(PuzzleNodeInstance.NodeState.Helmet, turns)
        {
            Hp = hp;
        }

        public override bool IsDead()
        {
            return Hp <= 0 || base.IsDead();
        }

        public override bool CanPopNode()
        {
            return IsDead();
        }

        public override void Pop(PuzzlePoppingMethod method)
        {
            Hp -= method != null ? method.Damage : 1;
        }
    }
}
