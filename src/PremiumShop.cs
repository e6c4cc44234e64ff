/*
 * Runs the premium crystal shop window. On start it allows only one open instance, reports the
 * open event, fetches the product list from the server and labels the preset buttons. A button
 * click stores the chosen id in the static buyId and, after a half-second delay, sends a Buy stat;
 * BuyCallback then grants the purchase for that id and clears it. Granting adds crystals, may add
 * a chest and shows a ChestScreen popup. Close clears the static open flag so a later window can
 * open again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Bridalin.Model;

public class PremiumShop : MonoBehaviour
{
    public Transform[] buttons;
    /// <summary>
    /// Product id of the pending purchase, set by OnClick and read by BuyCallback; -1 means none is
    /// pending.
    /// </summary>
    public static int buyId = -1;
    /// <summary>
    /// Static and refilled on each parse, so it holds the latest server list; BuyProduct reads
    /// entry id - 1, which needs the server to list products in id order starting at 1.
    /// </summary>
    public static List<ShopProduct> products = new List<ShopProduct>();

    public static bool isOpened = false;
    public Text bestValues;

    public Text captionText;

    public void GetProducts()
    {
		captionText.text = Bridalin.Utils.Translations.Translate("shop");

        StartCoroutine(getData());
    }

    IEnumerator getData()
    {
        string url = Model.Instance.mServerURL + "dbmanagement/get_shop.php";

        print(url);

        WWW www = new WWW(url);

        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            ParseProducts(www.text);
        }
        else
        {
            print(www.error);
        }

    }

    void ParseProducts(string jStr)
    {
        if (string.IsNullOrEmpty(jStr)) return;
        Dictionary<string, object> data = MiniJSON.Json.Deserialize(jStr) as Dictionary<string, object>;

        if (data == null) return;

        // The response must hold a "shop" array of objects; each field is read through ToString
        // and parsed, so a non-numeric value makes int.Parse or decimal.Parse throw and stops the
        // loop partway.
        var shop = data["shop"] as List<object>;
        products.Clear();

        foreach (Dictionary<string, object> item in shop)
        {
            print("id" + int.Parse(item["id"].ToString()));
            print(int.Parse(item["count_1"].ToString()));
            print(int.Parse(item["count_2"].ToString()));
            print(int.Parse(item["item_id"].ToString()));
            print(int.Parse(item["item_quantity"].ToString()));
            print(decimal.Parse(item["price"].ToString()));
            print("------------------");

            int id = int.Parse(item["id"].ToString());
            int count_1 = int.Parse(item["count_1"].ToString());
            int count_2 = int.Parse(item["count_2"].ToString());
            int item_id = int.Parse(item["item_id"].ToString());
            int item_quantity = int.Parse(item["item_quantity"].ToString());
            decimal price = decimal.Parse(item["price"].ToString());

            SetupProduct(id, count_1, count_2, item_id, item_quantity, price);
        }
    }

    public void SetupProduct(int id, int count_1, int count_2, int item_id, int item_quantity, decimal price)
    {
        // Labels the button at index id - 1; for example count_1 100, count_2 20 and price 4.99
        // give "100 + 20" and "$4.99", while count_2 0 gives just "100".
        buttons[id - 1].GetComponent<ProductHodlder>().Setup(count_1 + (count_2 != 0 ? " + " + count_2 : string.Empty), "$" + price);

        // The stored count is the sum, 120 in that example, which BuyProduct later adds as
        // crystals.
        products.Add(new ShopProduct(count_1 + count_2, item_id, item_quantity, price));
    }

	void Start()
	{
        bestValues.text = Bridalin.Utils.Translations.Translate("best_values");

        // A second window destroys its own root and returns before adding any listeners, leaving
        // the first one in place.
        if(isOpened)
        {
			Destroy(transform.parent.gameObject);
            return;
        }
        isOpened = true;

        string data = "{\"incoming\":\"" + Main.Instance.currentPage + "\"}";

        // Later checks override earlier ones, so the chests flag wins over the shop flag, which
        // wins over the current page name.
        if (Main.Instance.isShopOpened)
            data = "{\"incoming\":\"Shop_Bagpack\"}";

        if(Main.Instance.isChestsOpened)
            data = "{\"incoming\":\"Chests_Bagpack\"}";

        Debug.Log(data);
        Main.Instance.pelnozaNetwork.SendStat(DZEventType.PremiumShopOpen, data);


        GetProducts();
		
		// The close button must be the last child of this transform.
		Button closeBtn = transform.GetChild(transform.childCount - 1).GetComponent<Button>();

        foreach (var item in buttons)
        {
            // Both the holder's inner button and the item's own Button call OnClick, and the id is
            // read from the holder at click time rather than when the listener is added.
            item.GetComponent<ProductHodlder>().button.onClick.AddListener(() =>
                {
                    OnClick(item.GetComponent<ProductHodlder>().id);
                });

			item.GetComponent<Button>().onClick.AddListener(() =>
				{
                    OnClick(item.GetComponent<ProductHodlder>().id);
				});
        }

		closeBtn.onClick.AddListener(() =>
		{
            SoundManager.Instance.PlaySound(SoundType.key);
            Main.Instance.WaitForAnimation(0.5f, () =>
            {
                Close();
            });
			
		});
	}

    void OnClick(int id)
    {
        buyId = id;
        SoundManager.Instance.PlaySound(SoundType.key);
		Main.Instance.WaitForAnimation(0.5f, () =>
		{
            string purchase = "{\"type\":\"" + id + "\"}";
            Debug.Log(purchase);
            Main.Instance.pelnozaNetwork.SendStat(DZEventType.Buy, purchase);
        });
    }

    void BuyProduct(int id)
    {
        SoundManager.Instance.PlaySound(SoundType.buy);

        // id must be a valid 1-based index into products; since BuyCallback passes buyId, it must
        // follow an OnClick.
        int count = products[id - 1].count;

        Model.Instance.User.Inventory.AddItem(Bridalin.Model.UserData.Items.Inventory.Stats.Cristals, count);


        int chestType = -1;
        Debug.Log("id: " + id);

        // Only product ids 3, 4 and 5 also grant a chest, each mapped to a fixed chest type; other
        // ids give crystals only.
        if (id == 3) chestType = 12;
        if (id == 4) chestType = 17;
        if (id == 5) chestType = 14;
        if (chestType > 0)
        {
            Debug.Log(Model.Instance.User.Chests.chests[chestType].Name);
            Model.Instance.User.UserChests.AddChest(chestType);

            string chestName = Model.Instance.User.Chests.GetChest(chestType).Name;

            string str = "{\"type\":\"" + chestName + "\", \"level\": \"Buy\"}";
            Debug.Log(str);
            Main.Instance.pelnozaNetwork.SendStat(DZEventType.GetChest, str);
        }


        GameObject go = Resources.Load("Prefabs/ChestScreen", typeof(GameObject)) as GameObject;
        GameObject pop = Instantiate(go);

        // In the Game page the popup is attached one level higher in the hierarchy than on other
        // pages.
        if (Main.Instance.currentPage == Main.Page.Game)
        {
            pop.transform.SetParent(transform.parent.parent.parent, false);
        }
        else
        {
            pop.transform.SetParent(transform.parent.parent, false);
        }

        Sprite img = Resources.Load("Images/UI/Gem", typeof(Sprite)) as Sprite;


        pop.GetComponent<ChestScreen>().Setup(img, "Purchase successfull", count, 1.5f);
    }

    public void Close()
    {
        // Cleared before destroying so the next Start passes the single-instance check.
        isOpened = false;

        string purchase = "{\"win\":\"true\"}";
        Debug.Log(purchase);
        Main.Instance.pelnozaNetwork.SendStat(DZEventType.PremiumShopClose, purchase);

        if (Main.Instance.currentPage == Main.Page.Game)
        {
            Main.Instance.tutor.gameObject.SetActive(true);
        }
        Destroy(transform.parent.gameObject);
    }

    public void BuyCallback()
    {
        // buyId is reset after granting, so each click pays out once.
        BuyProduct(buyId);
        buyId = -1;
    }
}
