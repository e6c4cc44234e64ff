using System.Collections.Generic;
using System.Linq;
using Bridalin.Model;
using Server;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Starts the game through the host, on a server stand-in of its own.</summary>
public abstract class GameTest
{
    protected readonly GameServer Server = new GameServer();

    protected GameTest()
    {
        Host.Game.Start(Server);
        Wait(1);
    }

    protected static Model M { get { return Model.Instance; } }

    protected static void Wait(float seconds) { Host.Game.Wait(seconds); }

    protected static void Click(string path)
    {
        Assert.Null(Host.Game.Click(path));
        Wait(0.1f);
    }

    protected static void Drag(int from, int to)
    {
        Assert.Null(Host.Game.Drag(from, to));
        Wait(0.5f);
    }

    protected static GameObject Find(string path) { return Host.Game.Find(path); }

    protected static string TextOf(string path) { return Find(path).GetComponent<Text>().text; }

    protected List<Dictionary<string, string>> Sent(DZEventType type)
    {
        return Server.Stats.Where(s => s["type"] == type.ToString()).ToList();
    }

    /// <summary>Opens a level as its button does, with the pack owned and its bonuses loaded.</summary>
    protected static void StartLevel(int pack, int level)
    {
        // A missing pack is written empty so the level can open; an existing one keeps its
        // progress.
        if (M.User.Packs.GetPack(pack) == null)
            M.User.Packs.WritePack(new Bridalin.Model.UserData.Levels.Pack(pack, new List<Bridalin.Model.UserData.Levels.Level>()));
        M.GetBonuses(pack);
        Main.Instance.currentPack = pack;
        Main.Instance.currentLevel = level;
        // The one-second wait lets the Game scene load and start before the test reads it.
        SceneManager.LoadScene("Game");
        Wait(1);
    }

    protected static int Count(Bridalin.Model.UserData.Items.Inventory.Stats stat) { return M.User.Inventory.ItemCount(stat); }
}
