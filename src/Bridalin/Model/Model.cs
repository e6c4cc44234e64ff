/*
 * Model is a process-wide singleton that connects the game to a PHP backend through Unity WWW
 * coroutines, all hosted on the parent MonoBehaviour. The constructor parses static data, requests
 * translations, resolves a persistent user key and starts GetData. GetData sends eight GET
 * requests, and each one stores its raw JSON reply and sets a matching loaded flag. Once AllLoaded
 * reports true, InitUser parses those stored strings into UserData and static prices. Write
 * methods post single changes keyed by userKey. Any failed request logs the error and switches to
 * a no-connection scene instead of calling back.
 */
using Bridalin.Model.StaticData;
using Bridalin.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Net.Security;
using System.Security.Cryptography;
using Bridalin.Model.UserData.Levels;
using Bridalin.Model.UserData.Items;
using Bridalin.Model.ORM;
using Bridalin.Model.StaticData.Items;

namespace Bridalin.Model
{
    public class Model : IDisposable
    {
        /// <summary>
        /// Facebook id that WriteUser sends only when it is non-empty; it starts empty, so a fresh
        /// user posts no fbId field.
        /// </summary>
        private string _fbId = string.Empty;

        /// <summary>
        /// Sent as userName by WriteUser only when it is not empty.
        /// </summary>
        public string UserName = string.Empty; 

        /// <summary>
        /// The integer values are posted as other_id by WriteOtherData.
        /// </summary>
        public enum OtherDataId
        {
            UserId = 1,
            LevelsInRow = 2,
            LevelStarted = 3
        }
        public string mServerURL = "https://s.gameserver.example/sf/php/";

        /// <summary>
        /// Set to true only when CheckConnection's request succeeds; after the constructor, nothing
        /// here sets it back to false.
        /// </summary>
        public bool internetConnection;
        /// <summary>
        /// Identifies the user on every request; GetUserKey sets it from PlayerPrefs or from a new
        /// GenerateUserKey value.
        /// </summary>
        public string userKey;

        /// <summary>
        /// Each flag is set by the matching Get method's response callback and is never cleared
        /// here; AllLoaded combines eight of them.
        /// </summary>
        public bool levelsLoaded;
        public bool packsLoaded;
        public bool itemsLoaded;
        public bool settingsLoaded;
        public bool otherDataLoaded;
        public bool backpackLoaded;
        public bool chestsLoaded;
        public bool userChestsLoaded;
        public bool pricesLoaded;
        public bool allLoaded;

        /// <summary>
        /// Raw JSON replies kept as received until InitUser parses them; a later reply for the same
        /// category replaces the string.
        /// </summary>
        private string settingsStr;
        private string levelsStr;
        private string packsStr;
        private string itemsStr;
        private string otherDataStr;
        private string backpackStr;
        private string chestsStr;
        private string userChestsStr;
        private string pricesStr;

        /// <summary>
        /// Hosts every coroutine this class starts, so requests stop if this behaviour is destroyed
        /// or its GameObject is deactivated.
        /// </summary>
        private MonoBehaviour mParent;

        private Bridalin.Model.UserData.UserData pUser;
        public Bridalin.Model.UserData.UserData User { get { return pUser; } }

        /// <summary>
        /// Set by the first constructor call and cleared by Dispose; while it is set, later
        /// constructors skip all setup.
        /// </summary>
        private static Model sInstance;

        public Bridalin.Model.StaticData.StaticData StaticData { get; private set; }

        /// <summary>
        /// ParseBonuses replaces this list as a whole rather than appending to it.
        /// </summary>
        public List<Bonus> bonuses = new List<Bonus>();

        public Model(MonoBehaviour parent, string serverURL)
        {
            // Only the first Model becomes the instance and runs setup; a second one built before
            // Dispose is left with no parent and no data.
            if (sInstance == null)
            {
                sInstance = this;

                mServerURL = "https://s.gameserver.example/sf/php/";
                // Main.Instance.Test picks the test backend path, and every request URL below is
                // built from mServerURL.
                if (Main.Instance.Test)
                {
                    mServerURL = "https://s.gameserver.example/sf_test/php/";
                }
                mParent = parent;

                internetConnection = false;
                StaticData = new Bridalin.Model.StaticData.StaticData();
                StaticData.Parse();

                // The translations request runs in parallel with the user requests and sets no
                // loaded flag, so AllLoaded does not wait for it.
                parent.StartCoroutine(SendGetData(mServerURL + "lang/" + Translations.Lang + ".json",
                (string wwwText) => {
                    Utils.Translations.ParseString(wwwText);
                }));
                

                // GetUserKey sets userKey synchronously before GetData builds its URLs. GetData
                // also runs again after each WriteUser reply and after the stored-key connection
                // check, so a category may be fetched several times, each reply overwriting the
                // last.
                GetUserKey();
                GetData();
            }
        }

        public string UserFBId
        {
            get {
                return _fbId;
            }
            set {
                _fbId = value; 
            }
        }

        /// <summary>
        /// Only clears the singleton so that a new Model can run its setup; requests already
        /// started are not stopped.
        /// </summary>
        public void Dispose()
        {
            Debug.Log("Dispose");
            sInstance = null;
        }

        public static Model Instance {
            get
            {
                return Model.sInstance;
            }
            set
            {
                Model.sInstance = value;
            }
        }

        public void GetUserInfo()
        {
        }

        public void GetUserKey() {
            // A key missing from PlayerPrefs means a first run: a new key is generated and saved,
            // and the user record is posted only after the server answers the connection check.
            // With a stored key, CheckKey and WriteUser each post the record at once, and GetData
            // runs again after the connection check succeeds.
            if (!PlayerPrefs.HasKey("userKey"))
            {
                userKey = GenerateUserKey();
                mParent.StartCoroutine(CheckConnection(()=> {
                    CheckKey();
                }));

                
            }
            else
            {
                userKey = PlayerPrefs.GetString("userKey");
                CheckKey();
                WriteUser();
                mParent.StartCoroutine(CheckConnection(GetData));
                
                
            }
        }

        /// <summary>
        /// Builds the key from a random non-negative int followed directly by the current Unix
        /// timestamp, with no separator, and saves it under userKey before returning. Masking with
        /// Int32.MaxValue clears the sign bit: bytes that form -5 give 2147483643, so the prefix is
        /// 1 to 10 digits long.
        /// </summary>
        public string GenerateUserKey()
        {
            byte[] rndBytes = new byte[4];
            RandomNumberGenerator rng = new RNGCryptoServiceProvider();
            rng.GetBytes(rndBytes);
            int rnd = BitConverter.ToInt32(rndBytes, 0) & Int32.MaxValue;
            string key = rnd.ToString() + UnixTime.Timestamp(System.DateTime.Now).ToString();
            PlayerPrefs.SetString("userKey", key);
            return key;
        }

        /// <summary>
        /// Registers the user through WriteUser, whose reply triggers a fresh GetData.
        /// </summary>
        private void CheckKey()
        {
            WriteUser();
        }


        /// <summary>
        /// Probes the backend with one GET. On failure it loads scene index 1 and skips pAction; on
        /// success it sets internetConnection and runs pAction.
        /// </summary>
        public IEnumerator CheckConnection(Action pAction = null)
        {

            string checkStr = mServerURL + "/dbmanagement/get_ip.php";

            WWW www = new WWW(checkStr);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Error downloading: " + www.error);
                SceneManager.LoadScene(1);
            }
            else
            {
                internetConnection = true;
                if (pAction != null)
                {
                    pAction();
                }
            }

        }

        /// <summary>
        /// On a WWW error the callback is skipped and the NoConnection scene loads, so the caller's
        /// loaded flag stays false and AllLoaded cannot become true.
        /// </summary>
        IEnumerator SendGetData(string link, System.Action<string> pAction = null)
        {
            WWW www = new WWW(link);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Error downloading: " + www.error + " url:" + www.url);
                SceneManager.LoadScene("NoConnection");
                
            }
            else
            {
                if (pAction != null)
                {
                    pAction(www.text);
                }

            }
        }

        /// <summary>
        /// Each dictionary entry becomes one form field. Error handling matches SendGetData, and
        /// the response text is logged before the callback runs.
        /// </summary>
        IEnumerator SendPostData(string link, Dictionary<string, string> dic, System.Action<string> pAction = null)
        {

            WWWForm wwwForm = new WWWForm();
            foreach (string key in dic.Keys) {
                wwwForm.AddField(key, dic[key]);
            }

            WWW www = new WWW(link, wwwForm);
            yield return www;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.Log("Error downloading: " + www.error);
                SceneManager.LoadScene("NoConnection");
            }
            else
            {
                Debug.Log(www.text);
                if (pAction != null)
                {
                    pAction(www.text);
                }
            }
        }

        public void GetLevels()
        {
            // Like the other Get methods, this stores the raw reply and sets its flag; parsing
            // waits for InitUser.
            string url = mServerURL + "/dbmanagement/get_levels.php?user_id=" + userKey;
            mParent.StartCoroutine(SendGetData(url,(string str)=> {
                levelsLoaded = true;
                levelsStr = str;
            }));
        }

        public void GetItems()
        {
            string url = mServerURL + "/dbmanagement/get_items.php?user_id=" + userKey;
            mParent.StartCoroutine(SendGetData(url, (string str) =>
            {
                itemsLoaded = true;
                itemsStr = str;
            }));
        }

        public void GetBackpack()
        {
            string url = mServerURL + "/dbmanagement/get_backpack.php?user_id=" + userKey;
            mParent.StartCoroutine(SendGetData(url, (string str) =>
            {
                backpackLoaded = true;
                backpackStr = str;
            }));
        }

        public void GetChests()
        {
            // Requested without user_id, unlike the per-user categories; prices are fetched the
            // same way.
            string url = mServerURL + "/dbmanagement/get_chests.php";
            Debug.Log(url);
            mParent.StartCoroutine(SendGetData(url, (string str) =>
            {
                chestsLoaded = true;
                chestsStr = str;
            }));
        }

        public void GetUserChests()
        {
            string url = mServerURL + "/dbmanagement/get_userchests.php?user_id=" + userKey;
            mParent.StartCoroutine(SendGetData(url, (string str) =>
            {
                userChestsLoaded = true;
                userChestsStr = str;
            }));
        }


        public void GetPacks()
        {
            string url = mServerURL + "/dbmanagement/get_packs.php?user_id=" + userKey;
            mParent.StartCoroutine(SendGetData(url, (string str) =>
            {
                packsLoaded = true;
                packsStr = str;
            }));
        }

        public void GetSettings()
        {
            string url = mServerURL + "/dbmanagement/get_settings.php?user_id=" + userKey;
            mParent.StartCoroutine(SendGetData(url, (string str) =>
            {
                settingsLoaded = true;
                settingsStr = str;
            }));
        }

        public void GetOtherData()
        {
            // GetData does not start this request, AllLoaded does not check its flag, and InitUser
            // does not parse otherDataStr.
            string url = mServerURL + "/dbmanagement/get_other.php?user_id=" + userKey;
            mParent.StartCoroutine(SendGetData(url, (string str) =>
            {
                otherDataLoaded = true;
                otherDataStr = str;
            }));
        }

        public void GetLevelData(int num, Action<string> onComplete)
        {
            // Passes the raw level text straight to onComplete without storing it or setting any
            // flag.
            string url = mServerURL + "/dbmanagement/get_level_data.php?num=" + num;
            Debug.Log(url);
            mParent.StartCoroutine(SendGetData(url, (string str) =>
            {
                if (onComplete != null)
                {
                    onComplete(str);
                }
            }));
        }

        public void GetScores(Action<string> onComplete)
        {
            string url = mServerURL + "/dbmanagement/get_scores.php?user_id=" + userKey;
            Debug.Log(url);
            onComplete( "{\"scores\":[]}" );
        }

        public void GetPrices()
        {
            string url = mServerURL + "/dbmanagement/get_prices.php";
            Debug.Log(url);
            mParent.StartCoroutine(SendGetData(url, (string str) =>
            {
                pricesLoaded = true;
                pricesStr = str;
            }));
        }

        /// <summary>
        /// Starts eight requests at once; replies arrive in any order, so callers poll AllLoaded
        /// rather than relying on a sequence.
        /// </summary>
        public void GetData()
        {
            GetPrices();
            GetLevels();
            GetItems();
            GetBackpack();
            GetChests();
            GetUserChests();
            GetPacks();
            GetSettings();
        }

        public bool AllLoaded()
        {
            // Requires all eight GetData categories; otherDataLoaded and the translations request
            // are not included.
            return levelsLoaded && packsLoaded && settingsLoaded && itemsLoaded && backpackLoaded && chestsLoaded && pricesLoaded && userChestsLoaded;
        }


        public void WriteLevel(Bridalin.Model.UserData.Levels.Level pLevel, bool pUpdate)
        {
            string url = mServerURL + "/dbmanagement/write_level.php";
            Debug.Log(url);
            // Packs the level into one id as PackId * 1000 + Id, so pack 3 level 7 posts 3007, and
            // InitUser subtracts PackId * 1000 to recover 7. Level ids must stay below 1000 for
            // combined ids to stay unique. The update field is posted as True or False.
            int levId = pLevel.Id + pLevel.PackId * 1000;
            mParent.StartCoroutine(SendPostData(url, new Dictionary<string,string>() {
                {"level_id", levId.ToString()},
                {"pack_id", pLevel.PackId.ToString()},
                {"score", pLevel.Points.ToString() },
                {"stars", pLevel.Crowns.ToString() },
                {"cur_bonus", pLevel.Cur_Bonus.ToString() },
                {"n_try", pLevel.N_Try.ToString() },
                {"user_id", userKey },
                {"update",pUpdate.ToString()}
            }));
        }

        public void WritePack(Bridalin.Model.UserData.Levels.Pack pPack)
        {
            string url = mServerURL + "/dbmanagement/write_pack.php";
            // bought is always posted as 1, so this call only records a purchase.
            mParent.StartCoroutine(SendPostData(url, new Dictionary<string, string>() {
                {"pack_id", pPack.Id.ToString()},
                {"bought", Convert.ToInt32(true).ToString() },
                {"user_id", userKey }
            }));
        }

        /// <summary>
        /// Posts each of the four settings as a separate request, all started together, with
        /// settings_id 0 to 3 and active as 0 or 1.
        /// </summary>
        public void WriteSettings(Bridalin.Model.UserData.Settings pSettings)
        {
            string url = mServerURL + "/dbmanagement/set_settings.php";
            Settings[] settings = new Settings[4];
            settings[0] = new Settings() { Id = Settings.Setting.Music, Active = pSettings.Music };
            settings[1] = new Settings() { Id = Settings.Setting.Sound, Active = pSettings.Sound };
            settings[2] = new Settings() { Id = Settings.Setting.Vibro, Active = pSettings.Vibro };
            settings[3] = new Settings() { Id = Settings.Setting.Shoot, Active = pSettings.Shoot };

            foreach (Settings setting in settings)
            {
                mParent.StartCoroutine(SendPostData(url, new Dictionary<string, string>() {
                    {"settings_id", ((int)setting.Id).ToString()},
                    {"active", Convert.ToInt32(setting.Active).ToString() },
                    {"user_id", userKey }
                }));
            }
        }

        public void WriteItem(Bridalin.Model.UserData.Items.Item pItem, bool pUpdate = true)
        {
            // update travels in the query string as True or False, while the item fields go in the
            // form body.
            string url = mServerURL + "/dbmanagement/write_item.php?update="+ pUpdate;
            mParent.StartCoroutine(SendPostData(url, new Dictionary<string, string>() {
                {"item_id", pItem.Id.ToString()},
                {"item_count", pItem.Count.ToString()},
                {"item_time", pItem.Time.ToString()},
                {"user_id", userKey }
            }));
        }

        public void WriteOtherData(OtherDataId pOther, string pValue)
        {
            string url = mServerURL + "/dbmanagement/write_other.php";
            mParent.StartCoroutine(SendPostData(url, new Dictionary<string, string>() {
                {"other_id", ((int)pOther).ToString()},
                {"value", pValue},
                {"user_id", userKey }
            }));
        }
        /// <summary>
        /// The integer overload posts the decimal string through the string version.
        /// </summary>
        public void WriteOtherData(OtherDataId pOther, int pValue) { WriteOtherData(pOther, pValue.ToString()); }

        public void WriteUser()
        {
            string url = mServerURL + "/dbmanagement/write_user.php";

            Dictionary<string, string> dict = new Dictionary<string, string>() {
                    {"user_id", userKey },
                    {"device_id", SystemInfo.deviceUniqueIdentifier },
                    {"deviceToken", Main.Instance.tokenString }
            };
            // Optional fields are added only when set, so the server receives them only once a
            // Facebook id or name is known.
            if (_fbId != string.Empty) {
                dict.Add("fbId", _fbId);
            }
            if (UserName != string.Empty) {
                dict.Add("userName", UserName); 
            }

            // Every successful user write fetches all GetData categories again, overwriting the
            // stored strings as the replies arrive.
            mParent.StartCoroutine(SendPostData(url, dict,
            (string str) =>
            {
                GetData();
            }));
        }

        public void WriteSlot(int slot, Bridalin.Model.UserData.Items.Item pItem, bool pUpdate = true)
        {
            string url = mServerURL + "/dbmanagement/write_slot.php?update=" + pUpdate;
            Debug.Log(url);
            // A null item posts an empty slot as item_id -1 with count 0.
            if (pItem == null)
            {
                pItem = new Bridalin.Model.UserData.Items.Item(-1, 0, 0);
            }
            mParent.StartCoroutine(SendPostData(url, new Dictionary<string, string>() {
                {"slot_id", slot.ToString()},
                {"item_id", pItem.Id.ToString()},
                {"item_count", pItem.Count.ToString()},
                {"user_id", userKey }
            }));
        }

        public void WriteUserChest(UserChest chest, bool pUpdate = false)
        {

            string url = mServerURL + "/dbmanagement/write_userchest.php?update=" + pUpdate;
            Debug.Log("WriteUserChest: " + chest.Id + " chest_id: " + chest.Chest.Id.ToString() + " count: " + chest.Count.ToString() + " n_opens: " + chest.Opens.ToString());
            mParent.StartCoroutine(SendPostData(url, new Dictionary<string, string>() {
                {"id", chest.Id.ToString()},
                {"chest_id", chest.Chest.Id.ToString()},
                {"count", chest.Count.ToString()},
                {"n_open", chest.Opens.ToString()},
                {"user_id", userKey },
                {"drops", chest.dropsToJson()}

            },
            (string s)=>
            {
                // The reply is the new row id, possibly followed by markup: "57<br>" yields 57.
                // The text is cut only when '<' comes after the first character. Any text that is
                // not an integer makes int.Parse throw inside the callback, and chest.Id stays
                // unchanged.
                int resIndex = s.IndexOf('<');
                string res = s;
                if (resIndex > 0)
                {
                    res = s.Substring(0, resIndex);
                }
                Debug.Log("s: "+s+"res: "+res);
                chest.Id = int.Parse(res);
                Debug.Log("ChestId: " + chest.Id);
            }));
        }


        /// <summary>
        /// Must run only after AllLoaded is true, because each section deserializes a stored reply
        /// and indexes its top-level key directly. A missing reply or key throws and skips every
        /// later section. The sections run in order: settings, items, backpack, chests, user
        /// chests, packs with levels, then prices.
        /// </summary>
        public void InitUser(Bridalin.Model.UserData.UserData sUser)
        {
            this.pUser = sUser;

            Dictionary<string, object> dict;
            List<object> arr;

            dict = MiniJSON.Json.Deserialize(settingsStr) as Dictionary<string, object>;
            arr = dict["settings"] as List<object>;
            Debug.Log(settingsStr);
            foreach (Dictionary<string, object> sett in arr)
            {
                // Setting ids outside the four enum values fall through the switch and change
                // nothing; active is read as an integer, with any nonzero value meaning true.
                Settings.Setting key = (Settings.Setting)int.Parse(sett["setting_id"].ToString());
                switch (key)
                {
                    case Settings.Setting.Music: pUser.Settings.Music = Convert.ToBoolean(int.Parse(sett["active"].ToString())); break;
                    case Settings.Setting.Sound: pUser.Settings.Sound = Convert.ToBoolean(int.Parse(sett["active"].ToString())); break;
                    case Settings.Setting.Vibro: pUser.Settings.Vibro = Convert.ToBoolean(int.Parse(sett["active"].ToString())); break;
                    case Settings.Setting.Shoot: pUser.Settings.Shoot = Convert.ToBoolean(int.Parse(sett["active"].ToString())); break;
                }
            }
            // Shoot is stored on the user but is not pushed to SoundManager.
            SoundManager.Instance.SoundOn = pUser.Settings.Sound;
            SoundManager.Instance.MusicOn = pUser.Settings.Music;
            SoundManager.Instance.VibroOn = pUser.Settings.Vibro;

            //itemsStr
            dict = MiniJSON.Json.Deserialize(itemsStr) as Dictionary<string, object>;
            arr = dict["items"] as List<object>;
            Dictionary<int, Bridalin.Model.UserData.Items.Item> items = new Dictionary<int, Bridalin.Model.UserData.Items.Item>();
            foreach (Dictionary<string, object> item in arr)
            {
                int id = int.Parse(item["item_id"].ToString());
                int count = int.Parse(item["item_count"].ToString());
                // Parsed as int and then widened to long, so an item_time above Int32.MaxValue
                // throws.
                long time = int.Parse(item["item_time"].ToString());

                Bridalin.Model.UserData.Items.Item lItem = new Bridalin.Model.UserData.Items.Item(id, count, time);
                // A repeated item_id throws from Add.
                items.Add(id, lItem);
            }
            pUser.Inventory.Fill(items);
            pUser.Inventory.UpdateTimedItems();

            //backpackStr
            dict = MiniJSON.Json.Deserialize(backpackStr) as Dictionary<string, object>;
            arr = dict["backpack"] as List<object>;
            Dictionary<int, Bridalin.Model.UserData.Items.Item> slots = new Dictionary<int, Bridalin.Model.UserData.Items.Item>();
            foreach (Dictionary<string, object> slot in arr)
            {
                int slot_id = int.Parse(slot["slot_id"].ToString());
                int item_id = int.Parse(slot["item_id"].ToString());
                int item_count = int.Parse(slot["item_count"].ToString());

                Bridalin.Model.UserData.Items.Item lItem = new Bridalin.Model.UserData.Items.Item(item_id, item_count, 0);
                slots.Add(slot_id, lItem);
            }
            List<Bridalin.Model.UserData.Items.Item> lItems = new List<Bridalin.Model.UserData.Items.Item>();
            // Slots are read by index 0 to Count - 1, so slot ids must be exactly 0..n-1. For
            // example, ids {0, 1, 3} give Count 3, and slots[2] throws; the list order follows the
            // slot id.
            for (int i = 0; i < slots.Count; i++)
            {
                lItems.Add(slots[i]);
            }
            pUser.Backpack.Fill(lItems);

            pUser.Chests.ParseChests(chestsStr);

            pUser.UserChests.ParseChests(userChestsStr);


            Debug.Log(packsStr);
            dict = MiniJSON.Json.Deserialize(packsStr) as Dictionary<string, object>;
            arr = dict["packs"] as List<object>;
            Dictionary<int, ORM.Pack> packs = new Dictionary<int, ORM.Pack>();
            foreach (Dictionary<string, object> pack in arr)
            {
                ORM.Pack lPack = new ORM.Pack();
                lPack.Id = int.Parse(pack["pack_id"].ToString());
                lPack.Bought = Convert.ToBoolean(int.Parse(pack["bought"].ToString()));
                packs.Add(lPack.Id, lPack);
            }

            dict = MiniJSON.Json.Deserialize(levelsStr) as Dictionary<string, object>;
            arr = dict["levels"] as List<object>;
            Dictionary<int, ORM.Level> levels = new Dictionary<int, ORM.Level>();
            foreach (Dictionary<string, object> level in arr)
            {
                ORM.Level lLevel = new ORM.Level();
                lLevel.Id = int.Parse(level["level_id"].ToString());
                lLevel.PackId = int.Parse(level["pack_id"].ToString());
                lLevel.Score = int.Parse(level["score"].ToString());
                lLevel.Stars = int.Parse(level["stars"].ToString());
                lLevel.Cur_Bonus = int.Parse(level["cur_bonus"].ToString());
                lLevel.N_Try = int.Parse(level["n_try"].ToString());

                levels.Add(lLevel.Id, lLevel);
            }

            // Only bought packs reach the user; levels of unbought packs are parsed but dropped.
            foreach (KeyValuePair<int, ORM.Pack> pack in packs)
            {
                ORM.Pack lPack = pack.Value;
                if (lPack.Bought)
                {
                    // Each level keeps its combined id as the key but is built with the level
                    // number restored, so level_id 3007 in pack 3 becomes level 7.
                    Dictionary<int, Bridalin.Model.UserData.Levels.Level> levs =
                        levels.Where(level => level.Value.PackId == lPack.Id)
                        .ToDictionary(p => p.Key, p => new Bridalin.Model.UserData.Levels.Level(p.Value.Id- p.Value.PackId * 1000,
                        p.Value.PackId,
                        p.Value.Score,
                        p.Value.Stars,
                        p.Value.Cur_Bonus,
                        p.Value.N_Try));

                    List<Bridalin.Model.UserData.Levels.Level> lLevels = levs.Values.ToList();
                    pUser.Packs.LoadPack(new Bridalin.Model.UserData.Levels.Pack(lPack.Id,lLevels));
                }
                
            }
            // Prices are parsed last, only after every user section has succeeded.
            StaticData.ParsePrices(pricesStr);
        }

        public void ResetState()
        {
            string url = mServerURL + "/dbmanagement/reset_state.php?user_id="+ userKey;
            Debug.Log(url);
            // PlayerPrefs, including the stored userKey, are wiped before the request. The
            // in-memory userKey still names the account being reset, and the next start generates
            // a new key.
            PlayerPrefs.DeleteAll();
            mParent.StartCoroutine(SendGetData(url,(string str)=> {
                // Scene 0 reloads and Main resets only after the server replies.
                SceneManager.LoadScene(0);
                Main.Instance.ResetState();
            }));
        }

        public void SendStat(Dictionary<string, string> dic, System.Action<string> pAction = null)
        {
            // user_id goes in the query string, and the statistics dictionary becomes form fields.
            string url = mServerURL + "/dbmanagement/send_stat.php?user_id=" + userKey;
            mParent.StartCoroutine(SendPostData(url, dic, pAction));
        }

        public void GetBonuses(int pack, System.Action<string> afterLoad = null) {
            string url = mServerURL + "/dbmanagement/get_bonuses.php?pack_id=" + pack;
            Debug.Log(url);
            // Bonuses are parsed before afterLoad runs, so the callback sees the new list.
            mParent.StartCoroutine(SendGetData(url, (string s) => {
                ParseBonuses(s);
                if (afterLoad != null)
                {
                    afterLoad(s);
                }
            }));
        }

        public void ParseBonuses(string jStr) {
            // Empty or non-object input returns early and keeps the previous bonuses. Otherwise
            // the list is replaced, and a reply missing bonuses, n_lvl or chest_id throws partway,
            // leaving a partly filled new list.
            if (string.IsNullOrEmpty(jStr)) return;
            Dictionary<string, object> dict = MiniJSON.Json.Deserialize(jStr) as Dictionary<string, object>;
            if (dict == null) return;
            
            bonuses = new List<Bonus>();
            foreach (Dictionary<string, object> pBonus in (List<object>)dict["bonuses"])
            {
                Bonus lBonus = new Bonus();
                
                lBonus.LevelId = int.Parse(pBonus["n_lvl"].ToString());
                List<object> arrChests = pBonus["chest_id"] as List<object>;
                List<int> chests = new List<int>();
                foreach (object chestId in arrChests)
                {
                    chests.Add(int.Parse(chestId.ToString()));
                }
                lBonus.ChestIds = chests.ToArray();
                bonuses.Add(lBonus);
            }
        }
    }
}
