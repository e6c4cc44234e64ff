/*
 * Runs an exit confirmation dialog: enabling it fills its texts from Translations and hides the
 * tutorial hand, while Hide plays the closing animation, deactivates the object after 0.8 seconds
 * and restores the hand in pack 1 level 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Bridalin.Utils;
using UnityEngine.UI;

public class ExitWindow : MonoBehaviour
{
    public Animator animator;
    public Text wantText;
    public Text backText;
    public Text replayText;
    private void OnEnable()
    {

        animator = GetComponent<Animator>();
        wantText.text = Translations.Translate("you_want");
        backText.text = Translations.Translate("exit_level");
        replayText.text = Translations.Translate("repeat");
        Main.Instance.tutor.hand.GetComponent<Image>().enabled = false;
    }
    public void Hide()
    {
        animator.SetTrigger("NextAnim");
        // The delay gives the triggered animation time to play before the object is deactivated.
        StartCoroutine(HideRoutine(0.8f));
        if (Main.Instance.currentPack == 1 && Main.Instance.currentLevel == 1)
        {
            Main.Instance.WaitForAnimation(1, () =>
            {
                Main.Instance.tutor.hand.GetComponent<Image>().enabled = true;
            });
        }
    }

    IEnumerator HideRoutine(float time)
    {

        yield return new WaitForSeconds(time);
        gameObject.SetActive(false);
    }


}
