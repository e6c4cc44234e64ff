/*
 * Drives one level of the Game scene. Start resets the flowers' static state and asks the model
 * for the level's data. OnLevelData turns that data into a PointsController, fills Main's scene
 * list and starts the first scene. SceneDone steps through the scenes until Win records the result
 * and returns to Levels, while LevelLost, Replay and Exit end or restart a run. Every booster goes
 * through UseBoost, which spends one item from the backpack and scores it. Element's statics,
 * Background.backgrounds and Main.Instance are the state shared with the field.
 */
using System.Collections.Generic;
using System.Linq;
using Bridalin.Model;
using Bridalin.Model.ORM;
using Bridalin.Model.UserData.Chests;
using Bridalin.Model.UserData.Items;
using MiniJSON;
using UnityEngine;
using UnityEngine.SceneManagement;
using Level = Bridalin.Model.UserData.Levels.Level;

/// <summary>
/// The Game scene's controller: loads the level, runs its scenes one after another, ends it won or
/// lost, and runs the booster buttons.
/// </summary>
public class LevelController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so it points at the controller of the latest Game scene.
    /// </summary>
    public static LevelController Instance { get; private set; }

    public UserInterface ui;
    public GameObject exitWindow;
    public ChestController chestController;

    public Field currentField;
    public PointsController pointsController;
    public int MaxTurns;
    public int turns;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        // Element's fields are static and outlive a scene, so the head, snake, turn count and
        // flags are reset before each level.
        Main.Instance.Clear();
        Element.ClearHead();
        Element.head = null;
        Element.snakeList.Clear();
        Element.makeTurn = false;
        Element.turns = 0;
        Element.isGameStarted = false;
        Element.isChanging = false;
        Element.canDrag = true;
        Main.Instance.tutor.ClearActions();
        // The level id is pack times 1000 plus level. Example: pack 2, level 7 asks for 2007, and
        // OnLevelData receives the answer.
        Model.Instance.GetLevelData(Main.Instance.currentPack * 1000 + Main.Instance.currentLevel, OnLevelData);
    }

    void Update()
    {
        // Nothing is updated until the level data has built a PointsController.
        if (pointsController == null) return;
        // Turns left are the maximum minus the turns Element has counted; at 3 or fewer the HUD
        // shows its warning.
        turns = MaxTurns - Element.turns;
        ui.UpdateBarTurns();
        ui.SetWarningTurnsText(turns <= 3);
    }

    void OnLevelData(string text)
    {
        Dictionary<string, object> data = Json.Deserialize(text) as Dictionary<string, object>;
        Level saved = Model.Instance.User.Packs.GetPack(Main.Instance.currentPack).GetLevel(Main.Instance.currentLevel);
        PointsController points = new PointsController();
        // Numbers go through Convert, so whatever numeric type the JSON parser produced is
        // accepted.
        points.BarPoints = ((List<object>)data["bars"]).Select(b => new Bar((Dictionary<string, object>)b)).ToArray();
        points.PointsForChip = System.Convert.ToInt32(data["points_for_chip"]);
        points.BuffsPoints = ReadInts(data["buffs_points"]);
        points.ZonesPoints = ReadInts(data["zones_points"]);
        points.CloudsPoints = ReadInts(data["clouds_points"]);
        // Crowns already earned on this level, 0 on a first try, are passed to the bar setup.
        points.levelCrowns = saved == null ? 0 : saved.Crowns;
        pointsController = points;

        // The scene names are appended to Main.levelScenes in the given order.
        foreach (object scene in (List<object>)data["scenes"])
        {
            Main.Instance.levelScenes.Add(scene.ToString());
        }
        ui.SetupBar(points.BarPoints, points.levelCrowns);
        // MaxTurns is read from the HUD after SetupBar.
        MaxTurns = ui.MaxTurns;
        turns = MaxTurns;
        Main.Instance.NextScene();
        ui.gameObject.SetActive(true);

        // When the user owns chests the chest list is shown instead of beginning the field.
        if (Model.Instance.User.UserChests.Count > 0)
        {
            chestController.gameObject.SetActive(true);
            chestController.SetupScroll();
        }
        else
        {
            currentField.BeginLevel();
        }

        // A bonus chest waiting on this level is announced on entry; Win later grants it.
        int chestId = BonusChest(saved);
        if (chestId > 0)
        {
            GameObject chestScreen = Instantiate(Resources.Load("Prefabs/ChestScreen", typeof(GameObject)) as GameObject);
            // The chest screen is parented beside the tutor, under the same canvas.
            chestScreen.transform.SetParent(Main.Instance.tutor.transform.parent, false);
            chestScreen.GetComponent<ChestScreen>().Setup(100, chestId);
        }
    }

    /// <summary>
    /// The chest the level gives on its next win: its bonus chests in turn, counted by Cur_Bonus;
    /// -1 when there is none.
    /// </summary>
    private static int BonusChest(Level saved)
    {
        Bonus bonus = Model.Instance.bonuses.Find(b => b.LevelId == Main.Instance.currentLevel);
        int next = saved == null ? 0 : saved.Cur_Bonus;
        // Example: with ChestIds {5, 8}, Cur_Bonus 1 gives 8; at Cur_Bonus 2 the list is used up
        // and -1 comes back.
        return bonus != null && next < bonus.ChestIds.Length ? bonus.ChestIds[next] : -1;
    }

    private static int[] ReadInts(object list)
    {
        return ((List<object>)list).Select(v => System.Convert.ToInt32(v)).ToArray();
    }

    /// <summary>
    /// The pack 1 tutorial: level 1 leads a flower to its field, level 12 clears a cloud.
    /// </summary>
    public void ShowTutorial()
    {
        Tutor tutor = Main.Instance.tutor;
        if (Main.Instance.currentPack != 1) return;
        // The hand moves from the first active flower standing on a field of another color to the
        // first field of that flower's color whose own flower differs.
        if (Main.Instance.currentLevel == 1 && Main.Instance.currentScene == 0)
        {
            Element el = Element.elements.First(e => e.gameObject.activeSelf && Background.backgrounds[e.Index].thisColor != e.thisColor);
            Background target = Background.backgrounds.First(bg => bg.thisColor == el.thisColor && Element.elements[bg.Index].thisColor != bg.thisColor);
            tutor.gameObject.SetActive(true);
            tutor.ClearActions();
            tutor.ShowGirl();
            tutor.WriteMessages(new int[] { 0, 1 });
            tutor.HandClickAndMove(new Vector2[] { el.transform.position, target.transform.position });
            // A null action and then one that hides the message are queued after the hand move.
            tutor.AddAction(null);
            tutor.AddAction(() => tutor.HideMessage());
        }
        else if (Main.Instance.currentLevel == 1)
        {
            tutor.WriteMessage(2);
        }
        else if (Main.Instance.currentLevel == 12 && Main.Instance.currentScene == 0 && Element.clouds.Count > 0)
        {
            int cloud = Element.clouds[0];
            // The chosen flower is outside every cloud and next to the first cloud cell, one step
            // away in row plus column. Example: with 5 columns cloud 7 is row 1, column 2, so a
            // flower at row 1, column 3 qualifies.
            Element el = Element.elements.First(e => e.gameObject.activeSelf && !Element.clouds.Contains(e.Index)
                && System.Math.Abs(e.i - cloud / Main.Instance.currentSceneObject.Cols) + System.Math.Abs(e.j - cloud % Main.Instance.currentSceneObject.Cols) == 1);
            tutor.gameObject.SetActive(true);
            tutor.ClearActions();
            tutor.ShowGirl();
            tutor.WriteMessage(10);
            tutor.HandClickAnim(el.transform.position);
        }
    }

    /// <summary>
    /// The current scene is done: the next one is built, or the level is won after the last.
    /// </summary>
    public void SceneDone()
    {
        Element.ClearHead();
        // The finished scene's whole field root is destroyed before the next scene is built.
        Destroy(currentField.transform.parent.gameObject);
        Main.Instance.NextScene();
        ui.UpdateScenes();
        // When currentScene has reached the scene count, the last scene is done.
        if (Main.Instance.currentScene < Main.Instance.levelScenes.Count)
        {
            currentField.BeginLevel();
        }
        else
        {
            Win();
        }
    }

    public void Win()
    {
        Element.isGameStarted = false;
        Inventory inventory = Model.Instance.User.Inventory;
        int crowns = pointsController.GetCrownsCount();
        // The crowns earned this time and all points of the run go into the inventory.
        inventory.AddItem(Inventory.Stats.Crowns, crowns);
        inventory.AddItem(Inventory.Stats.Points, pointsController.Points);

        int pack = Main.Instance.currentPack;
        int level = Main.Instance.currentLevel;
        Level saved = Model.Instance.User.Packs.GetPack(pack).GetLevel(level);
        int curBonus = saved == null ? 0 : saved.Cur_Bonus;
        int chestId = BonusChest(saved);
        // The bonus chest moves into the user's chests and Cur_Bonus counts it, so the next win
        // offers the next chest.
        if (chestId > 0)
        {
            Model.Instance.User.UserChests.AddChest(chestId);
            curBonus++;
        }
        // Stored crowns are the earlier ones plus the new ones; example: 1 before and 2 now saves
        // 3. N_Try is 1 on a first save and counts up after that.
        Model.Instance.User.Packs.GetPack(pack).WriteLevel(new Level(level, pack, pointsController.Points,
            pointsController.levelCrowns + crowns, curBonus, saved == null ? 1 : saved.N_Try + 1));

        float delay = 1f;
        // After pack 1, level 1 the tutor shows its win screen, and the return waits 4 seconds
        // instead of 1.
        if (pack == 1 && level == 1)
        {
            Main.Instance.tutor.gameObject.SetActive(true);
            Main.Instance.tutor.SetWinScreenPos();
            delay = 4f;
        }
        Main.Instance.WaitForAnimation(delay, () =>
        {
            Main.Instance.tutor.gameObject.SetActive(false);
            Main.Instance.Clear();
            SceneManager.LoadScene("Levels");
        });
    }

    /// <summary>
    /// The turns are used up: a life is used and the exit window offers a replay.
    /// </summary>
    public void LevelLost()
    {
        Element.ClearHead();
        Element.isGameStarted = false;
        // A lost level costs one life before the exit window offers a replay.
        Model.Instance.User.Inventory.UseItem(Inventory.Stats.Lives);
        exitWindow.SetActive(true);
    }

    public void ShowExitWindow()
    {
        exitWindow.SetActive(true);
    }

    public void Replay()
    {
        exitWindow.GetComponent<ExitWindow>().Hide();
        Element.ClearHead();
        Destroy(currentField.transform.parent.gameObject);
        Element.turns = 0;
        // Turns and points start again from zero before the field begins anew.
        pointsController.Points = 0;
        Main.Instance.Replay();
        currentField.BeginLevel();
    }

    public void Exit()
    {
        Element.ClearHead();
        Element.isGameStarted = false;
        Main.Instance.tutor.gameObject.SetActive(false);
        Main.Instance.Clear();
        SceneManager.LoadScene("Levels");
    }

    // ---- boosters ----

    /// <summary>
    /// Takes one booster of that type from the backpack and scores it when it can be used now;
    /// with none in stock the shop opens.
    /// </summary>
    private bool UseBoost(PowerType type, PointsController.BuffsType buff, bool usable)
    {
        // Stock is checked first, so an empty backpack opens the shop even when the booster could
        // not be used now; with stock but not usable, nothing is spent.
        if (Model.Instance.User.Backpack.GetItemCount((int)type) <= 0)
        {
            ui.ShowShop();
            return false;
        }
        if (!usable) return false;
        Model.Instance.User.Backpack.UseItem((int)type);
        pointsController.AddForBuff(buff);
        return true;
    }

    public void Undo()
    {
        // Each saved state holds one color per flower index, with a negative value hiding that
        // flower, and the turn count as its last entry. Example: [2, -1, 4, 6] for three flowers
        // sets colors 2 and 4, hides the second flower and sets turns to 6.
        if (!UseBoost(PowerType.undo, PointsController.BuffsType.Undo, Element.fieldStates.Count > 0)) return;
        Element.ClearHead();
        List<int> state = Element.fieldStates.Pop();
        for (int k = 0; k < Element.elements.Count; k++)
        {
            Element el = Element.elements[k];
            el.thisColor = state[k];
            el.gameObject.SetActive(state[k] >= 0);
            if (state[k] >= 0) el.SetSprite();
        }
        Element.turns = state[state.Count - 1];
        currentField.ColorBlink();
    }

    public void Shuffle()
    {
        // Shuffle works only while there is no snake head, and the state is saved first so Undo
        // can take it back.
        if (!UseBoost(PowerType.shuffle, PointsController.BuffsType.Shuffle, Element.head == null)) return;
        Element.SaveFieldState();
        List<Element> free = Element.elements.Where(e => e.gameObject.activeSelf).ToList();
        // The active flowers' colors are ordered by random keys and dealt back, so the set of
        // colors on the field stays the same.
        List<int> colors = free.Select(e => e.thisColor).OrderBy(c => Random.Range(0f, 1f)).ToList();
        for (int k = 0; k < free.Count; k++)
        {
            free[k].thisColor = colors[k];
            free[k].SetSprite();
        }
        currentField.ColorBlink();
    }

    public void Reverse()
    {
        // Reverse needs a snake of at least two flowers.
        if (!UseBoost(PowerType.reverse, PointsController.BuffsType.Reverse, Element.snakeList.Count > 1)) return;
        Element.ReverseSnake();
    }

    public void ClearClouds()
    {
        if (!UseBoost(PowerType.clear, PointsController.BuffsType.Clouds, Element.clouds.Count + Element.thunderClouds.Count > 0)) return;
        foreach (int k in Element.clouds.Concat(Element.thunderClouds))
        {
            // Child 1 of each clouded field, the object after Glow, is destroyed; both lists are
            // then emptied.
            Destroy(Background.backgrounds[k].transform.GetChild(1).gameObject);
        }
        Element.clouds.Clear();
        Element.thunderClouds.Clear();
    }

    public void ChangeElements()
    {
        if (!UseBoost(PowerType.change, PointsController.BuffsType.ChangeElements, !Element.isChanging)) return;
        // isChanging blocks a second use until something clears it, and every flower in the snake
        // is disabled.
        Element.isChanging = true;
        foreach (Element el in Element.snakeList)
        {
            el.Disable();
        }
    }
}
