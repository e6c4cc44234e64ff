/*
 * Drives an in-game menu panel: Click opens or closes it through an animator trigger, and the
 * toggles flip sound and music in SoundManager and save each choice to the user's settings. Update
 * redraws both button icons from SoundManager every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Bridalin.Model;

public class Menu : MonoBehaviour {
    public Animator anim;

    public Button menuBtn;

    public Button soundBtn;

    public Button musicBtn;

    public Sprite musicOn;
    public Sprite musicOff;

    public Sprite soundOn;
    public Sprite soundOff;

    private void Update() {
        soundBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = SoundManager.Instance.SoundOn ? soundOn : soundOff;
        musicBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = SoundManager.Instance.MusicOn ? musicOn : musicOff;
    }

    public void Click() {
        SoundManager.Instance.PlaySound(SoundType.key, false);
        anim.SetTrigger("MenuTrigger");
    }

    public void ToggleSound() {
        SoundManager.Instance.PlaySound(SoundType.key, false);
        // The flag flips only after half a second, so the key sound plays under the old setting,
        // even when sound is being turned off.
        Main.Instance.WaitForAnimation(.5f, () => {
            SoundManager.Instance.SoundOn = !SoundManager.Instance.SoundOn;
            Model.Instance.User.Settings.Sound = SoundManager.Instance.SoundOn;
            Model.Instance.User.Settings.Write();
            soundBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = SoundManager.Instance.SoundOn ? soundOn : soundOff;
        });
    }

    public void ToggleMusic() {
        SoundManager.Instance.PlaySound(SoundType.key, false);
        Main.Instance.WaitForAnimation(.5f, () => {
            SoundManager.Instance.MusicOn = !SoundManager.Instance.MusicOn;
            Model.Instance.User.Settings.Music = SoundManager.Instance.MusicOn;
            Model.Instance.User.Settings.Write();
            musicBtn.transform.GetChild(0).GetComponent<Image>().overrideSprite = SoundManager.Instance.MusicOn ? musicOn : musicOff;
            // Replays the track numbered currentNum after the flag changes.
            SoundManager.Instance.PlayBackgroundMusic(SoundManager.Instance.currentNum);
        });
    }
}
