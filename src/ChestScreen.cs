/*
 * Shows a chest popup. The first Setup picks a chest sprite from the chest's name and closes the
 * popup itself on a timer. The second Setup fills in a given sprite, message and count. Hide and
 * HideRoutine both fire the animator's "NextAnim" trigger and destroy the object 0.9 seconds
 * later, and both touch the shared tutor in pack 1.
 */
using System.Collections;
using System.Collections.Generic;
using Bridalin.Model;
using Bridalin.Utils;
using UnityEngine;
using UnityEngine.UI;

public class ChestScreen : MonoBehaviour
{    
    public Image chestImg;
    public Text text;
    public Text countText;

    /// <summary>
    /// Assigned in Start, so Hide relies on Start having run first.
    /// </summary>
    private Animator animator;

    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void Setup(int chance, int chestId)
    {
        Debug.Log("ChestID: " + chestId);
        text.text = Translations.TranslateFormat("can_get_chest", chance);
        // Keeps the text before the first underscore, e.g. "g_big" gives "g" and so "gold"; a name
        // without an underscore is matched whole.
        var chestName = Model.Instance.User.Chests.GetChest(chestId).Name.Split('_')[0];
        Debug.Log(chestName);
        string path = "Images/UI/Chests/";
        switch (chestName)
        {
            case "ico1":
                path += "s-1";
                break;
            case "ico2":
                path += "s-2";
                break;
            case "ico3":
                path += "s-3";
                break;
            case "ico4":
                path += "s-4";
                break;
            case "ico5":
                path += "s-5";
                break;
            case "g":
                path += "gold";
                break;
            case "s":
                path += "silver";
                break;
            case "b":
                path += "bronze";
                break;
            default:
                path += "default";
                break;
        }
        Debug.Log(path);
        // With "as", the result is null if the loaded asset is not a Sprite.
        chestImg.sprite = Resources.Load(path, typeof(Sprite)) as Sprite;

        // In the pack 1, level 3 tutorial, tutor message 4 is shown and the popup stays 6 seconds
        // instead of 2.
        if (Main.Instance.currentPack == 1 && Main.Instance.currentLevel == 3)
        {
            Main.Instance.tutor.canSkip = true;
            Main.Instance.tutor.gameObject.SetActive(true);
            Main.Instance.tutor.SetDefaultPos();
            Main.Instance.tutor.WriteMessage(4);
            StartCoroutine(HideRoutine(6, 0.9f));
        }
        else
        {
            StartCoroutine(HideRoutine(2, 0.9f));
        }
    }

    public void Setup(Sprite sprite, string message, int count, float scale = 1f)
    {
        // Sets overrideSprite rather than sprite, so a sprite set by the other Setup stays
        // underneath.
        chestImg.overrideSprite = sprite;
        text.text = message;
        countText.transform.parent.gameObject.SetActive(true);
        countText.text = count.ToString();
        chestImg.transform.localScale = new Vector3(scale, scale, scale);
    }

    public void Hide()
    {
        // In pack 1, level 2, before the shop is opened, only the tutor message is hidden and the
        // popup stays open.
        if (Main.Instance.currentPack == 1 && Main.Instance.currentLevel == 2 && !Main.Instance.isShopOpened)
        {
            Main.Instance.tutor.HideMessage();
            return;
        }            
        
        animator.SetTrigger("NextAnim");
        // The 0.9-second delay lets the close animation play before removal, matching the close
        // time HideRoutine is given.
        Destroy(gameObject, 0.9f);
    }
    

    private IEnumerator HideRoutine(float showTime, float closeTime)
    {        
        yield return new WaitForSeconds(showTime);
        animator.SetTrigger("NextAnim");
        Main.Instance.tutor.HideMessage();
        yield return new WaitForSeconds(closeTime);
        Destroy(gameObject);
    }
}
