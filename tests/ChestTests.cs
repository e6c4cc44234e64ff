/*
 * Checks chests through the GameTest helpers: the bonus chest offered at a level's start and given
 * on a win, a boost prize whose tutor video delays play, queued tutor videos, boosts filling the
 * bag, and weighted drop draws, whose counts also round-trip through the server's JSON row.
 */
using System.Collections.Generic;
using System.Linq;
using Bag;
using Bridalin.Model.UserData.Items;
using Bridalin.Utils;
using UnityEngine.UI;
using Item = Bag.Item;
using Xunit;

public class ChestTests : GameTest
{
    static Chest TwoDropChest()
    {
        // Each Drop's last argument is its draws per cycle, 3 and 1, so four draws empty the
        // chest.
        return new Chest(12, "ico1_bronze", 1, 1, 0, 0, 0, new List<Drop> { new Drop(1, 10, 1, 3), new Drop(2, 4, 5, 1) });
    }

    [Fact]
    public void TheBonusChestIsOfferedAtTheStartAndGivenOnTheWin()
    {
        Click("MenuCanvas/Packs/Grid/Pack1");
        Wait(1);
        // Stored progress for pack 1; the server later reports this level as level_id 1003.
        M.User.Packs.GetPack(1).WriteLevel(new Bridalin.Model.UserData.Levels.Level(2, 1, 5, 2, 0, 1));
        Click("LevelsCanvas/Grid/3");
        Wait(1);
        Assert.Equal("Win this level to get a chest! (100%)", TextOf("Main/Canvas/ChestScreen(Clone)/Text"));
        Assert.Equal("Images/UI/Chests/s-1", Find("Main/Canvas/ChestScreen(Clone)/Chest").GetComponent<Image>().sprite.name);
        Wait(2);
        Assert.Equal(Translations.Translate("tutor_4"), Main.Instance.tutor.messageText.text);

        Drag(0, 1);
        Drag(1, 2);
        Wait(5);
        Assert.Equal(12, Assert.Single(M.User.UserChests.chests).Chest.Id);
        Assert.Contains("\"level_id\":\"1003\",\"pack_id\":\"1\",\"score\":\"4\",\"stars\":\"1\",\"cur_bonus\":\"1\"", Server.Handle("get_levels.php?user_id=" + M.userKey, null));
        Assert.Null(Find("Main/Canvas/ChestScreen(Clone)"));
    }

    [Fact]
    public void ABoostPrizeInPack1ShowsItsVideoAndTheLevelBeginsAfterIt()
    {
        M.User.UserChests.AddChest(12);
        // The second drop's remaining count is zeroed, so the prize opened below comes from the
        // drops still left in chest 12.
        M.User.UserChests.chests[0].drops[1].Count = 0;
        StartLevel(1, 5);
        Click("GameCanvas/Chests/Content/ChestButton(Clone)");
        Click("Main/Canvas/PrizeScreen(Clone)/OkBtn");
        Wait(3);

        Tutor tutor = Main.Instance.tutor;
        Assert.NotNull(Find("Main/Canvas/Tutor/Video/Frame/Screen"));
        Assert.Equal("Video/Undo", tutor.videoScreen.texture.name);
        Assert.Equal(Translations.Translate("tutor_7"), tutor.messageText.text);
        // Play stays paused while the video shows and starts when the skip button is clicked.
        Assert.False(Element.isGameStarted);

        Click("Main/Canvas/Tutor/Video/SkipBtn");
        Assert.True(Element.isGameStarted);
        Assert.Null(Find("Main/Canvas/Tutor"));
    }

    [Fact]
    public void AVideoShownByTheNextStepPlaysAfterASkip()
    {
        Tutor tutor = Main.Instance.tutor;
        tutor.gameObject.SetActive(true);
        tutor.ShowVideo("Video/Undo", 7);
        // The queued action runs when the skip button ends the first video, so the tutor must go
        // on to play the second one.
        tutor.AddAction(() => tutor.ShowVideo("Video/Shuffle", 6));
        Click("Main/Canvas/Tutor/Video/SkipBtn");
        Wait(1);

        // Exactly one VideoPlayer must remain: the second video reuses it.
        Assert.True(Assert.Single(tutor.gameObject.GetComponents<UnityEngine.Video.VideoPlayer>()).isPlaying);
        Assert.Equal("Video/Shuffle", tutor.videoScreen.texture.name);
    }

    [Fact]
    public void TheBagpackStacksABoostAndRefusesWhenFull()
    {
        Bagpack bagpack = LevelControllerBagpack();
        Assert.True(bagpack.PlaceItem(Item.ItemType.Undo, 2));
        Assert.True(bagpack.PlaceItem(Item.ItemType.Undo, 3));
        Assert.Equal(5, M.User.Backpack.slots[0].Count);
        foreach (Item.ItemType type in new[] { Item.ItemType.Shuffle, Item.ItemType.ReverseSnake, Item.ItemType.ClearClouds, Item.ItemType.Change })
            Assert.True(bagpack.PlaceItem(type, 1));
        Assert.True(bagpack.PlaceItem(Item.ItemType.Shuffle, 1));
        M.User.Backpack.UseItem((int)Inventory.Boosts.Undo);
        Assert.Equal(4, M.User.Backpack.GetItemCount((int)Inventory.Boosts.Undo));

        // These two calls put ReverseSnake where Undo was, so Undo is gone (count 0) and, with the
        // other four boosts holding their slots, a new Undo is refused.
        M.User.Backpack.PlaceItem(-1, 0, 0);
        M.User.Backpack.PlaceItem((int)Inventory.Boosts.ReverseSnake, 1, 0);
        Assert.False(bagpack.PlaceItem(Item.ItemType.Undo, 1));
        Assert.Equal(0, M.User.Backpack.GetItemCount((int)Inventory.Boosts.Undo));
    }

    static Bagpack LevelControllerBagpack()
    {
        StartLevel(3, 1);
        return LevelController.Instance.chestController.bagpack;
    }

    [Fact]
    public void DropsAreDrawnByChanceWithoutReplacementThenRefilled()
    {
        UserChest chest = new UserChest(TwoDropChest(), 1, 1);
        // Four draws are one full cycle of TwoDropChest: id 1 comes three times and id 2 once,
        // whatever the order, and every count reaches 0.
        List<int> drawn = Enumerable.Range(0, 4).Select(n => chest.UseDrop().Id).ToList();
        Assert.Equal(3, drawn.Count(id => id == 1));
        Assert.Equal(1, drawn.Count(id => id == 2));
        Assert.All(chest.drops, d => Assert.Equal(0, d.Count));

        // On an empty chest the draw refills counts from the table, 3 and 1, and takes one,
        // leaving 3; the table keeps 3 and 1.
        chest.UseDrop();
        Assert.Equal(3, chest.drops.Sum(d => d.Count));
        Assert.Equal(new[] { 3, 1 }, chest.Chest.dropTable.Select(d => d.Count));

        // the draw after a refill is weighted too
        List<int> afterRefill = Enumerable.Range(0, 100).Select(n =>
        {
            // Zeroing all counts forces a refill before each draw; drop 2 weighs 1 in 4, so
            // missing it in 100 draws has chance (3/4)^100, about 3 in 10^13.
            chest.drops.ForEach(d => d.Count = 0);
            return chest.UseDrop().Id;
        }).ToList();
        Assert.Contains(2, afterRefill);
    }

    [Fact]
    public void DropCountsWrittenAreReadBackByUserChests()
    {
        UserChest chest = new UserChest(M.User.Chests.GetChest(17), 5, 1);
        chest.UseDrop();
        chest.UseDrop();
        string row = "{\"userchests\":[{\"id\":5,\"chest_id\":17,\"count\":1,\"n_open\":1,\"drops\":" +
                     System.Text.Json.JsonSerializer.Serialize(chest.dropsToJson()) + "}]}";

        UserChests chests = new UserChests();
        chests.ParseChests(row);

        UserChest back = Assert.Single(chests.chests);
        Assert.Equal(chest.drops.Select(d => d.Count), back.drops.Select(d => d.Count));
        Assert.Equal(chest.dropsList.Select(d => d.Count), back.dropsList.Select(d => d.Count));
        Assert.Equal(1, chests.Count);
    }
}
