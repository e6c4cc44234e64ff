/*
 * Plays levels end to end through scene object paths, simulated drags and waits, and checks the
 * board, the score, the stored results and the HUD. Each test starts a level by pack and level
 * number and then drags between element indices. Colors() gives the board as a list of colours
 * ordered by element index, with -1 for an element that is hidden. Stocked boosters are placed in
 * backpack slots before the level starts, so the HUD buttons find them. The tests also check what
 * the server stores, by reading its get_levels and get_items pages back.
 */
using System.Collections.Generic;
using System.Linq;
using Bridalin.Model.UserData.Items;
using Bridalin.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Stats = Bridalin.Model.UserData.Items.Inventory.Stats;

public class LevelTests : GameTest
{
    /// <summary>
    /// Ordering by Index keeps the list stable however Element.elements was filled. Hidden elements
    /// map to -1 so that a cleared flower still holds its position, for example {0, 0, 1, 2, 1, -1}
    /// after a join on pack 3 level 1.
    /// </summary>
    static List<int> Colors() { return Element.elements.OrderBy(e => e.Index).Select(e => e.gameObject.activeSelf ? e.thisColor : -1).ToList(); }

    /// <summary>
    /// The scene markers under the HUD are checked by their override sprite names: the first marker
    /// must show the completed sprite and the second the current sprite, which means play has moved
    /// from scene 0 to scene 1.
    /// </summary>
    static void AssertSecondSceneIsCurrent()
    {
        Transform markers = Find("GameCanvas/HUD/Scenes").transform;
        Assert.Equal("Images/UI/Scenes/scene_complite", markers.GetChild(0).GetComponent<Image>().overrideSprite.name);
        Assert.Equal("Images/UI/Scenes/scene_current", markers.GetChild(1).GetComponent<Image>().overrideSprite.name);
    }

    /// <summary>
    /// The boost enum value is cast to the item id that the backpack keys its slots by, so each
    /// boost is stored under its own id in the given slot.
    /// </summary>
    static void Stock(Inventory.Boosts boost, int count, int slot) { M.User.Backpack.PlaceItem((int)boost, count, slot); }

    [Fact]
    public void Pack1Level1IsPlayedToItsWin()
    {
        StartLevel(1, 1);
        // Pack 1 has bonuses on levels 3 and 6, and entering a level loads them just as entering
        // the pack does.
        Assert.Equal(new[] { 3, 6 }, M.bonuses.Select(b => b.LevelId));
        // Three moves win pack 1 level 1, and the five-second wait lets the win sequence return to
        // the Levels scene.
        Drag(0, 1);
        Drag(0, 1);
        Drag(1, 2);
        Wait(5);

        Assert.Equal("Levels", Player.ActiveScene);
        Assert.Equal(3, Count(Stats.Crowns));
        Assert.Equal(9, Count(Stats.Points));
        // The stored record for level 1001 (pack 1, level 1) holds 9 points, 3 stars, no bonus and
        // a first try, which matches the 3 crowns and 9 points in the inventory.
        Assert.Contains("{\"level_id\":\"1001\",\"pack_id\":\"1\",\"score\":\"9\",\"stars\":\"3\",\"cur_bonus\":\"0\",\"n_try\":\"1\",",
            Server.Handle("get_levels.php?user_id=" + M.userKey, null));
        Assert.Equal(3, M.User.Packs.GetPack(1).CrownsCount);
    }

    [Fact]
    public void AReplayKeepsTheBestResult()
    {
        StartLevel(1, 1);
        // The first try is won through the controller directly, and the second by the three moves
        // that score 9 points.
        LevelController.Instance.Win();
        Wait(5);
        StartLevel(1, 1);
        Drag(0, 1);
        Drag(0, 1);
        Drag(1, 2);
        Wait(5);
        StartLevel(1, 1);
        LevelController.Instance.Win();
        Wait(5);

        Bridalin.Model.UserData.Levels.Level level = M.User.Packs.GetPack(1).GetLevel(1);
        // After three tries the level still keeps 9 points and 3 crowns, so a later win never
        // lowers the stored best, while N_Try counts every start, giving 3.
        Assert.Equal(new[] { 9, 3, 3 }, new[] { level.Points, level.Crowns, level.N_Try });
        Assert.Contains("\"score\":\"9\",\"stars\":\"3\"", Server.Handle("get_levels.php?user_id=" + M.userKey, null));
    }

    [Fact]
    public void ALevelIsLostWhenTheTurnsRunOutAndReplayed()
    {
        StartLevel(1, 2);
        // Alternating Drag(0, 1) and Drag(1, 0) makes twelve moves that swing a flower back and
        // forth without finishing, which uses up all twelve turns of pack 1 level 2.
        for (int n = 0; n < 12; n++) Drag(n % 2, 1 - n % 2);

        // Losing costs one life, so the starting 5 lives drop to 4, and the exit window opens
        // while the turn counter reads 0.
        Assert.Equal(4, Count(Stats.Lives));
        Assert.NotNull(Find("GameCanvas/ExitWindow"));
        Assert.Equal("0", TextOf("GameCanvas/HUD/Turns"));
        Assert.Null(Host.Game.Drag(0, 1));
        // A further drag after the turns run out leaves the turn count at 12.
        Assert.Equal(12, Element.turns);

        Click("GameCanvas/ExitWindow/ReplayBtn");
        Wait(1);
        Assert.Null(Find("GameCanvas/ExitWindow"));
        // Replay rebuilds the field in its start colours and gives back the full 12 turns, after
        // which two moves win.
        Assert.Equal(new List<int> { 0, 1, 1 }, Colors());
        Assert.Equal(12, LevelController.Instance.turns);
        Drag(0, 1);
        Drag(1, 2);
        Wait(2);
        Assert.Equal("Levels", Player.ActiveScene);
    }

    [Fact]
    public void BoostersTakeStockAndWork()
    {
        Stock(Inventory.Boosts.Shuffle, 1, 0);
        Stock(Inventory.Boosts.Undo, 2, 1);
        Stock(Inventory.Boosts.ClearClouds, 1, 2);
        Stock(Inventory.Boosts.ReverseSnake, 1, 3);
        Stock(Inventory.Boosts.ChangeElements, 1, 4);
        StartLevel(3, 1);
        List<int> start = Colors();

        // Shuffle only moves colours around, so the sorted colour lists before and after must
        // match, while their order may differ.
        Click("GameCanvas/HUD/ShuffleBtn");
        Assert.Equal(start.OrderBy(c => c), Colors().OrderBy(c => c));
        Click("GameCanvas/HUD/UndoBtn");
        // Undo restores the field as it was before the shuffle and uses one of the two stocked
        // undos, and the single shuffle is gone.
        Assert.Equal(start, Colors());
        Assert.Equal(1, M.User.Backpack.GetItemCount((int)PowerType.undo));
        Assert.Equal(0, M.User.Backpack.GetItemCount((int)PowerType.shuffle));
        Assert.Equal(2, LevelController.Instance.pointsController.Points);

        Click("GameCanvas/HUD/ClearCloudsBtn");
        // The short wait lets the cloud clearing take effect before the clouds list and background
        // layer 4 are checked.
        Wait(0.1f);
        Assert.Empty(Element.clouds);
        Assert.Equal(1, Background.backgrounds[4].transform.childCount);

        Drag(0, 1);
        Assert.Equal(2, Element.snakeList.Count);
        Element tail = Element.snakeList[1];
        Click("GameCanvas/HUD/ReverseBtn");
        // Reversing swaps the ends of the two-flower snake, so the former tail becomes the head at
        // index 0.
        Assert.Same(tail, Element.head);
        Assert.Equal(0, Element.head.Index);

        Click("GameCanvas/HUD/ChangeBtn");
        Assert.True(Element.isChanging);
        // The change booster puts the game into swap mode and disables every flower of the snake,
        // so only free flowers can be swapped.
        Assert.True(Element.snakeList.All(e => e.isDisabled));
        Drag(3, 4);
        Assert.False(Element.isChanging);
        // Dragging flower 3 onto flower 4 swaps their colours and ends swap mode, giving {0, 0, 1,
        // 1, 2, -1}.
        Assert.Equal(new List<int> { 0, 0, 1, 1, 2, -1 }, Colors());

        // back to the field saved when the snake was reversed, after its one move
        Click("GameCanvas/HUD/UndoBtn");
        Assert.Equal(start, Colors());
        Assert.Equal(1, Element.turns);
        Assert.Equal(0, M.User.Backpack.GetItemCount((int)PowerType.undo));
    }

    [Fact]
    public void ASwapDragOverAWallAndPastAFlowerSwapsNothing()
    {
        Stock(Inventory.Boosts.ChangeElements, 1, 0);
        StartLevel(2, 1);
        Click("GameCanvas/HUD/ChangeBtn");

        Element el = Element.elements[3];
        Collider2D wall = LevelController.Instance.currentField.walls[0].GetComponent<Collider2D>();
        Collider2D other = Element.elements[1].GetComponent<Collider2D>();
        // The drag is played as raw messages: the flower touches the wall and then flower 1,
        // leaves both, and is released.
        el.SendMessage("OnMouseDown");
        el.SendMessage("OnMouseDrag");
        el.SendMessage("OnTriggerStay2D", wall);
        el.SendMessage("OnTriggerStay2D", other);
        el.SendMessage("OnTriggerExit2D", other);
        el.SendMessage("OnTriggerExit2D", wall);
        el.SendMessage("OnMouseUp");
        Wait(1);

        // The colours stay {1, 0, 2, 3} and swap mode is still on, so a swap drag that crossed a
        // wall does nothing and does not use up the booster.
        Assert.Equal(new List<int> { 1, 0, 2, 3 }, Colors());
        Assert.True(Element.isChanging);
    }

    [Fact]
    public void ABoosterWithoutStockOpensTheShop()
    {
        StartLevel(3, 1);
        // With no clear-clouds stock, the button opens the shop instead of acting, so the one
        // cloud stays and a single ShopOpen event is sent.
        Click("GameCanvas/HUD/ClearCloudsBtn");
        Wait(1);
        Assert.NotNull(Find("GameCanvas/ShopArea/Shop"));
        Assert.Single(Element.clouds);
        Assert.Single(Sent(DZEventType.ShopOpen));
    }

    [Fact]
    public void TheTutorialLeadsTheFirstMove()
    {
        StartLevel(1, 1);
        // The tutor opens after a three-second wait with the first message and the pointing hand.
        Wait(3);
        Tutor tutor = Main.Instance.tutor;
        Assert.True(tutor.isActiveAndEnabled);
        Assert.Equal(Translations.Translate("tutor_1"), tutor.messageText.text);
        Assert.True(tutor.hand.gameObject.activeSelf);

        // Taking a flower without moving it hides the hand, sends one TutorGetChip event and
        // leaves the speech bubble in place.
        Host.Game.Drag(0, 0);
        Assert.False(tutor.hand.gameObject.activeSelf);
        Assert.Single(Sent(DZEventType.TutorGetChip));
        Assert.True(Find("Main/Canvas/Tutor/Bubble") != null);

        // Each finished move sequence advances the tutor text: one move gives tutor_2, and the
        // winning moves give tutor_3.
        Drag(0, 1);
        Wait(3);
        Assert.Equal(Translations.Translate("tutor_2"), tutor.messageText.text);
        Drag(0, 1);
        Drag(1, 2);
        Wait(3);
        Assert.Equal(Translations.Translate("tutor_3"), tutor.messageText.text);
    }

    [Fact]
    public void TheHandStaysHiddenAfterAnEarlyFirstMove()
    {
        StartLevel(1, 1);
        Tutor tutor = Main.Instance.tutor;
        // The player takes a flower before the three-second tutor delay ends, and the hand must
        // not appear afterwards.
        Host.Game.Drag(0, 0);
        Wait(3);
        Assert.False(tutor.hand.gameObject.activeSelf);
    }

    [Fact]
    public void WallsAndDisabledFlowersRefuseTheMove()
    {
        StartLevel(2, 1);
        // A drag from flower 0 to flower 2 crosses a wall, so the colours and the turn count stay
        // unchanged.
        Drag(0, 2);
        Assert.Equal(new List<int> { 1, 0, 2, 3 }, Colors());
        Assert.Equal(0, Element.turns);

        // A disabled flower 1 refuses the same move that succeeds once it is enabled again.
        Element.elements[1].Disable();
        Drag(0, 1);
        Assert.Equal(new List<int> { 1, 0, 2, 3 }, Colors());

        Element.elements[1].Enable();
        Drag(0, 1);
        Wait(2);
        Assert.Equal("Levels", Player.ActiveScene);
    }

    [Fact]
    public void SameColourJoinsAndANeighbourCloudIsClearedAndScored()
    {
        StartLevel(3, 1);
        Drag(0, 1);
        Assert.Equal(2, Element.snakeList.Count);
        Assert.Equal(new List<int> { 0, 0, 1, 2, 1, -1 }, Colors());
        // Joining flower 0 to the matching flower 1 grows the snake to two and clears the cloud
        // next to it.
        Assert.Empty(Element.clouds);
        // the head on its colour and the cloud
        Assert.Equal(1 + 1, LevelController.Instance.pointsController.Points);
    }

    [Fact]
    public void AThunderCloudIsCrossed()
    {
        StartLevel(2, 2);
        Drag(0, 1);
        Assert.Empty(Element.thunderClouds);
        Assert.Empty(Element.clouds);
        // two flowers on their colour, two zones, the thunder cloud and the cloud
        Assert.Equal(2 + 2 + 2 + 1, LevelController.Instance.pointsController.Points);
    }

    [Fact]
    public void ADoneSceneMovesOnToTheNext()
    {
        StartLevel(1, 1);
        Field first = LevelController.Instance.currentField;
        // One move finishes the first scene of pack 1 level 1, which destroys its field; Unity
        // objects then compare as false, and the next scene with 3 elements starts at once.
        Drag(0, 1);

        Assert.Equal(1, Main.Instance.currentScene);
        Assert.False(first);
        Assert.Equal(3, Element.elements.Count);
        AssertSecondSceneIsCurrent();
        Assert.True(Element.isGameStarted);
    }

    [Fact]
    public void TheDebugPanelMovesToTheNextSceneAndCompletesTheLevel()
    {
        // A null result from the call means setDebug ran, which is what makes the DebugBtn panel
        // appear in the Game scene.
        Assert.Null(Host.Game.Call("Main", "setDebug", null));
        Click("MenuCanvas/Packs/Grid/Pack1");
        Wait(1);
        Click("LevelsCanvas/Grid/1");
        Wait(1);

        // The next-scene button loads scene 1 just as a finished scene does, and the complete
        // button wins the level and saves level 1001.
        Click("GameCanvas/HUD/DebugBtn/NextSceneBtn");
        Assert.Equal(3, Element.elements.Count);
        AssertSecondSceneIsCurrent();

        Click("GameCanvas/HUD/DebugBtn/CompliteBtn");
        Wait(5);
        Assert.Equal("Levels", Player.ActiveScene);
        Assert.Contains("\"level_id\":\"1001\"", Server.Handle("get_levels.php?user_id=" + M.userKey, null));
    }
}
