/*
 * Modal dialog with a caption, a message and an optional price with a currency icon. Setup fills
 * in the texts and callbacks; each button plays the key sound, triggers the "NextAnim" animation,
 * then after 0.9 seconds runs its callback and destroys the window.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Bridalin.Utils;

public class MessgeWindow : MonoBehaviour {
    private string message;
    private string caption;
    private string price;

    private Action onClick;
    private Action onClose;

    private GameObject sender;

    public Image currencyImg;

    public Text text;
    public Text captionText;
    public Text priceText;
    public Text qustionText;
    public Button okBtn;
    public Button closeBtn;

    Animator animator;

    /// <summary>
    /// Relies on Awake having already wired the buttons and the animator. Callbacks are added with
    /// +=, so calling Setup twice chains both actions. Without a currency sprite, the icon and the
    /// question text are hidden; okOnly hides the cancel button.
    /// </summary>
    public void Setup(string caption, string price, string message, GameObject sender, Action action,  Sprite currency = null, bool okOnly = false, Action close = null) {
        this.caption = caption;
        this.price = price;
        this.message = message;
        this.sender = sender;
        this.onClick += action;
        if(close != null) {
            this.onClose += close;
        }
        text.text = message;
        priceText.text = price;
        captionText.text = caption;
        
        if(currency) {
            currencyImg.overrideSprite = currency;
        } else {
            currencyImg.gameObject.SetActive(false);
            qustionText.gameObject.SetActive(false);
        }

        okBtn.transform.GetChild(0).GetComponentInChildren<Text>().text = Translations.Translate("b_ok");
        closeBtn.transform.GetChild(0).GetComponentInChildren<Text>().text = Translations.Translate("b_cancel");

        if(okOnly) {
            closeBtn.gameObject.SetActive(false);
        }
    }

    void Awake() {
        // The empty Click handler keeps onClick non-null, so the OK path can call onClick() even
        // when Setup was given a null action.
        onClick += Click; 
        closeBtn.onClick.AddListener(() => {
            SoundManager.Instance.PlaySound(SoundType.key, false);
            animator.SetTrigger("NextAnim");
            // WaitForAnimation runs on Main's persistent object, so the delay keeps counting even
            // if this window's scripts stop their own coroutines.
            Main.Instance.WaitForAnimation(.9f, () => {
                if(onClose != null) {
                    onClose();
                }
                Close();
            });
        });

        okBtn.onClick.AddListener(() => { 
            SoundManager.Instance.PlaySound(SoundType.key, false);
            animator.SetTrigger("NextAnim");
            Main.Instance.WaitForAnimation(.9f, () => {
                onClick();
                Close();
            });
        });

        animator = GetComponent<Animator>();
    }

    private void Close() {
       Destroy(gameObject);
    }

    private void Click() {

    }
}
