/*
 * Persistent singleton holding the global state the scene scripts share: language, server URL,
 * current pack, level and page, and the list of level scenes. Start creates the Model and picks up
 * the network component; Update polls until the Model reports everything loaded, then initialises
 * the user and loads MainMenu once, using GameOver as the flag, and ResetState disposes and
 * recreates the Model with that flag set so the same sequence runs again. It also steps through
 * level scenes by building a field prefab for each, runs delayed callbacks for UI animations, and
 * handles purchases by granting crystals and chests and showing a result screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Bridalin.Model;
using Bridalin.Model.UserData;
using Bridalin.Model.UserData.Chests;
using static Bridalin.Model.UserData.Items.Inventory;
using Bridalin.Utils;
using MiniJSON;
using UnityEngine;
using UnityEngine.SceneManagement;

public class Main : MonoBehaviour
{
	/// <summary>
	/// Set in Awake by the first instance; later copies destroy their own GameObject.
	/// </summary>
	public static Main Instance { get; private set; }

    public Translations.LANG Lang = Translations.LANG.en;

    public List<string> levelScenes = new List<string>();
    public int currentScene = -1;
    public int currentLevel = 0;
    public int currentPack = 0;
    public Scene currentSceneObject;
    public string serverUrl = "https://levels.example/sf_lvleditor/php/";
    public bool isDebug = false;
    public string AppVersion = "1.0";
    public string tokenString = string.Empty;
    public bool Test = false;
    public bool GameOver = true;

    public enum Page { Packs, Levels, Game }
    public Page currentPage = Page.Packs;
    public bool openChest = false;

    public string chestsJSTR;
    public string scoresJSTR;

    public bool isChestsOpened = false;
    public bool isShopOpened = false;

    public BridalinNetwork pelnozaNetwork;
    public string user_id;

    public Tutor tutor;

    void Awake()
    {
        //Если экземляр объекта не существует
        if (Instance == null)
        {
            //то в качестве экземпляра ресурса выступает текущий объект
            Instance = this;
            //При смене сцены объект не будет уничтожаться
        }
        else
        {
            //В противном случае уничтожаем текущий объект
            Destroy(gameObject);
        }

        // Keeps this object across scene loads, so fields such as currentPack and currentLevel
        // survive the switches between MainMenu, the level list and Game.
        DontDestroyOnLoad(this);
    }

    public void ResetState() {
        Model.Instance.Dispose();
        GameOver = true;
        // GameOver is set before the new Model is built so Update reinitialises the user and
        // reloads MainMenu once that Model reports AllLoaded.
        new Model(this, serverUrl);
    }

    // Use this for initialization
    void Start()
    {

        Debug.Log("SystemLanguage: " + Application.systemLanguage);

        // Maps the system language to English or Russian; languages not listed leave Lang at its
        // current value.
        switch (Application.systemLanguage) {
            case SystemLanguage.Arabic: Lang = Translations.LANG.en; break;
            case SystemLanguage.Catalan: Lang = Translations.LANG.en; break;
            case SystemLanguage.Chinese: Lang = Translations.LANG.en; break;
            case SystemLanguage.English: Lang = Translations.LANG.en; break;
            case SystemLanguage.French: Lang = Translations.LANG.en; break;
            case SystemLanguage.German: Lang = Translations.LANG.en; break;
            case SystemLanguage.Italian: Lang = Translations.LANG.en; break;
            case SystemLanguage.Japanese: Lang = Translations.LANG.en; break;
            case SystemLanguage.Korean: Lang = Translations.LANG.en; break;
            case SystemLanguage.Portuguese: Lang = Translations.LANG.en; break;
            case SystemLanguage.Russian: Lang = Translations.LANG.ru; break;
            case SystemLanguage.Spanish: Lang = Translations.LANG.en; break;
            case SystemLanguage.Thai: Lang = Translations.LANG.en; break;
            case SystemLanguage.Turkish: Lang = Translations.LANG.ru; break;
            case SystemLanguage.Ukrainian: Lang = Translations.LANG.ru; break;
            case SystemLanguage.ChineseSimplified: Lang = Translations.LANG.en; break;
            case SystemLanguage.ChineseTraditional: Lang = Translations.LANG.en; break;
            case SystemLanguage.Unknown: Lang = Translations.LANG.en; break;
        }
        // Must run before the Model is constructed below, because the Model receives serverUrl at
        // construction.
        if (Test)
        {
            Lang = Translations.LANG.en;
            serverUrl = "https://levels.example/sf_lvleditor_test/php/";
        }
        user_id = "1234567812345";
        Lang = Translations.LANG.en;
        // The tutor's parent stays hidden until StartGame shows it after loading finishes.
        tutor.transform.parent.gameObject.SetActive(false);
        Translations.setLang(Lang);
        new Model(this, serverUrl);
        pelnozaNetwork = GetComponent<BridalinNetwork>();

        tutor.gameObject.SetActive(false);

        user_id = Model.Instance.userKey;
        Debug.Log("UserId: " + user_id);
    }

    void Update() {
        // GameOver is true from the start, so the first frame with everything loaded triggers
        // this; clearing it at once keeps it from running again.
        if (GameOver && Model.Instance.AllLoaded()) {
            GameOver = false;
            Model.Instance.InitUser(new UserData());
            StartGame();
        }
    }

    void StartGame() {
        SceneManager.LoadScene("MainMenu");
        var dict = pelnozaNetwork.getDeviceInfo();
        // The indexer throws if getDeviceInfo returns no "os" or "model" key.
        var os = dict["os"];
        var model = dict["model"];
        var data = "{\"win\": \"" + os + "\", \"type\":\"" + model + "\"}";
        Debug.Log(data);
        Main.Instance.pelnozaNetwork.SendStat(DZEventType.GameLoaded, data);
        tutor.transform.parent.gameObject.SetActive(true);
    }

    public void NextScene()
    {
        tutor.StopHand();
        currentPage = Page.Game;
        // The static element and background registries of the previous scene are emptied before
        // the index moves on, even when no further scene exists.
        Background.backgrounds.Clear();
        Element.elements.Clear();
        currentScene++;
        // Past the last scene nothing is built and currentScene stays one beyond the end.
        if (currentScene >= levelScenes.Count)
        {
            return;
        }
        currentSceneObject.fromJson(levelScenes[currentScene]);
        GameObject fieldPrefab = (GameObject)Resources.Load("Prefabs/Field/FieldRoot", typeof(GameObject));
        GameObject go = UnityEngine.Object.Instantiate(fieldPrefab);
        // The field prefab's first child holds the Field component that LevelController works on.
        LevelController.Instance.currentField = go.transform.GetChild(0).GetComponent<Field>();
    }

    public void Replay()
    {
        // Starting at -1 makes NextScene's increment land on scene 0.
        currentScene = -1;
        NextScene();
    }

    public void Clear()
    {
        Background.backgrounds.Clear();
        Element.elements.Clear();
        currentScene = -1;
        levelScenes.Clear();
        currentSceneObject.Reset();
    }

    public void WaitForAnimation(float time, Action action)
    {
        // The coroutine belongs to this persistent object, so the callback still runs after scene
        // loads and is not cancelled by StopAllCoroutines on other scripts.
        StartCoroutine(wait(time, action));
    }

    IEnumerator wait(float time, Action action) {
        yield return new WaitForSeconds(time);
        if(action != null) {
            action();
        }
    }

    public void setDebug() {
        isDebug = true;
    }

    public void BuyCallback(string data)
    {
        print("data from facebook: " + data);
        // Expects payment_id, amount and currency keys; the product comes from PremiumShop.buyId,
        // which must be set before this callback and is reset to -1 afterwards.
        Dictionary<string, object> dict =  Json.Deserialize(data) as Dictionary<string, object>;
        var payment_id = dict["payment_id"].ToString();
        var amount = float.Parse(dict["amount"].ToString());
        var currency = (string)dict["currency"];
        BuyProduct(PremiumShop.buyId);
        print(payment_id + " " + amount + " " + currency);
        PremiumShop.buyId = -1;
    }

    public void BuyProduct(int id) {
        SoundManager.Instance.PlaySound(SoundType.buy, false);
        var data = "{\"type\":\"" + id + "\"}";
        Debug.Log(data);
        Main.Instance.pelnozaNetwork.SendStat(DZEventType.BuySuccess, data);
        // Product ids start at 1, so id 1 reads products[0].
        int cristalsCount = PremiumShop.products[id - 1].count;
        Model.Instance.User.Inventory.AddItem(Stats.Cristals, cristalsCount);
        int chestType = -1;
        Debug.Log("id: " + id);
        // Only ids 3, 4 and 5 grant a chest as well as crystals.
        if (id == 3)    chestType = 12;
        if (id == 4)    chestType = 14;
        if (id == 5)    chestType = 17;

        if (chestType > 0) {
            Model.Instance.User.UserChests.AddChest(chestType);
        }

        // Refreshes the chest list only when a ChestController exists in the loaded scene.
        ChestController cc = FindObjectOfType<ChestController>();
        if (cc != null) {
            cc.SetupScroll();
        }

        GameObject chestScreenRef = Resources.Load("Prefabs/ChestScreen", typeof(GameObject)) as GameObject;
        GameObject chestScreen = Instantiate(chestScreenRef);
        // Placed under the same parent as the tutor.
        chestScreen.transform.SetParent(tutor.transform.parent, false);
        Sprite spr = Resources.Load("Images/UI/Gem", typeof(Sprite)) as Sprite;
        chestScreen.GetComponent<ChestScreen>().Setup(spr, "Purchase successfull", cristalsCount, 1.5f);
    }

    public void ShowPrizeScreen(List<KeyValuePair<int, int>> dic) {
        GameObject prizeScreenRef = Resources.Load("Prefabs/PrizeScreen/PrizeScreen") as GameObject;
        GameObject prizeScreen = Instantiate(prizeScreenRef);
        prizeScreen.GetComponent<PrizeScreen>().Setup(dic);
        prizeScreen.transform.SetParent(tutor.transform.parent, false);
    }
}
