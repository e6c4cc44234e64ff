/*
 * Drives one pack tile on a pack-selection screen. On start, a coroutine asks the server how many
 * levels the pack has, derives the maximum crown total, and then shows the tile as locked,
 * affordable, in progress or completed, based on the user's owned packs and crown inventory. A
 * click plays a sound and waits 0.2 seconds. After that it either enters an owned pack through the
 * Levels scene or opens a message window that can spend crowns to unlock it. Pack number 4 only
 * shows its coming-soon text and ignores clicks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Bridalin.Model;
using Bridalin.Model.UserData.Levels;

public class Pack : MonoBehaviour {

	public int packNumber;

	public int needCrownsToOpen;
	public int maxCrowns;
	public int levelsInPack;
	public int crownsPerLevel = 4;

	public GameObject lockImage;
	public GameObject openFor;
	public GameObject complitedCheckMark;

	public Slider slider;
	public Text packNameText;
	public Text needText;
	public Text toOpenText;
	public Text needCrownsText;

	IEnumerator getPackCount(){
		string url = Main.Instance.serverUrl + "pack_count.php?pack=" + packNumber;
		WWW www = new WWW(url);
		yield return www;
		int parsedCount;
		// An empty reply or one that is not an integer falls back to 36 levels.
		if(!string.IsNullOrEmpty(www.text) && int.TryParse(www.text, out parsedCount)){
			levelsInPack = parsedCount;
		} else {
			levelsInPack = 36;
		}
		// This has to run after the count is known, because the progress percentage below divides
		// by it. For example, 36 levels at 4 crowns each give 144.
		maxCrowns = levelsInPack * crownsPerLevel;
		Bridalin.Model.UserData.Levels.Pack pack = Model.Instance.User.Packs.GetPack (packNumber);
		// The level count is stored only when the user already has a record for this pack.
		if (pack != null) {
			pack.LevelsInPack = levelsInPack;
		}

		packNameText.text = Bridalin.Utils.Translations.Translate ("pack_" + packNumber);

		if(packNumber == 4){
			needText.text = Bridalin.Utils.Translations.Translate ("comming_soon");
			// This ends the coroutine before any lock or progress setup, so pack 4 keeps its scene
			// defaults.
			yield break;
		}

		// A price of zero counts as unlocked in the same way as an owned pack. Otherwise the
		// slider is hidden and the price is shown.
		if (needCrownsToOpen == 0 || Model.Instance.User.Packs.OwnedPacks.ContainsKey (packNumber)) {
			lockImage.SetActive (false);
			openFor.SetActive (false);
		} else {
			slider.gameObject.SetActive (false);
			int crownsCount = Model.Instance.User.Inventory.ItemCount (Bridalin.Model.UserData.Items.Inventory.Stats.Crowns);
			needText.text = Bridalin.Utils.Translations.Translate ("need");
			toOpenText.text = Bridalin.Utils.Translations.Translate ("to_open");
			needCrownsText.text = needCrownsToOpen.ToString ();
			// The open-for label appears, and lock child 1 is hidden, only when the player already
			// holds enough crowns.
			if(crownsCount >= needCrownsToOpen) {
				openFor.SetActive (true);
				openFor.transform.GetChild (0).GetComponent<Text>().text = Bridalin.Utils.Translations.TranslateFormat ("open_for", needCrownsToOpen.ToString ());
				lockImage.transform.GetChild (1).gameObject.SetActive (false);
			}

		}

		if(Model.Instance.User.Packs.GetPack (packNumber) != null){
			int crownsCount = Model.Instance.User.Packs.GetPack (packNumber).CrownsCount;
			// Float division is scaled to a percentage and then truncated. For example, 72 of 144
			// crowns gives 50, and 143 of 144 gives 99, so only a full total reaches exactly 100.
			int progress = (int)((float)crownsCount / maxCrowns * 100);
			if (progress == 100) {
				slider.gameObject.SetActive (false);
				complitedCheckMark.SetActive (true);
				complitedCheckMark.transform.GetChild(0).GetComponent<Text>().text = Bridalin.Utils.Translations.TranslateFormat("progress", 100);
			} else {
				Debug.Log ("CrownsCount: " + crownsCount + " progress: " + progress);
				slider.minValue = 0;
				slider.maxValue = 100;
				slider.value = progress;
				slider.transform.GetChild(3).GetComponent<Text>().text = Bridalin.Utils.Translations.TranslateFormat("progress", progress);
			}
		}
	}

	void Start () {
		StartCoroutine(getPackCount());
	}

	void Update(){
		// The spacing is changed to a different value and back every frame, so that Unity sees a
		// change and rebuilds this layout group.
		lockImage.transform.GetChild(1).GetComponent<HorizontalLayoutGroup> ().spacing = 0f;
		lockImage.transform.GetChild(1).GetComponent<HorizontalLayoutGroup> ().spacing = 1f;

	}

	public void Click(){
		SoundManager.Instance.PlaySound (SoundType.key);
		Main.Instance.WaitForAnimation (0.2f, () => {
			OnClick();
		});
	}

	public void OnClick(){
		if(packNumber == 4){
			return;
		}
		// A pack is entered when the player owns it, whatever other packs are owned.
		if (Model.Instance.User.Packs.OwnedPacks.ContainsKey (packNumber)) {
			Main.Instance.currentPack = packNumber;
			if(!GameDistribution.firstAdShowed){
				GameDistribution.firstAdShowed = true;
			}
			// The scene loads only inside the bonus callback, so the Levels scene starts after
			// bonuses for this pack have been returned.
			Model.Instance.GetBonuses(packNumber, (bonuses)=>{
				Debug.Log(bonuses);
				string eventData = "{\"level\": \"" + packNumber + "\"}";
				Debug.Log(eventData);
				Main.Instance.pelnozaNetwork.SendStat(DZEventType.EnterPack, eventData);
				SceneManager.LoadScene ("Levels");
			});
		} else {
			SoundManager.Instance.PlaySound (SoundType.ups);
			GameObject prefab = Resources.Load ("Prefabs/MessageWindow", typeof(GameObject)) as GameObject;
			GameObject window = Instantiate (prefab);
			string capText = Bridalin.Utils.Translations.TranslateFormat ("open_collection", needCrownsToOpen);
			string bodyText = Bridalin.Utils.Translations.Translate ("open_collection_cap");
			string buttonText = string.Empty;
			int crowns = Model.Instance.User.Inventory.ItemCount(Bridalin.Model.UserData.Items.Inventory.Stats.Crowns);
			Sprite img = Resources.Load("Images/Crown", typeof(Sprite)) as Sprite;
			bool isAdd = false; 
			// When crowns fall short, the window drops its texts and crown image, shows only the
			// button text, and is set up with the isAdd flag.
			if (crowns < needCrownsToOpen) {
				buttonText = Bridalin.Utils.Translations.Translate ("complite_previous");
				bodyText = string.Empty;
				capText = string.Empty;
				img = null;
				isAdd = true;
			}
			window.GetComponent<MessgeWindow>().Setup(bodyText, capText, buttonText, gameObject, ()=>{
				// Uses the crown count read when the window opened, not the count at confirm time. A
				// pack that another window has unlocked meanwhile is not unlocked again.
				if(crowns >= needCrownsToOpen && !Model.Instance.User.Packs.OwnedPacks.ContainsKey (packNumber)){
					lockImage.SetActive (false);
					openFor.SetActive (false);
					slider.gameObject.SetActive (true);
					slider.minValue = 0;
					slider.maxValue = 100;
					slider.value = 0;
					slider.transform.GetChild(3).GetComponent<Text>().text = Bridalin.Utils.Translations.TranslateFormat("progress", 0);

					Bridalin.Model.UserData.Levels.Pack pack = new Bridalin.Model.UserData.Levels.Pack(packNumber, new List<Level>());
					// The new empty pack is written before it is added to the owned set and the
					// crowns are removed through a negative AddItem. The stat then reports the
					// crown total left after that deduction.
					Model.Instance.WritePack(pack);
					Model.Instance.User.Packs.OwnedPacks.Add(packNumber, pack);
					Model.Instance.User.Inventory.AddItem(Bridalin.Model.UserData.Items.Inventory.Stats.Crowns, -needCrownsToOpen);
					string eventData = "{\"level\": \"" + packNumber + "\", \"total\": \"" + Model.Instance.User.Inventory.ItemCount(Bridalin.Model.UserData.Items.Inventory.Stats.Crowns) + "\"}";
					Debug.Log(eventData);
					Main.Instance.pelnozaNetwork.SendStat(DZEventType.OpenPack, eventData);
				}
			}, img, isAdd);
			// Passing false keeps the window's local layout instead of its world position when it
			// moves under the tile's great-grandparent.
			window.transform.SetParent(transform.parent.parent.parent, false);
		}
	}
}
