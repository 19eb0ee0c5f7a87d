using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The board's rules on the shipped levels: a loss, and one test per family of special pieces.
// Pieces placed by a level are found by their board cell (row 0 at the top).
public class PuzzleModelTests
{
    static GameMain Play(int level)
    {
        GameFixture.Start();
        GameFixture.LoadGameData();
        UserStatusManager.Instance.SetLastVisitedLevel(level);
        EngineLoop.LoadScene("GameMain");
        Settle();
        Assert.Equal(level, GameMain.Instance.Level.Id);
        return GameMain.Instance;
    }

    static PuzzleNodeInstance NodeAt(int x, int y)
    {
        return GameMain.Instance.GetScene().GetBlock(x, y).StayingNode;
    }

    static void Tap(int x, int y)
    {
        EngineLoop.Click(NodeAt(x, y).SceneNode.gameObject);
    }

    // Runs the loop until the board takes a tap again and no piece is still flying to its
    // counter (at most 15 game seconds).
    static void Settle()
    {
        for (int i = 0; i < 30 && (!GameMain.Instance.CanPlayerClick() || GameMain.Instance.HasFlyingNode()); i++)
        {
            EngineLoop.Run(0.5f);
        }
        EngineLoop.Run(0.5f);
    }

    static void TapAndSettle(int x, int y)
    {
        Assert.True(GameMain.Instance.CanPlayerClick());
        Tap(x, y);
        Settle();
    }

    static bool OnBoard(PuzzleNodeInstance node)
    {
        foreach (PuzzleBlock block in GameMain.Instance.GetScene().PuzzleBlocks)
        {
            if (block.StayingNode == node)
            {
                return true;
            }
        }
        return false;
    }

    static int Count(PuzzleNodeInstance.NodeType type)
    {
        int count = 0;
        foreach (PuzzleBlock block in GameMain.Instance.GetScene().PuzzleBlocks)
        {
            if (block.StayingNode != null && block.StayingNode.Type == type && block.StayingNode.StayingBlock == block)
            {
                count++;
            }
        }
        return count;
    }

    // The normal group a tap would pop that scores best by the given rule, or null.
    static PuzzleNodeInstance BestGroup(Func<List<PuzzleNodeInstance>, int> score)
    {
        PuzzleNodeInstance best = null;
        int bestScore = int.MinValue;
        foreach (PuzzleBlock block in GameMain.Instance.GetScene().PuzzleBlocks)
        {
            PuzzleNodeInstance node = block.StayingNode;
            if (node == null || !node.IsNormalNode() || node.StayingBlock != block)
            {
                continue;
            }
            PuzzlePopGroupClick group = new PuzzlePopGroupClick(node, 1);
            if (group.CanPop() && score(group.PopList) > bestScore)
            {
                best = node;
                bestScore = score(group.PopList);
            }
        }
        return best;
    }

    static int CountOf(List<PuzzleNodeInstance> nodes, params PuzzleNodeInstance.NodeValue[] values)
    {
        int count = 0;
        foreach (PuzzleNodeInstance node in nodes)
        {
            if (Array.IndexOf(values, node.Value) >= 0)
            {
                count++;
            }
        }
        return count;
    }

    // Level 3: 20 greens and 20 yellows in 25 moves. Popping only other colours spends every move;
    // the +5 offer opens, and refusing it shows the fail view.
    [Fact]
    public void SpendingEveryMoveOffersFiveMoreAndRefusingLoses()
    {
        GameMain main = Play(3);
        while (main.CanPlayerClick())
        {
            PuzzleNodeInstance node = BestGroup(list => -100 * CountOf(list, PuzzleNodeInstance.NodeValue.Green, PuzzleNodeInstance.NodeValue.Yellow) - list.Count);
            EngineLoop.Click(node.SceneNode.gameObject);
            Settle();
        }
        EngineLoop.Run(2f);

        Assert.Equal(0, main.Level.GetLimitCounter(GameMain.LimitType.Move));
        Assert.False(main.Level.TrueForWin);
        GameObject plus = EngineLoop.Find("PlusStepView");
        Assert.True(plus.activeSelf);

        foreach (UnityEngine.UI.Button button in plus.GetComponentsInChildren<UnityEngine.UI.Button>())
        {
            if (button.name == "Close")
            {
                EngineLoop.Click(button.gameObject);
            }
        }
        EngineLoop.Run(3f);
        Assert.False(plus.activeSelf);
        Assert.NotNull(EngineLoop.Find("PuzzleGameFail"));
        Assert.False(main.Level.TrueForWin);
    }

    // Level 4 (rows PPPPPGB / GBYGBYG / B.RY.RB / YGB.GBY / GRYGRYG / BYG.BGR / .YYBGP.): five
    // purples leave a line item where the tap was; the H1 at (1,2) clears row 2 and sets off the
    // V1 at (5,2), which clears column 5; the wildcard at (0,6) pops with the yellows beside it
    // and leaves the blue above it.
    [Fact]
    public void LargeGroupsLeaveItemsAndItemsBlastTheirPatternInAChain()
    {
        GameMain main = Play(4);

        TapAndSettle(2, 0);
        PuzzleNodeInstance made = NodeAt(2, 0);
        Assert.True(made.IsItemNode());
        Assert.True(made.Item == PuzzleNodeInstance.ItemType.H1 || made.Item == PuzzleNodeInstance.ItemType.V1);

        List<PuzzleNodeInstance> blasted = new List<PuzzleNodeInstance>();
        for (int i = 0; i < 7; i++)
        {
            blasted.Add(NodeAt(i, 2));
            blasted.Add(NodeAt(5, i));
        }
        PuzzleNodeInstance area = NodeAt(3, 3);
        TapAndSettle(1, 2);
        foreach (PuzzleNodeInstance node in blasted)
        {
            Assert.False(OnBoard(node));
        }
        Assert.True(OnBoard(area));
        Assert.Equal(18, main.Level.GetLimitCounter(GameMain.LimitType.Move));

        PuzzleNodeInstance wild = NodeAt(0, 6);
        PuzzleNodeInstance blue = NodeAt(0, 5);
        Assert.Equal(PuzzleNodeInstance.NodeType.Universal, wild.Type);
        TapAndSettle(1, 6);
        Assert.False(OnBoard(wild));
        Assert.Same(blue, NodeAt(0, 6));
    }

    // Level 6: eggs on row 6, a red balloon at (0,4). The greens at (1,4)-(1,5) pop the egg below
    // them but not the red balloon beside them; the reds at (0,2)-(0,3) then pop the balloon.
    [Fact]
    public void NeighbourPiecesPopFromTheGroupsBesideThemOfTheirColour()
    {
        GameMain main = Play(6);
        PuzzleNodeInstance egg = NodeAt(1, 6);
        PuzzleNodeInstance balloon = NodeAt(0, 4);

        TapAndSettle(1, 4);
        Assert.False(OnBoard(egg));
        Assert.Equal(2, main.Level.GetTargetCounter(GameMain.TargetType.Egg));
        Assert.Same(balloon, NodeAt(0, 4));
        Assert.Equal(2, main.Level.GetTargetCounter(GameMain.TargetType.ColorBalloon));

        TapAndSettle(0, 3);
        Assert.False(OnBoard(balloon));
        Assert.Equal(1, main.Level.GetTargetCounter(GameMain.TargetType.ColorBalloon));
    }

    // Level 6: the blues at (1,1)-(2,2) touch a pig and a locked pig, which stay; the area item at
    // (3,3) then takes both pigs, the locked pig and the prop blocker.
    [Fact]
    public void PigsPopOnlyFromItems()
    {
        GameMain main = Play(6);
        PuzzleNodeInstance pig = NodeAt(2, 3);
        PuzzleNodeInstance pig2 = NodeAt(4, 3);
        PuzzleNodeInstance locked = NodeAt(3, 2);
        PuzzleNodeInstance blocker = NodeAt(3, 4);

        TapAndSettle(2, 2);
        Assert.Same(pig, NodeAt(2, 3));
        Assert.Same(locked, NodeAt(3, 2));
        Assert.Equal(2, main.Level.GetTargetCounter(GameMain.TargetType.Pig));

        TapAndSettle(3, 3);
        Assert.False(OnBoard(pig));
        Assert.False(OnBoard(pig2));
        Assert.False(OnBoard(locked));
        Assert.False(OnBoard(blocker));
        Assert.True(main.Level.GetTargetCounter(GameMain.TargetType.Pig) <= 0);
    }

    // Level 5: chocolate at (2,6) and (4,6). A turn that hits none grows one more onto a normal
    // cell beside them; a turn that pops one grows none.
    [Fact]
    public void ChocolateSpreadsOnlyInATurnWithoutAHit()
    {
        GameMain main = Play(5);
        Assert.Equal(2, Count(PuzzleNodeInstance.NodeType.LockedExpanding));

        TapAndSettle(0, 0);
        Assert.Equal(3, Count(PuzzleNodeInstance.NodeType.LockedExpanding));

        // A red or yellow pair with an ice piece beside a chocolate: (1,6)-(1,5) or (5,6)-(5,5).
        int x = NodeAt(1, 6).Type == PuzzleNodeInstance.NodeType.Normal && NodeAt(1, 5).Type == PuzzleNodeInstance.NodeType.LockedNormal ? 1 : 5;
        TapAndSettle(x, 6);
        Assert.Equal(2, Count(PuzzleNodeInstance.NodeType.LockedExpanding));
    }

    // Level 5: ice at (1,5), (2,5), (4,5) and (5,5) beside the chocolates, whose only normal
    // neighbours are (1,6) and (5,6). Three turns that hit nothing low on the board spread the
    // chocolate onto those two cells and then nowhere: all four ice pieces stay.
    [Fact]
    public void ChocolateNeverSpreadsOntoIce()
    {
        Play(5);
        for (int turn = 0; turn < 3; turn++)
        {
            PuzzleNodeInstance high = BestGroup(g => g.TrueForAll(n => n.StayingBlock.Coord.y < 4) ? -g.Count : int.MinValue + 1);
            TapAndSettle(high.StayingBlock.Coord.x, high.StayingBlock.Coord.y);
        }
        Assert.Equal(4, Count(PuzzleNodeInstance.NodeType.LockedExpanding));
        Assert.Equal(4, Count(PuzzleNodeInstance.NodeType.LockedNormal));
    }

    // Level 5: the red cake at (3,6) has two hit points and (3,5) is its only normal neighbour. A
    // red pair put at (3,4)-(3,5), as a refill could bring it, costs it one; a second pair the last.
    [Fact]
    public void ColouredCakesLoseAHitPointPerPopOfTheirColourBesideThem()
    {
        Play(5);
        PuzzleNodeInstance cake = NodeAt(3, 6);
        for (int left = 1; left >= 0; left--)
        {
            foreach (int y in new[] { 4, 5 })
            {
                PuzzleNodeInstance.NodeKey red = new PuzzleNodeInstance.NodeKey();
                red.Prop.Value = PuzzleNodeInstance.NodeValue.Red;
                red.Force = true;
                ((PuzzleBlockInstance)GameMain.Instance.GetScene().GetBlock(3, y)).ExecuteKey(red);
            }
            TapAndSettle(3, 5);
            Assert.Equal(left, cake.HitPoint);
            Assert.Equal(left > 0, OnBoard(cake));
        }
    }

    // Level 7: a spice at (1,0) over two greens and four yellows. Popping the yellows and then the
    // greens lets it fall to the bottom row, where it leaves the board and counts.
    [Fact]
    public void CollectiblesLeaveAtTheBottomAndCount()
    {
        GameMain main = Play(7);
        PuzzleNodeInstance spice = NodeAt(1, 0);
        Assert.Equal(PuzzleNodeInstance.NodeType.DropCollect, spice.Type);

        TapAndSettle(1, 6);
        Assert.Same(spice, NodeAt(1, 4));
        Assert.Equal(3, main.Level.GetTargetCounter(GameMain.TargetType.Spice));

        TapAndSettle(1, 6);
        Assert.False(OnBoard(spice));
        Assert.Equal(2, main.Level.GetTargetCounter(GameMain.TargetType.Spice));
    }

    // Level 8: the H1 at (7,5) blasts row 5, which crosses two cells each of the balloon at (0,5)
    // and the snowman at (3,5); each multi-cell piece takes one hit: the balloon loses one of its
    // three, the snowman one of its four, and both stay until their hit points are gone.
    [Fact]
    public void MultiCellPiecesTakeOneHitPerBlast()
    {
        Play(8);
        PuzzleNodeInstance balloon = NodeAt(0, 5);
        PuzzleNodeInstance snowman = NodeAt(3, 5);
        Assert.Same(balloon, NodeAt(1, 6).GetTouchPuzzleNode(1, 6));

        TapAndSettle(7, 5);
        Assert.Same(balloon, NodeAt(0, 5));
        Assert.Equal(2, balloon.HitPoint);
        Assert.Same(snowman, NodeAt(3, 5));
        Assert.Equal(3, snowman.HitPoint);
    }

    // Level 10: the reds at (5,4)-(6,4) pop. The piece on the teleport entrance (6,1) comes out
    // at (6,4); at the end of the turn the belts move their pieces one cell along, and the laser
    // at (0,7) fires right and turns the normal piece beside it into a combo.
    [Fact]
    public void TeleportsBeltsAndLasersActEachTurn()
    {
        GameMain main = Play(10);
        PuzzleNodeInstance entering = NodeAt(6, 1);
        PuzzleNodeInstance onBelt = NodeAt(0, 3);
        PuzzleNodeInstance belted = NodeAt(0, 4);

        TapAndSettle(6, 4);
        Assert.Same(entering, NodeAt(6, 4));
        Assert.Same(onBelt, NodeAt(1, 3));
        Assert.Same(belted, NodeAt(0, 3));
        Assert.True(NodeAt(1, 7).IsComboNode());
    }

    // Level 9: a generator at (3,4) over the reds at (2,5)-(3,5). Popping them leaves the
    // generator in place (it neither falls nor is hit by the group beside it), and it puts a new
    // piece into the cell below it.
    [Fact]
    public void GeneratorsStayAndFillTheCellBelowThem()
    {
        Play(9);
        PuzzleNodeInstance generator = NodeAt(3, 4);
        Assert.Equal(PuzzleNodeInstance.NodeType.NodeGenerator, generator.Type);
        PuzzleNodeInstance below = NodeAt(3, 5);

        TapAndSettle(2, 5);
        Assert.False(OnBoard(below));
        Assert.Same(generator, NodeAt(3, 4));
        Assert.Equal(3, generator.HitPoint);
        Assert.NotNull(NodeAt(3, 5));
        Assert.Same(NodeAt(3, 5), ((PuzzleNodeGenerator)generator).LastGenerated);
    }

    // Level 7: the yellows at (1,3)-(1,6) hit the drop cake at (0,6), which loses one of its two
    // hit points and stays.
    [Fact]
    public void DropCakesTakeNeighbourHitsUntilTheirHitPointsAreGone()
    {
        GameMain main = Play(7);
        PuzzleNodeInstance cake = NodeAt(0, 6);
        Assert.Equal(2, cake.HitPoint);
        Assert.False(cake.CanBePopped());

        TapAndSettle(1, 6);
        Assert.Same(cake, NodeAt(0, 6));
        Assert.Equal(1, cake.HitPoint);
        Assert.True(cake.CanBePopped());
        Assert.Equal(2, main.Level.GetTargetCounter(GameMain.TargetType.DropCake));
    }

    // Level 7: the yellows at (1,3)-(1,6) pop the gift beside them, whatever its colour.
    [Fact]
    public void GiftsPopFromAnyGroupBesideThem()
    {
        Play(7);
        PuzzleNodeInstance gift = NodeAt(2, 6);
        Assert.Equal(PuzzleNodeInstance.NodeType.Gift, gift.Type);

        TapAndSettle(1, 6);
        Assert.False(OnBoard(gift));
    }

    // Level 7: the green amber at (3,6) does not join the greens at (3,5)-(4,5) and is not hit by
    // them; a tap on it pops nothing and costs no move.
    [Fact]
    public void AmberNeverJoinsOrIsHitByItsColour()
    {
        GameMain main = Play(7);
        PuzzleNodeInstance amber = NodeAt(3, 6);
        Assert.Equal(PuzzleNodeInstance.NodeValue.Green, amber.Value);

        TapAndSettle(3, 5);
        Assert.Same(amber, NodeAt(3, 6));
        Tap(3, 6);
        Settle();
        Assert.Same(amber, NodeAt(3, 6));
        Assert.Equal(24, main.Level.GetLimitCounter(GameMain.LimitType.Move));
    }

    // Level 7: gum at (4,6) is hit by a group of any colour beside it: the blues at (5,5)-(5,6)
    // leave it stuck with one hit point, the greens at (3,5)-(4,5) clear it.
    [Fact]
    public void GumTakesTwoHitsFromAnyGroupBesideIt()
    {
        Play(7);
        PuzzleNodeInstance gum = NodeAt(4, 6);
        Assert.Equal(PuzzleNodeInstance.NodeType.Gum, gum.Type);

        TapAndSettle(5, 6);
        Assert.Same(gum, NodeAt(4, 6));
        Assert.Equal(1, gum.HitPoint);

        TapAndSettle(4, 5);
        Assert.False(OnBoard(gum));
    }

    // Level 9 (rows 5-6: GGRRB.. / ..B.BG., with the bucket at (1,6), the blue calabash at (3,6)
    // and the green magic ball at (5,6)): the greens at (0,5)-(1,5) cost the bucket one of its
    // three hit points whatever their colour; the blues at (4,5)-(4,6) cost the calabash one and
    // leave the green magic ball whole; each stays in its cell.
    [Fact]
    public void BucketsTakeAnyHitAndColouredDropsOnlyTheirColour()
    {
        Play(9);
        PuzzleNodeInstance bucket = NodeAt(1, 6);
        PuzzleNodeInstance calabash = NodeAt(3, 6);
        PuzzleNodeInstance ball = NodeAt(5, 6);

        TapAndSettle(0, 5);
        Assert.Same(bucket, NodeAt(1, 6));
        Assert.Equal(2, bucket.HitPoint);

        TapAndSettle(4, 6);
        Assert.Same(calabash, NodeAt(3, 6));
        Assert.Equal(2, calabash.HitPoint);
        Assert.Same(ball, NodeAt(5, 6));
        Assert.Equal(3, ball.HitPoint);
    }

    // Level 10: the greens at (5,6)-(6,6) wake the owl at (6,7) (two hit points to one); a turn
    // that does not hit it again puts it back to sleep with both.
    [Fact]
    public void OwlsRecoverWhenATurnPassesWithoutAHit()
    {
        Play(10);
        PuzzleNodeInstance owl = NodeAt(6, 7);

        TapAndSettle(6, 6);
        Assert.Same(owl, NodeAt(6, 7));
        Assert.Equal(1, owl.HitPoint);

        TapAndSettle(2, 7);
        Assert.Same(owl, NodeAt(6, 7));
        Assert.Equal(2, owl.HitPoint);
    }

    // Level 10: the greens at (1,6)-(2,7) hit the mole in its hole at (3,7), which loses one of
    // its two hit points and stays.
    [Fact]
    public void MolesStayInTheirHoleAndTakeNeighbourHits()
    {
        GameMain main = Play(10);
        PuzzleNodeInstance mole = NodeAt(3, 7);
        Assert.Equal(2, mole.HitPoint);

        TapAndSettle(2, 7);
        Assert.Same(mole, NodeAt(3, 7));
        Assert.Equal(1, mole.HitPoint);
        Assert.Equal(1, main.Level.GetTargetCounter(GameMain.TargetType.Mole));
    }

    // Level 10: dirt lies under (1,6), (3,6) and (5,6); popping the greens on (5,6) cleans one,
    // popping the greens on (1,6) another.
    [Fact]
    public void DirtIsCleanedByPoppingThePieceOnIt()
    {
        GameMain main = Play(10);
        Assert.Equal(3, main.Level.GetTargetCounter(GameMain.TargetType.Dirty));

        TapAndSettle(6, 6);
        Assert.Equal(2, main.Level.GetTargetCounter(GameMain.TargetType.Dirty));

        TapAndSettle(2, 7);
        Assert.Equal(1, main.Level.GetTargetCounter(GameMain.TargetType.Dirty));
    }

    // Level 8: the reds at (4,7)-(5,7) and (5,6) touch the plant's front cell (3,7); the plant
    // loses one of its four cells and stays.
    [Fact]
    public void PlantsLoseOneCellPerHit()
    {
        Play(8);
        PuzzleNodeInstance plant = NodeAt(0, 7);
        Assert.Equal(4, plant.HitPoint);

        TapAndSettle(5, 7);
        Assert.Same(plant, NodeAt(0, 7));
        Assert.Equal(3, plant.HitPoint);
    }

    // Level 8: the rocket at (6,6) lists green, blue and purple; the reds at (4,7)-(5,7) and (5,6)
    // beside two of its cells do not hit it. The line item at (7,5) then clears row 5, which drops
    // a blue onto (5,5) above the blue at (5,6); that blue pair beside the rocket crosses blue off
    // its list and the rocket stays on the board for its other two colours.
    [Fact]
    public void RocketsAreHitOnlyByTheirListedColours()
    {
        Play(8);
        PuzzleNodeRocket rocket = (PuzzleNodeRocket)NodeAt(6, 6);
        PuzzleNodeInstance.NodeValue[] listed = { PuzzleNodeInstance.NodeValue.Green, PuzzleNodeInstance.NodeValue.Blue, PuzzleNodeInstance.NodeValue.Purple };
        Assert.Equal(listed, rocket.ValidValues);
        PuzzleNodeInstance red = NodeAt(5, 6);

        TapAndSettle(5, 7);
        Assert.False(OnBoard(red));
        Assert.Same(rocket, NodeAt(6, 6));
        Assert.Equal(3, rocket.HitPoint);
        Assert.Equal(listed, rocket.ValidValues);

        TapAndSettle(7, 5);
        Assert.Equal(PuzzleNodeInstance.NodeValue.Blue, NodeAt(5, 5).Value);
        Assert.Equal(PuzzleNodeInstance.NodeValue.Blue, NodeAt(5, 6).Value);
        Assert.Same(rocket, NodeAt(6, 6));
        Assert.Equal(3, rocket.HitPoint);

        TapAndSettle(5, 6);
        Assert.Same(rocket, NodeAt(6, 6));
        Assert.Equal(2, rocket.HitPoint);
        Assert.Equal(new[] { PuzzleNodeInstance.NodeValue.Green, PuzzleNodeInstance.NodeValue.Purple }, rocket.ValidValues);
    }
}
