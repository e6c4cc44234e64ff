/*
 * Drives the main menu and the levels grid, checking how pack tiles show progress and locks, how
 * crowns unlock packs and how the grid pages through a pack. ReloadMenu reloads the MainMenu scene
 * so the tiles are built again after the test changes stored packs or the inventory. LevelButtons
 * reads the label of every child of the levels grid in order, which gives the level numbers on the
 * current page. Purchases are checked both in the inventory and in the data the server keeps.
 */
using System.Collections.Generic;
using System.Linq;
using Level = Bridalin.Model.UserData.Levels.Level;
using UserPack = Bridalin.Model.UserData.Levels.Pack;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Stats = Bridalin.Model.UserData.Items.Inventory.Stats;

public class MenuTests : GameTest
{
    static List<string> LevelButtons()
    {
        // Each grid child is a level button whose first child Text holds its level number.
        return Find("LevelsCanvas/Grid").transform.Cast<Transform>().Select(t => t.GetComponentInChildren<Text>().text).ToList();
    }

    static void ReloadMenu()
    {
        // The one-second wait lets the reloaded scene build its tiles from the stored data before
        // the test reads them.
        SceneManager.LoadScene("MainMenu");
        Wait(1);
    }

    [Fact]
    public void EnteringPack1ShowsItsLevelsFromTheEditor()
    {
        Click("MenuCanvas/Packs/Grid/Pack1");
        Wait(1);

        Assert.Equal("Levels", Player.ActiveScene);
        Assert.Equal(new[] { 3, 6 }, M.bonuses.Select(b => b.LevelId));
        // The EnterPack event carries the pack number under the "level" key.
        Assert.Equal("{\"level\": \"1\"}", Assert.Single(Sent(DZEventType.EnterPack))["data"]);
        // The first page shows levels 1 to 12 out of the 24 levels in pack 1.
        Assert.Equal(Enumerable.Range(1, 12).Select(n => n.ToString()), LevelButtons());
        Assert.Equal(24, M.User.Packs.GetPack(1).LevelsInPack);
    }

    [Fact]
    public void Pack2IsUnlockedWithEnoughCrownsAndRefusedWithTooFew()
    {
        // With 5 crowns, pack 2 costs 3, so confirming the unlock leaves 2 crowns and stores pack
        // 2 on the server.
        M.User.Inventory.AddItem(Stats.Crowns, 5);
        ReloadMenu();
        Assert.Equal("Open for 3", TextOf("MenuCanvas/Packs/Grid/Pack2/OpenFor/Label"));

        Click("MenuCanvas/Packs/Grid/Pack2");
        Wait(0.5f);
        Click("MenuCanvas/MessageWindow(Clone)/OkBtn");
        Wait(1);

        Assert.True(M.User.Packs.OwnedPacks.ContainsKey(2));
        Assert.Contains("\"pack_id\":\"2\"", Server.Handle("get_packs.php?user_id=" + M.userKey, null));
        Assert.Equal(2, Count(Stats.Crowns));
        Assert.Single(Sent(DZEventType.OpenPack));
        Assert.False(Find("MenuCanvas/Packs/Grid/Pack2/Lock") != null);

        Click("MenuCanvas/Packs/Grid/Pack3");
        Wait(0.5f);
        // Pack 3 needs more crowns than the 2 left, so the window only explains this, offers OK
        // but no close button, and dismissing it changes nothing.
        Assert.Equal("Complete the previous collections to gather more crowns", TextOf("MenuCanvas/MessageWindow(Clone)/Text"));
        Assert.Null(Find("MenuCanvas/MessageWindow(Clone)/CloseBtn"));
        Click("MenuCanvas/MessageWindow(Clone)/OkBtn");
        Wait(1);
        Assert.False(M.User.Packs.OwnedPacks.ContainsKey(3));
        Assert.Equal(2, Count(Stats.Crowns));
        Assert.Null(Find("MenuCanvas/MessageWindow(Clone)"));
    }

    [Fact]
    public void AnOwnedPackIsEnteredWhateverPacksBeforeItAreOwned()
    {
        // Pack 3 is owned while pack 2 is not; the locked pack 2 only opens a message, while pack
        // 3 is entered directly.
        M.User.Packs.WritePack(new UserPack(3, new List<Level>()));
        ReloadMenu();
        Click("MenuCanvas/Packs/Grid/Pack2");
        Wait(1);
        Assert.Equal("MainMenu", Player.ActiveScene);
        Assert.NotNull(Find("MenuCanvas/MessageWindow(Clone)"));

        ReloadMenu();
        Click("MenuCanvas/Packs/Grid/Pack3");
        Wait(1);
        Assert.Equal("Levels", Player.ActiveScene);
        Assert.Equal(3, Main.Instance.currentPack);
    }

    [Fact]
    public void LivesAreBoughtWithCristalsAndRefusedWithout()
    {
        Click("MenuCanvas/Packs/Grid/Pack1");
        Wait(1);
        Click("Main/Canvas/Stats/Panel/Buttons/LivesBtn");
        // Fifteen lives for 3 cristals turn 5 lives into 20 and 20 cristals into 17, and the shop
        // closes.
        Click("Main/Canvas/LivesShop/Buy15");
        Assert.Equal(20, Count(Stats.Lives));
        Assert.Equal(17, Count(Stats.Cristals));
        Assert.Null(Find("Main/Canvas/LivesShop"));
        Wait(0.1f);
        Assert.Equal("20", TextOf("Main/Canvas/Stats/Panel/Lives"));

        // Taking 15 cristals leaves 2, too few for the 55-lives offer, so the counts stay the same
        // and the shop stays open.
        M.User.Inventory.AddItem(Stats.Cristals, -15);
        Click("Main/Canvas/Stats/Panel/Buttons/LivesBtn");
        Click("Main/Canvas/LivesShop/Buy55");
        Assert.Equal(20, Count(Stats.Lives));
        Assert.Equal(2, Count(Stats.Cristals));
        Assert.NotNull(Find("Main/Canvas/LivesShop"));
    }

    [Fact]
    public void TilesShowLockProgressAndTheCheckMarkOfAFullPack()
    {
        UserPack pack = M.User.Packs.GetPack(1);
        // Records for levels 1 to 12 fill half of the 24-level pack, so the slider shows 50 and
        // the label 50%.
        for (int n = 1; n <= 12; n++) pack.WriteLevel(new Level(n, 1, 10, 4, 0, 1));
        ReloadMenu();
        Assert.Equal(50f, Find("MenuCanvas/Packs/Grid/Pack1/Progress").GetComponent<Slider>().value);
        Assert.Equal("50%", TextOf("MenuCanvas/Packs/Grid/Pack1/Progress/Label"));
        Assert.Null(Find("MenuCanvas/Packs/Grid/Pack1/CheckMark"));
        Assert.Null(Find("MenuCanvas/Packs/Grid/Pack2/OpenFor"));
        Assert.Equal("3", TextOf("MenuCanvas/Packs/Grid/Pack2/Lock/Need/NeedCrowns"));

        // Once all 24 levels are recorded, the progress bar gives way to a check mark reading 100%
        // and the pack shows no lock.
        for (int n = 13; n <= 24; n++) pack.WriteLevel(new Level(n, 1, 10, 4, 0, 1));
        ReloadMenu();
        Assert.Null(Find("MenuCanvas/Packs/Grid/Pack1/Progress"));
        Assert.Equal("100%", TextOf("MenuCanvas/Packs/Grid/Pack1/CheckMark/Label"));
        Assert.Null(Find("MenuCanvas/Packs/Grid/Pack1/Lock"));
    }

    [Fact]
    public void GridPagesThroughThePack()
    {
        Click("MenuCanvas/Packs/Grid/Pack1");
        Wait(1);
        // On the first page the left button is not interactable, and the click helper reports this
        // instead of clicking.
        Assert.Equal("LevelsCanvas/LeftBtn is not interactable", Host.Game.Click("LevelsCanvas/LeftBtn"));

        Click("LevelsCanvas/RightBtn");
        Wait(0.5f);
        // The second page shows levels 13 to 24, and the right button turns off because no third
        // page exists.
        Assert.Equal(Enumerable.Range(13, 12).Select(n => n.ToString()), LevelButtons());
        Assert.False(Find("LevelsCanvas/RightBtn").GetComponent<Button>().interactable);

        Click("LevelsCanvas/LeftBtn");
        Wait(0.5f);
        Assert.Equal(Enumerable.Range(1, 12).Select(n => n.ToString()), LevelButtons());

        Click("LevelsCanvas/Grid/5");
        Wait(1);
        Assert.Equal("Game", Player.ActiveScene);
        Assert.Equal(5, Main.Instance.currentLevel);
    }

    [Fact]
    public void TheSecondPageOfTwentyLevelsIsTheLast()
    {
        Click("MenuCanvas/Packs/Grid/Pack1");
        Wait(1);
        // With 20 levels the second page holds levels 13 to 20 and is still the last, so the right
        // button is disabled there too.
        M.User.Packs.GetPack(1).LevelsInPack = 20;
        Click("LevelsCanvas/RightBtn");
        Wait(0.5f);
        Assert.False(Find("LevelsCanvas/RightBtn").GetComponent<Button>().interactable);
    }
}
