/*
 * Checks start-up: the loaded tables, the first-run profile, data read back on a later start, a
 * reset to a new player and the switch to the no-connection scene when a page fails. Other tests
 * cover the inventory rules directly: counts never go below zero, and lives come back over time. A
 * restart calls Host.Game.Start again against the same Server, so everything written during a test
 * must be read back from it.
 */
using System;
using System.Collections.Generic;
using Bridalin.Model;
using Bridalin.Model.UserData.Items;
using Bridalin.Utils;
using UnityEngine;
using Xunit;
using Stats = Bridalin.Model.UserData.Items.Inventory.Stats;

public class StartTests : GameTest
{
    [Fact]
    public void StartLoadsTablesCreatesTheUserAndOpensTheMenu()
    {
        Assert.True(M.AllLoaded());
        Assert.Equal("MainMenu", Player.ActiveScene);
        Assert.NotNull(Find("MenuCanvas/Menu/SoundBtn"));
        // A new player starts with 5 lives, 20 cristals, 10 money, sound on, pack 1 and five
        // backpack slots.
        Assert.Equal(5, Count(Stats.Lives));
        Assert.Equal(20, Count(Stats.Cristals));
        Assert.Equal(10, Count(Stats.Money));
        Assert.True(M.User.Settings.Sound);
        Assert.NotNull(M.User.Packs.GetPack(1));
        Assert.Equal(5, M.User.Backpack.slots.Count);
        Assert.Equal("Hello.", Translations.Translate("tutor_0"));
        Assert.Single(Sent(DZEventType.GameLoaded));
        // The GameLoaded event carries the new player key as user_id.
        Assert.Equal(M.userKey, Sent(DZEventType.GameLoaded)[0]["user_id"]);
    }

    [Fact]
    public void PlayerDataIsReadBackByTheNextStart()
    {
        M.User.Inventory.AddItem(Stats.Cristals, 7);
        M.User.Backpack.PlaceItem((int)Inventory.Boosts.Shuffle, 3, 2);
        M.User.Settings.Sound = false;
        // Sound is turned off and written, and a chest is stored after one opening with the count
        // of its first drop set to 1, so all of this must come back after the restart.
        M.User.Settings.Write();
        M.User.UserChests.AddChest(14);
        Wait(0.5f);
        UserChest chest = M.User.UserChests.chests[0];
        chest.drops[0].Count = 1;
        chest.dropsList[0].Count = 1;
        chest.Opens = 1;
        M.WriteUserChest(chest, true);
        string key = M.userKey;
        Wait(0.5f);

        Host.Game.Start(Server);
        Wait(1);

        Assert.Equal(key, M.userKey);
        Assert.Equal("MainMenu", Player.ActiveScene);
        // 20 starting cristals plus 7 make 27, the three shuffles stay in slot 2, and slot 0 stays
        // empty with id -1.
        Assert.Equal(27, Count(Stats.Cristals));
        Assert.Equal(3, M.User.Backpack.GetItemCount((int)Inventory.Boosts.Shuffle));
        Assert.Equal(-1, M.User.Backpack.slots[0].Id);
        Assert.False(M.User.Settings.Sound);
        Assert.False(SoundManager.Instance.SoundOn);
        UserChest back = Assert.Single(M.User.UserChests.chests);
        Assert.Equal(14, back.Chest.Id);
        Assert.Equal(1, back.Opens);
        Assert.Equal(1, back.drops[0].Count);
        // The chest comes back with one opening, its changed first drop at 1 and its untouched
        // second drop at 2.
        Assert.Equal(2, back.drops[1].Count);
    }

    [Fact]
    public void AStartOutsideTestModeKeepsThePlayerKey()
    {
        string key = M.userKey;
        Host.Game.Start(Server);
        // Test mode is turned off right after Start and before the wait, and the second GameLoaded
        // event still carries the earlier key.
        Main.Instance.Test = false;
        Wait(1);

        Assert.Equal("MainMenu", Player.ActiveScene);
        Assert.Equal(key, M.userKey);
        Assert.Equal(key, Sent(DZEventType.GameLoaded)[1]["user_id"]);
    }

    [Fact]
    public void ResetStateForgetsThePlayerAndStartsAnew()
    {
        string key = M.userKey;
        M.User.Inventory.AddItem(Stats.Cristals, 7);
        M.ResetState();
        Wait(2);

        // After the reset the server holds no items for the old key, and a new key starts with the
        // default 20 cristals.
        Assert.Equal("{\"items\":[]}", Server.Handle("get_items.php?user_id=" + key, null));
        Assert.NotEqual(key, M.userKey);
        Assert.Equal(20, Count(Stats.Cristals));
        Assert.Equal("MainMenu", Player.ActiveScene);

        Click("MenuCanvas/Packs/Grid/Pack1");
        Wait(1);
        Assert.Equal("5", TextOf("Main/Canvas/Stats/Panel/Lives"));
        Assert.Equal("20", TextOf("Main/Canvas/Stats/Panel/Cristals"));
        Assert.NotNull(Find("Main/Canvas/Stats/Panel/Buttons/LivesBtn"));
        Click("Main/Canvas/Stats/Panel/Buttons/CristalsBtn");
        Assert.NotNull(Find("Main/Canvas/PremiumShop(Clone)/Panel"));
    }

    [Fact]
    public void AnUnknownPageLeadsToNoConnection()
    {
        // With get_prices.php failing, loading never completes and the game moves to the
        // NoConnection scene.
        Server.Broken.Add("get_prices.php");
        Host.Game.Start(Server);
        Wait(1);

        Assert.Equal("NoConnection", Player.ActiveScene);
        Assert.False(M.AllLoaded());
    }

    [Fact]
    public void InventoryRules()
    {
        Inventory inventory = M.User.Inventory;
        // a profile that has lives is no first run: Fill keeps it as it is
        inventory.Fill(new Dictionary<int, Item> { { 1, new Item(1, 2) } });
        // Fill keeps item 1 only, so cristals read back as NeverHad.
        Assert.Equal(Inventory.NeverHad, inventory.ItemCount(Stats.Cristals));

        inventory.AddItem(Stats.Money, 0);
        // A count of zero cannot be used, and neither can a booster the player never had.
        Assert.False(inventory.UseItem(Stats.Money));
        Assert.Equal(0, inventory.ItemCount(Stats.Money));
        Assert.False(inventory.UseItem(Inventory.Boosts.Undo));

        // Negative additions stop at zero: 0 - 4 gives 0, and 3 - 10 gives 0.
        inventory.AddItem(Stats.Cristals, -4);
        Assert.Equal(0, inventory.ItemCount(Stats.Cristals));
        inventory.AddItem(Stats.Cristals, 3);
        inventory.AddItem(Stats.Cristals, -10);
        Assert.Equal(0, inventory.ItemCount(Stats.Cristals));

        long now = UnixTime.Timestamp(DateTime.Now);
        // Each 1800 seconds that pass give back one life: 3700 seconds hold two whole periods, so
        // 2 lives become 4.
        inventory.Items[1].Time = now - 2 * 1800 - 100;
        inventory.RestoreTimedItem(Stats.Lives);
        Assert.Equal(4, inventory.ItemCount(Stats.Lives));
        // Ten periods would add more lives than the limit, so the count stops at 5 and the timer
        // is cleared to 0.
        inventory.Items[1].Time = now - 10 * 1800;
        inventory.RestoreTimedItem(Stats.Lives);
        Assert.Equal(5, inventory.ItemCount(Stats.Lives));
        Assert.Equal(0, inventory.ItemTime(Stats.Lives));

        // Using a life when the count is full starts the timer again from the current time.
        Assert.True(inventory.UseItem(Stats.Lives));
        Assert.True(inventory.ItemTime(Stats.Lives) >= now);
    }

    [Fact]
    public void FirstRunStockIsWrittenToTheServer()
    {
        // A first run writes its starting items and pack 1 to the server, with an item stored at
        // count 20.
        Assert.Contains("\"item_id\":\"4\",\"item_count\":\"20\"", Server.Handle("get_items.php?user_id=" + M.userKey, null));
        Assert.Contains("\"pack_id\":\"1\"", Server.Handle("get_packs.php?user_id=" + M.userKey, null));
    }
}
