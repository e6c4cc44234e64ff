/*
 * Shows the player's lives, crystals, money and crowns as text. Update copies the counts from
 * Model.Instance.User.Inventory every frame while the panel is active and a user is loaded, and
 * Show copies them once more. The first instance becomes the static Instance. The class also opens
 * the lives shop panel with a key sound, and puts a PremiumShop prefab loaded from Resources under
 * the parent of Main.Instance.tutor.
 */
using Bridalin.Model;
using UnityEngine;
using UnityEngine.UI;
using Stats = Bridalin.Model.UserData.Items.Inventory.Stats;

/// <summary>
/// The persistent HUD on the canvas: lives, crystals, money and crowns from the inventory, the
/// lives shop and the premium shop.
/// </summary>
public class StatsUI : MonoBehaviour
{
    public static StatsUI Instance { get; private set; }

    public GameObject panel;
    public Text livesText;
    public Text cristalsText;
    public Text moneyText;
    public Text crownsText;
    public GameObject buttons;
    public GameObject livesShop;

    void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void Update()
    {
        // The model and user may not exist yet. Without these checks, Refresh would dereference
        // null.
        if (panel.activeSelf && Model.Instance != null && Model.Instance.User != null)
        {
            Refresh();
        }
    }

    private void Refresh()
    {
        livesText.text = Model.Instance.User.Inventory.ItemCount(Stats.Lives).ToString();
        cristalsText.text = Model.Instance.User.Inventory.ItemCount(Stats.Cristals).ToString();
        moneyText.text = Model.Instance.User.Inventory.ItemCount(Stats.Money).ToString();
        crownsText.text = Model.Instance.User.Inventory.ItemCount(Stats.Crowns).ToString();
    }

    public void Show()
    {
        panel.SetActive(true);
        buttons.SetActive(true);
        // Fills the texts at once instead of waiting for the next Update.
        Refresh();
    }

    public void HideButtons()
    {
        buttons.SetActive(false);
    }

    public void ShowLivesShop()
    {
        SoundManager.Instance.PlaySound(SoundType.key);
        livesShop.SetActive(true);
    }

    public void ShowPremiumShop()
    {
        GameObject prefab = Resources.Load("Prefabs/PremiumShop", typeof(GameObject)) as GameObject;
        // A prefab missing from Resources opens nothing.
        if (prefab == null) return;
        GameObject shop = Instantiate(prefab);
        // Passing false keeps the prefab's local layout under its new parent instead of its world
        // position.
        shop.transform.SetParent(Main.Instance.tutor.transform.parent, false);
    }
}
