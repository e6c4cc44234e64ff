/*
 * Shows the prizes won and, when dismissed, either plays a boost tutorial video or starts the
 * level. Setup fills the container with one PrizeItem per (item id, count) pair and keeps the list
 * for OnClick. The tutorial appears only for a single prize early in pack 1; otherwise the level
 * begins once the user has no chests left.
 */
using System.Collections.Generic;
using ElberaKit;
using UnityEngine.UI;
using UnityEngine;
using Bridalin.Model;
using Bag;

public class PrizeScreen : MonoBehaviour
{
    public GameObject prizeItemPfb;
    public Transform container;
    public Text caption;

    private List<KeyValuePair<int, int>> prizeItems; 

    public void Setup(List<KeyValuePair<int, int>> prizeItems)
    {
        caption.text = Bridalin.Utils.Translations.Translate("prizeScreen");

        this.prizeItems = prizeItems;

        foreach (var item in prizeItems)
        {
            int id = item.Key;
            int count = item.Value;

            GameObject item_go = Instantiate(prizeItemPfb, Vector3.zero, Quaternion.identity);

            item_go.GetComponent<PrizeItem>().Setup(id, count);
            item_go.transform.SetParent(container, false);
        }
    }


    public void OnClick()
    {
        // Unity destroys the object at the end of the frame, so the rest of this method still
        // runs.
        Destroy(gameObject);

        // For example, pack 1, level 5 and one Shuffle prize plays the Shuffle video; two prizes,
        // or level 14, go straight to the else branch.
        if (prizeItems.Count == 1 && Main.Instance.currentPack == 1 && Main.Instance.currentLevel < 14)
        {
            switch (prizeItems[0].Key)
            {
                case (int)Item.ItemType.Undo:
                    ShowTutor("Undo", 7);
                    break;
                case (int)Item.ItemType.Shuffle:
                    ShowTutor("Shuffle", 6);
					break;
                case (int)Item.ItemType.ReverseSnake:
					ShowTutor("Reverse", 5);
                    break;
                case (int)Item.ItemType.ClearClouds:
					ShowTutor("Clouds", 8);
                    break;
                case (int)Item.ItemType.Change:
					ShowTutor("Swap", 11);
                    break;
                default:
                    // A single prize of any other type skips the tutorial and starts the level
                    // under the same no-chests rule.
                    if (Model.Instance.User.UserChests.Count <= 0)
                    {
                        LevelController.Instance.currentField.BeginLevel();
                    }
                    break;
            }
        }
        else
        {
            if(Model.Instance.User.UserChests.Count <= 0)
			{
				LevelController.Instance.currentField.BeginLevel();
			}
		}
    }

    private void ShowTutor(string key, int messageId)
    {
        Main.Instance.tutor.gameObject.SetActive(true);
        string path = Model.Instance.mServerURL + "/Video/" + key + ".webm";
        path = Model.Instance.mServerURL + "/VideoAndroid/" + key + ".3gp";
        // ShowVideo receives this local path, such as "Video/Undo".
        path = "Video/" + key;

        Main.Instance.tutor.ShowVideo(path, messageId);

        if(Main.Instance.currentPage == Main.Page.Game)
        {
            // Declared before assignment so the lambda can unsubscribe itself, which makes it run
            // on the first skip only.
            System.Action handler = null;

            handler = () =>
            {
                if (Model.Instance.User.UserChests.Count <= 0)
                {
					LevelController.Instance.currentField.BeginLevel();
				}

                

                Main.Instance.tutor.OnSkip -= handler;
            };

            Main.Instance.tutor.OnSkip += handler;
		}
    }
}
