/*
 * Builds the boost shop from the user's progress and handles buying a boost for diamonds or
 * cracks. Start fills products and spawns one ProductItem per entry with its list index, which
 * BuyItem later uses to look the product up. A diamond purchase goes through a confirmation window
 * whose callback spends crystals only if the backpack accepted the item; a crack purchase spends
 * Money the same way. ShopProduct is the plain record PremiumShop stores for each server product.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Bridalin.Model;
using Bridalin.Model.GameData;
using Bridalin.Model.UserData.Items;
using Bridalin.Utils;
using ElberaKit;
using Bag;
using Item = Bag.Item;

public class Shop : MonoBehaviour
{
    public GameObject productPfb;
    public Transform scroll;
    public Bagpack backpack;
    public Shake cracksIndicator;

    public List<Product> products;

    

	void Start ()
	{
        products = new List<Product>
        {
			new Product(Item.ItemType.Undo, 1,
			Model.Instance.StaticData.GetPrice(Inventory.Boosts.Undo).diamonds,
			Product.PriceType.Diamonds),

			new Product(Item.ItemType.ReverseSnake, 1,
			Model.Instance.StaticData.GetPrice(Inventory.Boosts.ReverseSnake).diamonds,
			Product.PriceType.Diamonds),

			new Product(Item.ItemType.Shuffle, 1,
			Model.Instance.StaticData.GetPrice(Inventory.Boosts.Shuffle).diamonds,
			Product.PriceType.Diamonds),

			new Product(Item.ItemType.ClearClouds, 1,
			Model.Instance.StaticData.GetPrice(Inventory.Boosts.ClearClouds).diamonds,
			Product.PriceType.Diamonds),


			new Product(Item.ItemType.Change, 1,
			Model.Instance.StaticData.GetPrice(Inventory.Boosts.ChangeElements).diamonds,
			Product.PriceType.Diamonds),
        };

        // This is the list used for display and by BuyItem, filled below by unlock level.
        products = new List<Product>();

        // Thresholds unlock boosts in this order: 3 Undo, 5 ReverseSnake, 6 Change, 8 Shuffle, 12
        // ClearClouds; for example, LevelCount 7 yields Undo, ReverseSnake and Change at indexes
        // 0, 1 and 2.
        int level = Model.Instance.User.Packs.GetPack(1).LevelCount;

        if (level >= 3)
        {
            products.Add(new Product(Item.ItemType.Undo, 1,
            Model.Instance.StaticData.GetPrice(Inventory.Boosts.Undo).diamonds,
            Product.PriceType.Diamonds));
        }
        if (level >= 5)
        {
            products.Add(new Product(Item.ItemType.ReverseSnake, 1,
            Model.Instance.StaticData.GetPrice(Inventory.Boosts.ReverseSnake).diamonds,
            Product.PriceType.Diamonds));
        }
        if (level >= 6)
        {
            products.Add(new Product(Item.ItemType.Change, 1,
            Model.Instance.StaticData.GetPrice(Inventory.Boosts.ChangeElements).diamonds,
            Product.PriceType.Diamonds));
        }
        if (level >= 8)
        {
            products.Add(new Product(Item.ItemType.Shuffle, 1,
            Model.Instance.StaticData.GetPrice(Inventory.Boosts.Shuffle).diamonds,
            Product.PriceType.Diamonds));
        }
        if (level >= 12)
        {
            products.Add(new Product(Item.ItemType.ClearClouds, 1,
            Model.Instance.StaticData.GetPrice(Inventory.Boosts.ClearClouds).diamonds,
            Product.PriceType.Diamonds));
        }



        int n = 0;

        foreach (var item in products)
        {
            GameObject productObj = Instantiate(productPfb);
            productObj.transform.SetParent(scroll, false);
            // n is the product's index in products, which BuyItem receives back.
            productObj.GetComponent<ProductItem>().Setup(n, item);
            n++;
        }

        // Scroll setup runs only after every product item has been added to scroll.
        transform.parent.GetComponent<Scroll>().Setup();

        StatsUI.Instance.Show();
        StatsUI.Instance.HideButtons();
	}

    public void BuyItem(int number)
    {
        // number must be an index handed out by Start, which is the only place the list is built.
        Product product = products[number];

        switch (product.priceType)
        {
            case Product.PriceType.Cracks:
                BuyForCracks(product);
                break;
            case Product.PriceType.Diamonds:
				BuyForDiamonds(product);

				// This stat is sent as soon as the confirmation window opens, before the player
				// accepts, so count is the boost count at that moment.
				int count = Model.Instance.User.Inventory.ItemCount((int)product.type);
                string str = "{\"success\":\"True\", \"type\": \"" + product.type + "\", \"count\": \"" + count + "\"}";
                Debug.Log(str);
                Main.Instance.pelnozaNetwork.SendStat(DZEventType.BuyBust, str);
                break;
            default:
                break;
        }

    }

    void BuyForDiamonds(Product product)
    {
		GameObject go = Resources.Load("Prefabs/MessageWindow") as GameObject;
		GameObject pop = Instantiate(go);

		// The window's own currency sprite is passed back into its Setup.
		Sprite img = pop.GetComponent<MessgeWindow>().currencyImg.sprite;
		string messageColored = Translations.TranslateFormat("shop_message", product.price);
		string title = Translations.Translate("shop_message_cap");

		pop.GetComponent<MessgeWindow>().Setup(title, messageColored, string.Empty, gameObject, () =>
		    {
                Debug.Log(product.type);
				int diamonds = Model.Instance.User.Inventory.ItemCount(Inventory.Stats.Cristals);

				// Crystals are spent only when the balance covers the price and PlaceItem returns
				// true, so a refused placement costs nothing; a short balance opens the premium
				// shop instead.
				if (product.price <= diamonds)
				{
                    if (backpack.PlaceItem(product.type, product.count))
					    Model.Instance.User.Inventory.AddItem(Inventory.Stats.Cristals, -product.price);
				}
				else
				{
					StatsUI.Instance.ShowPremiumShop();
				}

		    }, img);

		// Attached under the tutor's parent object.
		pop.transform.SetParent(Main.Instance.tutor.transform.parent, false);
    }

    void BuyForCracks(Product product)
    {
        int cracks = Model.Instance.User.Inventory.ItemCount(Inventory.Stats.Money);

        // Same rule with Money: nothing is charged when PlaceItem fails, and a shortfall shakes
        // the cracks indicator.
        if (product.price <= cracks)
        {
            if (backpack.PlaceItem(product.type, product.count))
                Model.Instance.User.Inventory.AddItem(Inventory.Stats.Money, -product.price);

        }
        else
        {
            cracksIndicator.Shaking();
        }
    }
}

public class ShopProduct
{
    /// <summary>
    /// Total crystals granted, set by PremiumShop as count_1 plus count_2.
    /// </summary>
    public int count;
    public int item_id;
    public int item_count;
    public decimal price;

    public ShopProduct(int count, int item_id, int item_count, decimal price)
    {
        this.count = count;
        this.item_id = item_id;
        this.item_count = item_count;
        this.price = price;
    }
}
