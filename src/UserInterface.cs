/*
 * Runs the in-level interface: five power-up buttons (undo, shuffle, reverse, clear, change),
 * their stock badges, the turn and point readouts, a row of scene markers and four stacked
 * progress sliders. Update runs every frame. It picks each button's clickability and sprite from
 * the stock counts and from static Element state, then applies pack 1 level gating on top. Near
 * its end it calls UpdateUI, which re-reads the counts from the user's backpack. SetupBar must run
 * before UpdateBarTurns, because the turn arithmetic uses the slider maxima it sets.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UserInterface : MonoBehaviour
{
    /// <summary>
    /// Each power-up button's first child holds the Image whose overrideSprite Update swaps between
    /// the plain, _2 and _3 variants.
    /// </summary>
    public Button undoBtn;
    public Button shuffleBtn;
    public Button reverseSnakeBtn;
    public Button clearCloudsBtn;
    public Button changeBtn;
    public Button shopBtn;

    /// <summary>
    /// The parent of each of these Texts holds the badge Image, which UpdateUI switches between
    /// plusImg and textImg; the gating in Update hides that parent.
    /// </summary>
    public Text undoText;
    public Text shuffleText;
    public Text reverseText;
    public Text clearText;

    public Text pointsText;
    public Text turnsText;


    /// <summary>
    /// The five counts are copies of backpack item counts, rewritten by UpdateUI each frame. Until
    /// the first UpdateUI call they keep their inspector values.
    /// </summary>
    public int undoCount;
    public int shuffleCount;
    public int reverseCount;
    public int clearCount;
    public int changeCount;
    public Text changeText;
    /// <summary>
    /// Holds one generated Image per level scene, in order; UpdateScenes addresses them by child
    /// index.
    /// </summary>
    public Transform scenes;
    /// <summary>
    /// Expected to hold at least four sliders; SetupBar, UpdateBar and UpdateBarTurns index 0 to 3
    /// directly.
    /// </summary>
    public Slider[] pointSliders;

    private int scenesCount;
    private int currentScene;
    public GameObject shop;
    public GameObject DebugBtn;
    public Button compliteBtn;
    public Button nextSceneBtn;
    public Sprite undoImg;
    public Sprite undo_2Img;
    public Sprite undo_3Img;
    public Sprite shuflleImg;
    public Sprite shuffle_2Img;
    public Sprite shuffle_3Img;
    public Sprite reverseImg;
    public Sprite reverse_2Img;
    public Sprite reverse_3Img;
    public Sprite clearImg;
    public Sprite clear_2Img;
    public Sprite clear_3Img;
    public Sprite changeImg;
    public Sprite change_2Img;
    public Sprite change3Img;
    public Sprite plusImg;
    public Sprite textImg;

    /// <summary>
    /// The sum of the four bar thresholds, written by SetupBar.
    /// </summary>
    [NonSerialized] public int MaxTurns;

    /// <summary>
    /// Caches the scene count and index and builds the scene marker row.
    /// </summary>
    private void Start()
    {
        scenesCount = Main.Instance.levelScenes.Count;
        currentScene = Main.Instance.currentScene;

        // The debug button stays active only when Main reports debug mode.
        if (!Main.Instance.isDebug)
            DebugBtn.gameObject.SetActive(false);

        // Builds one marker per scene. The first always gets the scene_current sprite and the rest
        // the plain one, whatever the current scene is.
        for (int index = 0; index < scenesCount; index++)
        {
            var obj = new GameObject("sceneImg");
            var image = obj.AddComponent<Image>();
            var resourcePath = "Images/UI/Scenes/scene";

            if (index == 0)
            {
                resourcePath = "Images/UI/Scenes/scene_current";
            }

            image.overrideSprite = Resources.Load(resourcePath, typeof(Sprite)) as Sprite;

            Instantiate(obj, Vector3.zero, Quaternion.identity);
            // Parents the marker under scenes and zeroes its position. The double scale is applied
            // after parenting, so it is relative to the container.
            obj.transform.SetParent(scenes);
            obj.transform.localScale = Vector3.one * 2;
            obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            obj.GetComponent<RectTransform>().position = Vector3.zero;
            obj.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
        }
    }

    /// <summary>
    /// Drives the Animator bool "warning" on the turns label; callers decide when turns count as
    /// low.
    /// </summary>
    public void SetWarningTurnsText(bool isWarning)
    {
        turnsText.GetComponent<Animator>().SetBool("warning", isWarning);
    }

    /// <summary>
    /// Sets power-up button states each frame. The counts tested here are the ones UpdateUI read on
    /// the previous frame.
    /// </summary>
    private void Update()
    {
        // The flag is captured once, so every button check in this frame sees the same value.
        var isChanging = Element.isChanging;

        turnsText.text = LevelController.Instance.turns + string.Empty;

        // The button order is: no stock leaves it clickable with the _3 sprite, usable state gives
        // the plain sprite, otherwise it is disabled with _2. Clear counts as usable while any
        // cloud or thunder cloud remains.
        if (clearCount <= 0)
        {
            clearCloudsBtn.interactable = true;
            clearCloudsBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = clear_3Img;
        }
        else if (Element.clouds.Count > 0 || Element.thunderClouds.Count > 0)
        {
            clearCloudsBtn.interactable = true;
            clearCloudsBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = clearImg;
        }
        else
        {
            clearCloudsBtn.interactable = false;
            clearCloudsBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = clear_2Img;
        }

        // Shuffle counts as usable only while Element.head is null.
        if (shuffleCount <= 0)
        {
            shuffleBtn.interactable = true;
            shuffleBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = shuffle_3Img;
        }
        else if (Element.head == null)
        {
            shuffleBtn.interactable = true;
            shuffleBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = shuflleImg;
        }
        else
        {
            shuffleBtn.interactable = false;
            shuffleBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = shuffle_2Img;
        }

        // Undo counts as usable while at least one saved field state exists.
        if (undoCount <= 0)
        {
            undoBtn.interactable = true;
            undoBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = undo_3Img;
        }
        else if (Element.fieldStates.Count > 0)
        {
            undoBtn.interactable = true;
            undoBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = undoImg;
        }
        else
        {
            undoBtn.interactable = false;
            undoBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = undo_2Img;
        }

        // Reverse counts as usable only when the snake has two or more segments.
        if (reverseCount <= 0)
        {
            reverseSnakeBtn.interactable = true;
            reverseSnakeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = reverse_3Img;
        }
        else if (Element.snakeList.Count > 1)
        {
            reverseSnakeBtn.interactable = true;
            reverseSnakeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = reverseImg;
        }
        else
        {
            reverseSnakeBtn.interactable = false;
            reverseSnakeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = reverse_2Img;
        }
        // With stock and no change in progress, change is enabled. With stock during a change,
        // nothing is set here, and the block below takes over.
        if (changeCount <= 0)
        {
            changeBtn.interactable = true;
            changeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = change3Img;
        }
        else
        {
            if(!isChanging)
            {
                changeBtn.interactable = true;
                changeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = changeImg;
            }
        }

        // An active change overrides all five results above, disabling every button and showing
        // its _2 sprite.
        if (isChanging)
        {
            undoBtn.interactable = false;
            reverseSnakeBtn.interactable = false;
            shuffleBtn.interactable = false;
            clearCloudsBtn.interactable = false;
            changeBtn.interactable = false;

            undoBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = undo_2Img;
            reverseSnakeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = reverse_2Img;
            shuffleBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = shuffle_2Img;
            clearCloudsBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = clear_2Img;
            changeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = change_2Img;
        }

        // Refreshes counts, badges and points after the button logic, so the new counts take
        // effect on the next frame.
        UpdateUI();

        // Once the scene index reaches 2 the next-scene button is disabled. Nothing in this class
        // enables it again.
        if (Main.Instance.currentScene >= 2)
        {
            nextSceneBtn.interactable = false;
        }

        // Overwrites the change button's clickability from the change flag alone, including when
        // stock is zero.
        if (Element.isChanging)
        {
            changeBtn.interactable = false;
        }
        else
        {
            changeBtn.interactable = true;
        }

        // Pack 1 unlocks power-ups by level. Each threshold hides one badge and disables its
        // button. For example, at level 7 clear, shuffle and change are off while reverse and undo
        // stay available.
        if (Main.Instance.currentPack == 1)
        {
            if (Main.Instance.currentLevel < 13)
            {
                if (Main.Instance.currentLevel <= 12)
                {
                    clearCloudsBtn.interactable = false;
                    clearText.transform.parent.gameObject.SetActive(false);
                }

                if (Main.Instance.currentLevel <= 10)
                {
                    shuffleBtn.interactable = false;
                    shuffleText.transform.parent.gameObject.SetActive(false);
                }

                if (Main.Instance.currentLevel <= 8)
                {
                    changeBtn.interactable = false;
                    changeText.transform.parent.gameObject.SetActive(false);
                }

                if (Main.Instance.currentLevel <= 6)
                {
                    reverseSnakeBtn.interactable = false;
                    reverseText.transform.parent.gameObject.SetActive(false);
                }

                if (Main.Instance.currentLevel <= 4)
                {
                    undoBtn.interactable = false;
                    undoText.transform.parent.gameObject.SetActive(false);
                }
            }
            // Below level 4 in pack 1, all five buttons are disabled and hidden and show their _3
            // sprites, replacing the states chosen above.
            if (Main.Instance.currentLevel < 4)
            {
                undoBtn.interactable = false;
                reverseSnakeBtn.interactable = false;
                shuffleBtn.interactable = false;
                clearCloudsBtn.interactable = false;
                changeBtn.interactable = false;

                undoText.transform.parent.gameObject.SetActive(false);
                shuffleText.transform.parent.gameObject.SetActive(false);
                reverseText.transform.parent.gameObject.SetActive(false);
                clearText.transform.parent.gameObject.SetActive(false);
                changeText.transform.parent.gameObject.SetActive(false);

                undoBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = undo_3Img;
                reverseSnakeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = reverse_3Img;
                shuffleBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = shuffle_3Img;
                clearCloudsBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = clear_3Img;
                changeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = change3Img;
            }
        }

        // Repeats the pack 1 below-level-4 lockout with the same effect, so it is the last state
        // applied this frame.
        if (Main.Instance.currentPack == 1 && Main.Instance.currentLevel < 4)
        {
            undoBtn.interactable = false;
            reverseSnakeBtn.interactable = false;
            shuffleBtn.interactable = false;
            clearCloudsBtn.interactable = false;
            changeBtn.interactable = false;

            undoText.transform.parent.gameObject.SetActive(false);
            shuffleText.transform.parent.gameObject.SetActive(false);
            reverseText.transform.parent.gameObject.SetActive(false);
            clearText.transform.parent.gameObject.SetActive(false);
            changeText.transform.parent.gameObject.SetActive(false);

            undoBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = undo_3Img;
            reverseSnakeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = reverse_3Img;
            shuffleBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = shuffle_3Img;
            clearCloudsBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = clear_3Img;
            changeBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = change3Img;
        }
    }

    /// <summary>
    /// Reads each power-up count from the backpack using the PowerType value as item id, then
    /// redraws the badges.
    /// </summary>
    void UpdateUI()
    {
        undoCount = Bridalin.Model.Model.Instance.User.Backpack.GetItemCount((int) PowerType.undo);

        shuffleCount = Bridalin.Model.Model.Instance.User.Backpack.GetItemCount((int) PowerType.shuffle);

        reverseCount = Bridalin.Model.Model.Instance.User.Backpack.GetItemCount((int) PowerType.reverse);

        clearCount = Bridalin.Model.Model.Instance.User.Backpack.GetItemCount((int) PowerType.clear);

        changeCount = Bridalin.Model.Model.Instance.User.Backpack.GetItemCount((int) PowerType.change);

        undoText.text = undoCount.ToString();
        shuffleText.text = shuffleCount.ToString();
        reverseText.text = reverseCount.ToString();
        clearText.text = clearCount.ToString();
        changeText.text = changeCount.ToString();

        // With zero or negative stock the number is blanked and the badge shows plusImg; otherwise
        // the badge shows textImg behind the count.
        if (undoCount <= 0)
        {
            undoText.text = string.Empty;
            undoText.transform.parent.GetComponent<Image>().overrideSprite = plusImg;
        }
        else
        {
            undoText.transform.parent.GetComponent<Image>().overrideSprite = textImg;
        }

        if (shuffleCount <= 0)
        {
            shuffleText.text = string.Empty;
            shuffleText.transform.parent.GetComponent<Image>().overrideSprite = plusImg;
        }
        else
        {
            shuffleText.transform.parent.GetComponent<Image>().overrideSprite = textImg;
        }

        if (reverseCount <= 0)
        {
            reverseText.text = string.Empty;
            reverseText.transform.parent.GetComponent<Image>().overrideSprite = plusImg;
        }
        else
        {
            reverseText.transform.parent.GetComponent<Image>().overrideSprite = textImg;
        }

        if (clearCount <= 0)
        {
            clearText.text = string.Empty;
            clearText.transform.parent.GetComponent<Image>().overrideSprite = plusImg;
        }
        else
        {
            clearText.transform.parent.GetComponent<Image>().overrideSprite = textImg;
        }

        if (changeCount <= 0)
        {
            changeText.text = string.Empty;
            changeText.transform.parent.GetComponent<Image>().overrideSprite = plusImg;
        }
        else
        {
            changeText.transform.parent.GetComponent<Image>().overrideSprite = textImg;
        }

        // Points are shown only once the level controller has a points controller; until then the
        // text keeps its last value.
        if (LevelController.Instance.pointsController != null)
            pointsText.text = LevelController.Instance.pointsController.Points + string.Empty;
    }

    /// <summary>
    /// Treats Main's currentScene as 1-based. The marker at currentScene - 1 becomes completed, and
    /// the next one becomes current if it exists. With three scenes and currentScene 2, child 1 is
    /// completed and child 2 is current; with currentScene 3 only child 2 changes.
    /// </summary>
    public void UpdateScenes()
    {
        var currentScene = Main.Instance.currentScene - 1;
        scenes.GetChild(currentScene).GetComponent<Image>().overrideSprite =
            Resources.Load("Images/UI/Scenes/scene_complite", typeof(Sprite)) as Sprite;

        if (Main.Instance.currentScene < Main.Instance.levelScenes.Count)
        {
            scenes.GetChild(currentScene + 1).GetComponent<Image>().overrideSprite =
                Resources.Load("Images/UI/Scenes/scene_current", typeof(Sprite)) as Sprite;
        }
    }

    /// <summary>
    /// Needs at least four Bar entries. Each slider's maximum is one bar's Points, and MaxTurns is
    /// their total, e.g. 5, 4, 3, 2 gives 14.
    /// </summary>
    public void SetupBar(Bar[] barPoints, int crowns)
    {
        Debug.Log("SetupBar");

        pointSliders[0].maxValue = barPoints[0].Points;
        pointSliders[1].maxValue = barPoints[1].Points;
        pointSliders[2].maxValue = barPoints[2].Points;
        pointSliders[3].maxValue = barPoints[3].Points;
        MaxTurns = barPoints[0].Points + barPoints[1].Points + barPoints[2].Points + barPoints[3].Points;
    }

    /// <summary>
    /// Writes the same point total to all four sliders; each slider caps it at its own maximum.
    /// </summary>
    public void UpdateBar(int points)
    {
        pointSliders[0].value = points;
        pointSliders[1].value = points;
        pointSliders[2].value = points;
        pointSliders[3].value = points;
    }

    /// <summary>
    /// Drains the bars from slider 3 back to slider 0 as Element.turns grows, each offset by the
    /// maxima of the sliders after it. With maxima 5, 4, 3, 2 and 3 turns, slider 3 computes -1,
    /// slider 2 gets 2, and sliders 1 and 0 compute 6 and 11. Unity's Slider clamps these values,
    /// giving 0, 2, 4 and 5.
    /// </summary>
    public void UpdateBarTurns()
    {
        pointSliders[0].value = pointSliders[0].maxValue - (Element.turns -
                                                            (pointSliders[1].maxValue +
                                                             pointSliders[2].maxValue +
                                                             pointSliders[3].maxValue)
            );
        pointSliders[1].value = pointSliders[1].maxValue - (Element.turns -
                                                            (pointSliders[2].maxValue +
                                                             pointSliders[3].maxValue)
            );
        pointSliders[2].value = pointSliders[2].maxValue - (Element.turns -
                                                            pointSliders[3].maxValue
            );
        pointSliders[3].value = pointSliders[3].maxValue - Element.turns;
    }

    /// <summary>
    /// Plays the key sound at once and runs the rest after Main's 0.5 second wait.
    /// </summary>
    public void ShowShop()
    {
        SoundManager.Instance.PlaySound(SoundType.key, false);

        Main.Instance.WaitForAnimation(0.5f, delegate
        {
            // Builds the stat payload by string concatenation with the current page as "incoming",
            // e.g. {"incoming":"3"}.
            var data =
                "{\"incoming\":\"" + Main.Instance.currentPage + "\"}";
            Debug.Log(data);
            // Sends the stat before the shop panel is activated and the shop-open flag is set.
            Main.Instance.pelnozaNetwork.SendStat(DZEventType.ShopOpen, data);
            shop.SetActive(true);
            Main.Instance.isShopOpened = true;


        });
    }
}
