/*
 * Trades crystals from the user's inventory for lives, or grants lives at no cost for sharing;
 * only a paid purchase hides the shop.
 */
using Bridalin.Model;
using Bridalin.Model.UserData.Items;
using UnityEngine;

public class LivesShop : MonoBehaviour
{
    public void BuyLives(int product)
    {
        // Products 0, 2 and 3 give 15, 55 or 105 lives for 3, 8 or 10 crystals; other numbers do
        // nothing.
        switch (product)
        {
            case 0:
                Buy(15, 3);
                break;
            case 1:
                Share(20);
                break;
            case 2:
                Buy(55, 8);
                break;
            case 3:
                Buy(105, 10);
                break;
        }
    }

    private void Buy(int count, int price)
    {
        var cristals = Model.Instance.User.Inventory.ItemCount(Inventory.Stats.Cristals);
        // With 5 crystals, product 2 (price 8) fails and the shop stays open.
        if (cristals >= price)
        {
            Model.Instance.User.Inventory.AddItem(Inventory.Stats.Cristals, -price);
            Model.Instance.User.Inventory.AddItem(Inventory.Stats.Lives, count);
            Close();
        }
        else
        {
            Debug.Log("Don't have money");
        }
    }

    private void Share(int count)
    {
        Model.Instance.User.Inventory.AddItem(Inventory.Stats.Lives, count);
    }

    private void Close()
    {
        gameObject.SetActive(false);
    }
}
