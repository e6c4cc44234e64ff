/*
 * Covers booster buying with cristals, premium purchases that wait for a payment callback, and
 * chests opened into prizes before a level begins. A booster bought from the in-level shop goes
 * into the backpack and onto the HUD badge, and not enough cristals sends the player on to the
 * premium shop. Premium goods and their chest are granted only when the payment callback arrives.
 * While a chest is waiting, the level holds its start until every opening is done.
 */
using System.Collections.Generic;
using System.Linq;
using Bag;
using Bridalin.Model.UserData.Items;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Level = Bridalin.Model.UserData.Levels.Level;
using Stats = Bridalin.Model.UserData.Items.Inventory.Stats;

public class ShopTests : GameTest
{
    /// <summary>
    /// Writes records for levels 1 to count in pack 1, so the shop sees how many levels have been
    /// played.
    /// </summary>
    static void PlayedLevels(int count)
    {
        for (int n = 1; n <= count; n++) M.User.Packs.GetPack(1).WriteLevel(new Level(n, 1, 5, 2, 0, 1));
    }

    [Fact]
    public void ABoosterIsBoughtForCristalsAndShortCristalsOpenThePremiumShop()
    {
        PlayedLevels(12);
        StartLevel(3, 1);
        Click("GameCanvas/HUD/UndoBtn");
        Wait(1);
        List<Transform> products = Find("GameCanvas/ShopArea/Shop/Content").transform.Cast<Transform>().ToList();
        // The shop lists five products, and the first is one undo.
        Assert.Equal(5, products.Count);
        Assert.Equal("Undo x1", products[0].GetComponent<ProductItem>().countText.text);

        // One undo costs 2 cristals, so 20 become 18, the backpack holds one undo in slot 0, and
        // the HUD badge reads 1.
        Click("GameCanvas/ShopArea/Shop/Content/Undo x1/BuyBtn");
        Assert.Equal("Buy for 2", TextOf("Main/Canvas/MessageWindow(Clone)/Price"));
        Click("Main/Canvas/MessageWindow(Clone)/OkBtn");
        Wait(1);
        Assert.Equal(18, Count(Stats.Cristals));
        Assert.Equal(1, M.User.Backpack.GetItemCount((int)PowerType.undo));
        Assert.Equal("Undo x1", TextOf("GameCanvas/ShopArea/Shop/Backpack/Slot0"));
        Assert.Equal("1", TextOf("GameCanvas/HUD/UndoBtn/Badge/Count"));
        Assert.Single(Sent(DZEventType.BuyBust));

        // Taking 17 cristals leaves 1, fewer than the price of 2, so the purchase fails and the
        // premium shop opens instead.
        M.User.Inventory.AddItem(Stats.Cristals, -17);
        Click("GameCanvas/ShopArea/Shop/Content/Undo x1/BuyBtn");
        Click("Main/Canvas/MessageWindow(Clone)/OkBtn");
        Wait(1);
        Assert.Equal(1, Count(Stats.Cristals));
        Assert.Equal(1, M.User.Backpack.GetItemCount((int)PowerType.undo));
        Assert.NotNull(Find("Main/Canvas/PremiumShop(Clone)/Panel"));
        Assert.Equal("50", TextOf("Main/Canvas/PremiumShop(Clone)/Panel/Product1/Label"));
        Assert.Equal("300 + 50", TextOf("Main/Canvas/PremiumShop(Clone)/Panel/Product3/Label"));
        Assert.Equal("$4.99", TextOf("Main/Canvas/PremiumShop(Clone)/Panel/Product3/Price"));
    }

    [Fact]
    public void APremiumPurchaseIsGivenOnlyOnceThePaymentCallsBack()
    {
        Click("MenuCanvas/Packs/Grid/Pack1");
        Wait(1);
        Click("Main/Canvas/Stats/Panel/Buttons/CristalsBtn");
        Wait(0.5f);
        Click("Main/Canvas/PremiumShop(Clone)/Panel/Product3/BuyBtn");
        Wait(1);
        // Clicking product 3 only sends a Buy event of type 3 and grants nothing, so the cristals
        // stay at 20 and no chest is added.
        Assert.Equal("{\"type\":\"3\"}", Assert.Single(Sent(DZEventType.Buy))["data"]);
        Assert.Equal(20, Count(Stats.Cristals));
        Assert.Equal(0, M.User.UserChests.Count);

        // The callback completes the purchase: 300 + 50 cristals bring 20 to 370, one chest with
        // id 12 is added, the chest screen shows 350, and buyId is reset to -1.
        Main.Instance.BuyCallback("{\"payment_id\":\"pay-1\",\"amount\":4.99,\"currency\":\"USD\"}");
        Wait(0.5f);
        Assert.Equal(370, Count(Stats.Cristals));
        Assert.Equal(12, Assert.Single(M.User.UserChests.chests).Chest.Id);
        Assert.Equal("350", TextOf("Main/Canvas/ChestScreen(Clone)/CountPanel/Count"));
        Assert.Single(Sent(DZEventType.BuySuccess));
        Assert.Equal(-1, PremiumShop.buyId);
    }

    [Fact]
    public void AWaitingChestIsOpenedIntoPrizesAndTheLevelBegins()
    {
        M.User.UserChests.AddChest(14);
        Wait(0.5f);
        // A waiting chest holds the level start back, and its button shows the chest name with two
        // openings left.
        StartLevel(3, 1);
        Assert.False(Element.isGameStarted);
        Assert.Equal("ico2_silver (2)", TextOf("GameCanvas/Chests/Content/ChestButton(Clone)/Label"));

        Click("GameCanvas/Chests/Content/ChestButton(Clone)");
        // The first opening draws two prizes and raises Opens to 1, but the game still does not
        // start.
        Assert.Equal(2, Find("Main/Canvas/PrizeScreen(Clone)/Container").transform.childCount);
        Assert.Equal(1, M.User.UserChests.chests[0].Opens);
        Click("Main/Canvas/PrizeScreen(Clone)/OkBtn");
        Assert.False(Element.isGameStarted);

        Click("GameCanvas/Chests/Content/ChestButton(Clone)");
        // The second opening removes the chest and its panel, and only closing that prize screen
        // starts the game.
        Assert.Empty(M.User.UserChests.chests);
        Assert.Null(Find("GameCanvas/Chests"));
        // two openings of two draws took each drop of the chest as often as its chance: 2 shuffle stones, 2 x 20 money
        Assert.Equal(2, M.User.Backpack.GetItemCount((int)PowerType.shuffle));
        Assert.Equal(50, Count(Stats.Money));
        Click("Main/Canvas/PrizeScreen(Clone)/OkBtn");
        Assert.True(Element.isGameStarted);
        Assert.Null(Find("Main/Canvas/PrizeScreen(Clone)"));
    }
}
