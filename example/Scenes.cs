// The editor's part: each scene and prefab of the game built by code, with its objects, components,
// fields and the buttons' onClick targets, registered with the engine stand-in.
using System;
using System.Linq;
using Bag;
using Bridalin.Model.UserData.Chests;
using ElberaKit;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    public static class Scenes
    {
        public const string GameScene = "Game";

        /// <summary>
        /// Prefabs are registered before any scene. Each scene is registered by name together with
        /// the method that builds it, with Boot first.
        /// </summary>
        public static void Register()
        {
            RegisterPrefabs();
            Player.RegisterScene("Boot", Boot);
            Player.RegisterScene("NoConnection", NoConnection);
            Player.RegisterScene("MainMenu", MainMenu);
            Player.RegisterScene("Levels", Levels);
            Player.RegisterScene(GameScene, Game);
        }

        // ---- building blocks ----

        static GameObject Obj(string name, Transform parent, bool active = true)
        {
            GameObject go = new GameObject(name);
            // With worldPositionStays false the new object keeps its local transform as made; a
            // null parent leaves it a scene root.
            if (parent != null) go.transform.SetParent(parent, false);
            // The active flag is set only after parenting, so a child made inactive stays hidden
            // even under an active parent.
            go.SetActive(active);
            return go;
        }

        static T Add<T>(string name, Transform parent, bool active = true) where T : Component
        {
            // The object is made, parented and given its active flag before the component is
            // added.
            return Obj(name, parent, active).AddComponent<T>();
        }

        static Text Label(string name, Transform parent, string text = "")
        {
            Text t = Add<Text>(name, parent);
            t.text = text;
            return t;
        }

        /// <summary>
        /// The as cast gives null when the path holds nothing of the asked type, so a missing
        /// prefab or sprite leaves a null field instead of an error here.
        /// </summary>
        static GameObject Prefab(string path) { return Resources.Load(path, typeof(GameObject)) as GameObject; }

        static Sprite Art(string path) { return Resources.Load(path, typeof(Sprite)) as Sprite; }

        /// <summary>A button with its label (or icon) as child 0.</summary>
        static Button Btn(string name, Transform parent, UnityAction click = null, string label = null, bool persistent = false)
        {
            Button b = Add<Button>(name, parent);
            // The button's own Image is its background, so the label or icon becomes child 0,
            // which the exit window wiring below reads back.
            b.gameObject.AddComponent<Image>();
            if (label != null) Label("Label", b.transform, label);
            else Add<Image>("Icon", b.transform);
            if (click != null)
            {
                // A persistent listener goes on the event's persistent list, as one wired in the
                // editor would; only the prefab OK buttons ask for this.
                if (persistent) b.onClick.AddPersistentListener(click);
                else b.onClick.AddListener(click);
            }
            return b;
        }

        // ---- scenes ----

        static void Boot()
        {
            // Main, the network and the sound share one root object, and the canvas holding the
            // stats, the lives shop and the tutor hangs under it.
            GameObject mainObj = Obj("Main", null);
            Main main = mainObj.AddComponent<Main>();
            main.Test = true;
            mainObj.AddComponent<BridalinNetwork>();
            mainObj.AddComponent<SoundManager>();

            Transform canvas = Obj("Canvas", mainObj.transform).transform;

            StatsUI stats = Add<StatsUI>("Stats", canvas);
            // The stats panel starts hidden; its two plus buttons open the lives shop and the
            // premium shop.
            stats.panel = Obj("Panel", stats.transform, false);
            stats.livesText = Label("Lives", stats.panel.transform);
            stats.cristalsText = Label("Cristals", stats.panel.transform);
            stats.moneyText = Label("Money", stats.panel.transform);
            stats.crownsText = Label("Crowns", stats.panel.transform);
            stats.buttons = Obj("Buttons", stats.panel.transform);
            Btn("LivesBtn", stats.buttons.transform, stats.ShowLivesShop, "+");
            Btn("CristalsBtn", stats.buttons.transform, stats.ShowPremiumShop, "+");

            // The lives shop starts hidden. Its buttons pass offers 0 to 3 to BuyLives in the
            // order of their labels, and its close button only hides it.
            LivesShop lives = Add<LivesShop>("LivesShop", canvas, false);
            stats.livesShop = lives.gameObject;
            Btn("Buy15", lives.transform, () => lives.BuyLives(0), "15 lives for 3");
            Btn("Share", lives.transform, () => lives.BuyLives(1), "Share: 20 lives");
            Btn("Buy55", lives.transform, () => lives.BuyLives(2), "55 lives for 8");
            Btn("Buy105", lives.transform, () => lives.BuyLives(3), "105 lives for 10");
            Btn("CloseBtn", lives.transform, () => lives.gameObject.SetActive(false), "X");

            Tutor tutor = Add<Tutor>("Tutor", canvas);
            main.tutor = tutor;
            tutor.girlAnim = Add<Animator>("Girl", tutor.transform);
            GameObject bubble = Obj("Bubble", tutor.transform);
            bubble.AddComponent<Image>();
            tutor.messageText = Label("Message", bubble.transform);
            // The pointing hand and the video panel both start hidden.
            tutor.hand = (RectTransform)Obj("Hand", tutor.transform, false).transform;
            tutor.hand.gameObject.AddComponent<Image>();
            GameObject video = Obj("Video", tutor.transform, false);
            Transform frame = Obj("Frame", video.transform).transform;
            // The video screen sits in Frame inside Video and has its own Animator; Skip calls
            // SkipVideo.
            tutor.videoScreen = Add<RawImage>("Screen", frame);
            tutor.videoScreen.gameObject.AddComponent<Animator>();
            Btn("SkipBtn", video.transform, tutor.SkipVideo, "Skip");
        }

        static void NoConnection()
        {
            // This scene holds a single label on a canvas and nothing else.
            Label("NoConnection", Obj("Canvas", null).transform, "No connection to the server");
        }

        /// <summary>
        /// Crowns needed to open each pack, indexed by pack number minus one: pack 1 is open from
        /// the start and pack 4 needs 20.
        /// </summary>
        static readonly int[] crownsToOpen = { 0, 3, 10, 20 };

        static void MainMenu()
        {
            Transform canvas = Obj("MenuCanvas", null).transform;
            Menu menu = Add<Menu>("Menu", canvas);
            menu.anim = menu.gameObject.AddComponent<Animator>();
            // The menu button and the two toggles show icons rather than labels; the four sprites
            // are the on and off pictures for sound and music.
            menu.menuBtn = Btn("MenuBtn", menu.transform, menu.Click);
            menu.soundBtn = Btn("SoundBtn", menu.transform, menu.ToggleSound);
            menu.musicBtn = Btn("MusicBtn", menu.transform, menu.ToggleMusic);
            menu.soundOn = Art("Images/UI/sound_on");
            menu.soundOff = Art("Images/UI/sound_off");
            menu.musicOn = Art("Images/UI/music_on");
            menu.musicOff = Art("Images/UI/music_off");

            // Four packs numbered 1 to 4 are laid out under Packs/Grid.
            Transform grid = Obj("Grid", Obj("Packs", canvas).transform).transform;
            for (int n = 1; n <= 4; n++)
            {
                Pack pack = Add<Pack>("Pack" + n, grid);
                pack.packNumber = n;
                pack.needCrownsToOpen = crownsToOpen[n - 1];
                // The Button sits on the pack object itself, so a click anywhere on the pack calls
                // Pack.Click.
                pack.gameObject.AddComponent<Button>().onClick.AddListener(pack.Click);
                pack.packNameText = Label("Name", pack.transform);
                // Lock holds the lock icon and the row of need texts, while OpenFor and CheckMark
                // start hidden.
                pack.lockImage = Obj("Lock", pack.transform);
                Add<Image>("Icon", pack.lockImage.transform);
                GameObject need = Obj("Need", pack.lockImage.transform);
                need.AddComponent<HorizontalLayoutGroup>();
                pack.needText = Label("NeedText", need.transform);
                pack.needCrownsText = Label("NeedCrowns", need.transform);
                pack.toOpenText = Label("ToOpen", need.transform);
                pack.openFor = Obj("OpenFor", pack.transform, false);
                Label("Label", pack.openFor.transform);
                pack.complitedCheckMark = Obj("CheckMark", pack.transform, false);
                Label("Label", pack.complitedCheckMark.transform);
                // The progress slider gets the usual Unity slider children by name, plus a label.
                pack.slider = Add<Slider>("Progress", pack.transform);
                Obj("Background", pack.slider.transform);
                Obj("Fill Area", pack.slider.transform);
                Obj("Handle Slide Area", pack.slider.transform);
                Label("Label", pack.slider.transform);
            }
        }

        static void Levels()
        {
            Transform canvas = Obj("LevelsCanvas", null).transform;
            SpriteRenderer background = Add<SpriteRenderer>("Background", canvas);
            background.sprite = Art("Images/fon");
            Image path = Add<Image>("Path", canvas);
            path.sprite = Art("Images/Levels/punktir");
            // Grid is made inactive and switched on only at the end, once every LevelsGrid field
            // is set, so its Awake and OnEnable run on a fully wired object.
            GameObject gridObj = Obj("Grid", canvas, false);
            LevelsGrid grid = gridObj.AddComponent<LevelsGrid>();
            grid.lvlPfb = Prefab("Prefabs/Levels/LevelButton");
            grid.background = background;
            grid.path = path;
            // The grid keeps the page buttons' GameObjects rather than their Button components.
            grid.leftBtn = Btn("LeftBtn", canvas, grid.PageDown, "<").gameObject;
            grid.rightBtn = Btn("RightBtn", canvas, grid.PageUp, ">").gameObject;
            Btn("BackBtn", canvas, grid.Back, "Back");
            gridObj.SetActive(true);
        }

        static void Game()
        {
            Transform canvas = Obj("GameCanvas", null).transform;
            LevelController controller = Add<LevelController>("LevelController", canvas);

            // The HUD starts hidden; LevelController.OnLevelData shows it once the level data has
            // arrived.
            UserInterface ui = Add<UserInterface>("HUD", canvas, false);
            controller.ui = ui;
            // Puts a count label under an image child of a booster button and returns that label.
            Text Badge(Button b)
            {
                GameObject badge = Obj("Badge", b.transform);
                badge.AddComponent<Image>();
                return Label("Count", badge.transform);
            }
            // Each booster button calls its LevelController method, which spends one booster from
            // the backpack or opens the shop.
            ui.undoBtn = Btn("UndoBtn", ui.transform, controller.Undo);
            ui.undoText = Badge(ui.undoBtn);
            ui.shuffleBtn = Btn("ShuffleBtn", ui.transform, controller.Shuffle);
            ui.shuffleText = Badge(ui.shuffleBtn);
            ui.reverseSnakeBtn = Btn("ReverseBtn", ui.transform, controller.Reverse);
            ui.reverseText = Badge(ui.reverseSnakeBtn);
            ui.clearCloudsBtn = Btn("ClearCloudsBtn", ui.transform, controller.ClearClouds);
            ui.clearText = Badge(ui.clearCloudsBtn);
            ui.changeBtn = Btn("ChangeBtn", ui.transform, controller.ChangeElements);
            ui.changeText = Badge(ui.changeBtn);
            ui.shopBtn = Btn("ShopBtn", ui.transform, ui.ShowShop, "Shop");
            Btn("ExitBtn", ui.transform, controller.ShowExitWindow, "Exit");
            ui.pointsText = Label("Points", ui.transform);
            ui.turnsText = Label("Turns", ui.transform);
            ui.turnsText.gameObject.AddComponent<Animator>();
            ui.scenes = Obj("Scenes", ui.transform).transform;
            // Four sliders, Bar0 to Bar3, are made for the points bars.
            ui.pointSliders = Enumerable.Range(0, 4).Select(n => Add<Slider>("Bar" + n, ui.transform)).ToArray();
            // The Debug button has no listener of its own. Its children Complete and Next scene
            // call Win and SceneDone directly, without any play.
            ui.DebugBtn = Btn("DebugBtn", ui.transform, null, "Debug").gameObject;
            ui.compliteBtn = Btn("CompliteBtn", ui.DebugBtn.transform, controller.Win, "Complete");
            ui.nextSceneBtn = Btn("NextSceneBtn", ui.DebugBtn.transform, controller.SceneDone, "Next scene");
            ui.undoImg = Art("Images/UI/Boosts/undo");
            ui.undo_2Img = Art("Images/UI/Boosts/undo_2");
            ui.undo_3Img = Art("Images/UI/Boosts/undo_3");
            ui.shuflleImg = Art("Images/UI/Boosts/shuffle");
            ui.shuffle_2Img = Art("Images/UI/Boosts/shuffle_2");
            ui.shuffle_3Img = Art("Images/UI/Boosts/shuffle_3");
            ui.reverseImg = Art("Images/UI/Boosts/reverse");
            ui.reverse_2Img = Art("Images/UI/Boosts/reverse_2");
            ui.reverse_3Img = Art("Images/UI/Boosts/reverse_3");
            ui.clearImg = Art("Images/UI/Boosts/clear");
            ui.clear_2Img = Art("Images/UI/Boosts/clear_2");
            ui.clear_3Img = Art("Images/UI/Boosts/clear_3");
            ui.changeImg = Art("Images/UI/Boosts/change");
            ui.change_2Img = Art("Images/UI/Boosts/change_2");
            ui.change3Img = Art("Images/UI/Boosts/change_3");
            ui.plusImg = Art("Images/UI/plus");
            ui.textImg = Art("Images/UI/badge");

            // The exit window starts hidden and is shown by ShowExitWindow or LevelLost.
            ExitWindow exit = Add<ExitWindow>("ExitWindow", canvas, false);
            exit.gameObject.AddComponent<Animator>();
            exit.wantText = Label("Want", exit.transform);
            // The exit and replay texts are the Text on each button's child 0, the blank label Btn
            // made.
            exit.backText = Btn("ExitBtn", exit.transform, controller.Exit, "").transform.GetChild(0).GetComponent<Text>();
            exit.replayText = Btn("ReplayBtn", exit.transform, controller.Replay, "").transform.GetChild(0).GetComponent<Text>();
            Btn("CloseBtn", exit.transform, exit.Hide, "X");
            controller.exitWindow = exit.gameObject;

            GameObject shopArea = Obj("ShopArea", canvas);
            // Scroll sits on ShopArea, which stays active while the shop inside it starts hidden.
            Scroll scroll = shopArea.AddComponent<Scroll>();
            Shop shop = Add<Shop>("Shop", shopArea.transform, false);
            ui.shop = shop.gameObject;
            shop.productPfb = Prefab("Prefabs/Shop/Product");
            // One Content transform serves as both the shop's scroll and the Scroll's content,
            // through the chained assignment.
            shop.scroll = scroll.content = (RectTransform)Obj("Content", shop.transform).transform;
            shop.backpack = Add<Bagpack>("Backpack", shop.transform);
            // Five labels, Slot0 to Slot4, show the backpack's slots.
            shop.backpack.slotTexts = Enumerable.Range(0, 5).Select(n => Label("Slot" + n, shop.backpack.transform)).ToArray();
            shop.cracksIndicator = Add<Shake>("Money", shop.transform);
            // Closing the shop hides it and also clears Main's isShopOpened flag, so the two stay
            // in step.
            Btn("CloseBtn", shop.transform, () => { shop.gameObject.SetActive(false); Main.Instance.isShopOpened = false; }, "X");

            // The chest list starts hidden; OnLevelData shows it when the user owns any chests.
            ChestController chests = Add<ChestController>("Chests", canvas, false);
            controller.chestController = chests;
            chests.chestBtnPfb = Prefab("Prefabs/Chests/ChestButton");
            chests.content = Obj("Content", chests.transform).transform;
            // The chest list and the shop share one backpack component.
            chests.bagpack = shop.backpack;
        }

        // ---- prefabs ----

        static void RegisterPrefabs()
        {
            // Level and chest buttons are blank-labelled buttons with no listener.
            Player.RegisterPrefab("Prefabs/Levels/LevelButton", () => Btn("LevelButton", null, null, "").gameObject);
            Player.RegisterPrefab("Prefabs/Chests/ChestButton", () => Btn("ChestButton", null, null, "").gameObject);

            Player.RegisterPrefab("Prefabs/MessageWindow", () =>
            {
                MessgeWindow w = Add<MessgeWindow>("MessageWindow", null);
                w.gameObject.AddComponent<Animator>();
                w.captionText = Label("Caption", w.transform);
                w.text = Label("Text", w.transform);
                w.priceText = Label("Price", w.transform);
                w.qustionText = Label("Question", w.transform, "?");
                w.currencyImg = Add<Image>("Currency", w.transform);
                w.currencyImg.sprite = Art("Images/UI/Gem");
                // The OK and close buttons are made without listeners.
                w.okBtn = Btn("OkBtn", w.transform, null, "");
                w.closeBtn = Btn("CloseBtn", w.transform, null, "");
                return w.gameObject;
            });

            Player.RegisterPrefab("Prefabs/ChestScreen", () =>
            {
                ChestScreen s = Add<ChestScreen>("ChestScreen", null);
                s.gameObject.AddComponent<Animator>();
                s.chestImg = Add<Image>("Chest", s.transform);
                s.text = Label("Text", s.transform);
                // The count label sits in CountPanel, which starts hidden.
                s.countText = Label("Count", Obj("CountPanel", s.transform, false).transform);
                // OK hides the chest screen through a persistent listener.
                Btn("OkBtn", s.transform, s.Hide, "OK", true);
                return s.gameObject;
            });

            Player.RegisterPrefab("Prefabs/PrizeScreen/PrizeItem", () =>
            {
                PrizeItem item = Add<PrizeItem>("PrizeItem", null);
                item.icon = Add<Image>("Icon", item.transform);
                item.countText = Label("Count", item.transform);
                return item.gameObject;
            });
            Player.RegisterPrefab("Prefabs/PrizeScreen/PrizeScreen", () =>
            {
                PrizeScreen s = Add<PrizeScreen>("PrizeScreen", null);
                s.caption = Label("Caption", s.transform);
                s.container = Obj("Container", s.transform).transform;
                // The PrizeItem prefab is loaded each time a prize screen is built.
                s.prizeItemPfb = Prefab("Prefabs/PrizeScreen/PrizeItem");
                Btn("OkBtn", s.transform, s.OnClick, "OK", true);
                return s.gameObject;
            });

            Player.RegisterPrefab("Prefabs/Shop/Product", () =>
            {
                ProductItem p = Add<ProductItem>("Product", null);
                p.icon = Add<Image>("Icon", p.transform);
                p.countText = Label("Count", p.transform);
                p.priceText = Label("Price", p.transform);
                p.button = Btn("BuyBtn", p.transform, null, "Buy");
                return p.gameObject;
            });

            Player.RegisterPrefab("Prefabs/PremiumShop", () =>
            {
                GameObject root = Obj("PremiumShop", null);
                PremiumShop shop = Add<PremiumShop>("Panel", root.transform);
                shop.captionText = Label("Caption", shop.transform);
                shop.bestValues = Label("BestValues", shop.transform);
                // Five product buttons fill buttons at id minus one: product 1 lands at index 0
                // and product 5 at index 4.
                shop.buttons = new Transform[5];
                for (int id = 1; id <= 5; id++)
                {
                    Button b = Btn("Product" + id, shop.transform, null, "");
                    ProductHodlder holder = b.gameObject.AddComponent<ProductHodlder>();
                    holder.id = id;
                    // This finds the blank Label at child 0, since the button itself has no Text
                    // and Price and BuyBtn are added after it.
                    holder.textCount = b.GetComponentInChildren<Text>();
                    holder.priceText = Label("Price", b.transform);
                    holder.button = Btn("BuyBtn", b.transform, null, "Buy");
                    shop.buttons[id - 1] = b.transform;
                }
                Btn("CloseBtn", shop.transform, null, "X");
                // The prefab's root is the bare PremiumShop object, and the component sits on its
                // Panel child.
                return root;
            });

            // the field
            Player.RegisterPrefab("Prefabs/Field/Elements/Head", () =>
            {
                GameObject head = Obj("Head", null);
                head.AddComponent<SpriteRenderer>().sprite = Art("Images/Elements/head");
                head.AddComponent<Rotator>();
                return head;
            });
            Player.RegisterPrefab("Prefabs/Field/Elements/Element", () =>
            {
                GameObject go = Obj("Element", null);
                go.AddComponent<SpriteRenderer>();
                // The line and the rotation start disabled. The collider is there for the trigger
                // messages Drag sends.
                go.AddComponent<LineRenderer>().enabled = false;
                go.AddComponent<Collider2D>();
                go.AddComponent<Rotator>().enabled = false;
                Element el = go.AddComponent<Element>();
                // Every flower keeps a reference to the Head prefab.
                el.headPfb = Prefab("Prefabs/Field/Elements/Head");
                return go;
            });
            Player.RegisterPrefab("Prefabs/Field/Background", () =>
            {
                GameObject go = Obj("Background", null);
                go.AddComponent<SpriteRenderer>();
                go.AddComponent<Background>();
                // Glow is child 0 of a field and starts hidden. ClearClouds destroys child 1 of a
                // field, the object placed after it.
                Obj("Glow", go.transform, false).AddComponent<SpriteRenderer>().sprite = Art("Images/Fields/glow");
                return go;
            });
            Player.RegisterPrefab("Prefabs/Field/Cloud", () =>
            {
                GameObject go = Obj("Cloud", null);
                // A plain cloud has no tag and no collider, so Drag reports nothing for it. A
                // thunder cloud and a wall carry a collider and the tags Cloud and Wall.
                go.AddComponent<SpriteRenderer>().sprite = Art("Images/Fields/cloud");
                return go;
            });
            Player.RegisterPrefab("Prefabs/Field/ThunderCloud", () =>
            {
                GameObject go = Obj("ThunderCloud", null);
                go.tag = "Cloud";
                go.AddComponent<SpriteRenderer>().sprite = Art("Images/Fields/thunder_cloud");
                go.AddComponent<Collider2D>();
                return go;
            });
            Player.RegisterPrefab("Prefabs/Field/Wall", () =>
            {
                GameObject go = Obj("Wall", null);
                go.tag = "Wall";
                go.AddComponent<SpriteRenderer>().sprite = Art("Images/Fields/wall");
                go.AddComponent<Collider2D>();
                return go;
            });
            Player.RegisterPrefab("Prefabs/Field/FieldRoot", () =>
            {
                GameObject root = Obj("FieldRoot", null);
                // The Field component sits on a child of FieldRoot, and LevelController destroys
                // currentField's parent, so the whole root goes, with its elements and
                // backgrounds.
                Field field = Add<Field>("Field", root.transform);
                field.elementsRoot = Obj("Elements", field.transform).transform;
                field.backgroundsRoot = Obj("Backgrounds", field.transform).transform;
                field.elementPfb = Prefab("Prefabs/Field/Elements/Element");
                field.backgroundPfb = Prefab("Prefabs/Field/Background");
                field.cloudPfb = Prefab("Prefabs/Field/Cloud");
                field.thunderCloudPfb = Prefab("Prefabs/Field/ThunderCloud");
                field.wallPfb = Prefab("Prefabs/Field/Wall");
                return root;
            });
        }
    }
}
