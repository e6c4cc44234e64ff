/*
 * Builds a paged grid of level buttons for the current pack, twelve levels per page. OnEnable
 * picks the starting page from the last played level or the pack's progress, sets the arrow
 * buttons and starts GetFiles. GetFiles clears the grid, asks the server for the pack's level file
 * list, and creates a button for each level number on the current page; clicking one stores the
 * level in Main and loads the Game scene. PageUp and PageDown cancel any running request, change
 * the page and start GetFiles again. Update keeps the arrows matched to currentPage and to
 * maxPage, which GetFiles sets only after the request returns.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Bridalin.Model;
using System;
using Bridalin.Model.UserData.Levels;

public class LevelsGrid : MonoBehaviour {
    public GameObject lvlPfb;
    public GameObject leftBtn;
    public GameObject rightBtn;
    public Image path;
    public SpriteRenderer background;

    public int pack;

    private int currentPage = 1;
    private int maxPage;
    private int levelsInPack;

    private void Start() {
        Main.Instance.tutor.gameObject.SetActive(false);
        StatsUI.Instance.Show();
        Main.Instance.currentPage = Main.Page.Levels;

        if (SoundManager.Instance.currentNum != 0 || !SoundManager.Instance.IsPlaying) //if != music1 or not sounded(so music1 =>)
        {
            SoundManager.Instance.StopBackgroundMusic();
            SoundManager.Instance.PlayBackgroundMusic(0);
        }
    }

    IEnumerator GetFiles() {
        // Destroy is deferred to the end of the frame, so the old buttons go away before the new
        // response is laid out.
        foreach (Transform t in transform) {
            Destroy(t.gameObject);
        }

        pack = Main.Instance.currentPack;
        if (pack == 2) {
            background.sprite = Resources.Load("Images/fon1", typeof(Sprite)) as Sprite;
        }
        if (pack == 3) {
            background.sprite = Resources.Load("Images/fon2", typeof(Sprite)) as Sprite;
        }
        string url = Main.Instance.serverUrl + "getfiles.php?pack=" + pack;

        print(url);

        WWW www = new WWW(url);
        yield return www;

        Bridalin.Model.UserData.Levels.Pack gpack = Model.Instance.User.Packs.GetPack(pack);

        if (String.IsNullOrEmpty(www.error)) {
            string result = www.text;
            string[] levels = result.Split('\n');
            // The break below assumes this string order matches numeric order, which holds when
            // the names carry numbers of the same width.
            Array.Sort(levels);
            foreach (string level in levels) {
                if (String.IsNullOrEmpty(level))
                    continue;
                string levelname = level;
                if (level.Contains(".json")) {
                    // For a name such as "ab07.json", Split('.')[0] gives "ab07", Substring(2)
                    // gives "07", and the check below strips the one leading zero to get "7". Only
                    // a single leading zero is removed.
                    levelname = level.Split('.')[0].Substring(2);
                    if (levelname[0] == '0') {
                        levelname = levelname.Substring(1);
                    }
                }
                // int.Parse throws on any line that does not reduce to digits, which ends the
                // coroutine with no further buttons and no maxPage update.
                int lvl = int.Parse(levelname);

                // Page 2 keeps levels 13 to 24: lower bound (2-1)*12+1 = 13, upper bound 2*12 =
                // 24.
                if (lvl < ((currentPage - 1) * 12) + 1)
                    continue;
                if (lvl > (currentPage * 12))
                    break;
                GameObject lvlBtn = Instantiate(lvlPfb);

                lvlBtn.transform.SetParent(transform, false);
                lvlBtn.GetComponentInChildren<Text>().text = levelname;
                // lvl is declared inside the loop, so each lambda captures its own number rather
                // than the last one.
                lvlBtn.GetComponent<Button>().onClick.AddListener(() => { Main.Instance.currentLevel = lvl; SceneManager.LoadScene("Game"); });
            }
        }
        Debug.Log("LevelsInPack: " + gpack.LevelsInPack);
        // Ceiling division by twelve: 25 levels give (25+11)/12 = 3 pages, and 0 levels give 0.
        // This runs even when the request failed.
        maxPage = (gpack.LevelsInPack + 11) / 12;
        Debug.Log(maxPage);
    }

    private void Update() {
        // Runs every frame, and the page-1 check wins, so page 1 always has left disabled and
        // right enabled even when maxPage is 1.
        if (currentPage == 1) {
            leftBtn.GetComponent<Button>().interactable = false;
            rightBtn.GetComponent<Button>().interactable = true;
        } else if (currentPage == maxPage) {
            leftBtn.GetComponent<Button>().interactable = true;
            rightBtn.GetComponent<Button>().interactable = false;
        } else {
            leftBtn.GetComponent<Button>().interactable = true;
            rightBtn.GetComponent<Button>().interactable = true;
        }
    }

    void OnEnable() {
        Transform t = transform;
        // Starts at index 1, so the first child survives here; GetFiles later destroys every child
        // anyway.
        for (int i = 1; i < t.childCount; i++) {
            Destroy(t.GetChild(i).gameObject);
        }
        int levels = Model.Instance.User.Packs.GetPack(Main.Instance.currentPack).LevelCount;
        if (Main.Instance.currentLevel > 0) {
            // A last level of 13 gives 13/12+1 = 2.
            currentPage = (Main.Instance.currentLevel / 12) + 1;
        } else {
            currentPage = (levels / 12) + 1;
        }
        // Once the pack's LevelCount reaches 21, the grid always opens on page 1, whatever the two
        // branches above chose.
        if (levels >= 21) {
            currentPage = 1;
        }
        if (currentPage == 2) {
            path.overrideSprite = Resources.Load("Images/Levels/punktir2", typeof(Sprite)) as Sprite;
        }


        if (currentPage == 1) {
            leftBtn.GetComponent<Button>().interactable = false;
            rightBtn.GetComponent<Button>().interactable = true;
        } else {
            leftBtn.GetComponent<Button>().interactable = true;
            rightBtn.GetComponent<Button>().interactable = false;
        }

        StartCoroutine(GetFiles());

    }

    #region Button Clicks
    public void Back() {
        SoundManager.Instance.PlaySound(SoundType.key, false);
        Main.Instance.WaitForAnimation(0.5f, () => {
            Main.Instance.currentLevel = 0;
            Main.Instance.currentPage = Main.Page.Packs;
            SceneManager.LoadScene("MainMenu");
        });
    }

    public void PageUp() {
        SoundManager.Instance.PlaySound(SoundType.key, false);
        // Stops a GetFiles still waiting on the server, so its reply cannot fill the grid for the
        // page just left.
        StopAllCoroutines();
        currentPage++;
        // The path sprite changes only on reaching the last page; PageDown switches it back only
        // on returning to page 1.
        if (currentPage == maxPage) {
            path.overrideSprite = Resources.Load("Images/Levels/punktir2", typeof(Sprite)) as Sprite;
            leftBtn.GetComponent<Button>().interactable = true;
            rightBtn.GetComponent<Button>().interactable = false;
        }

        StartCoroutine(GetFiles());
    }

    public void PageDown() {
        SoundManager.Instance.PlaySound(SoundType.key, false);
        StopAllCoroutines();
        currentPage--;
        if (currentPage == 1) {
            path.overrideSprite = Resources.Load("Images/Levels/punktir", typeof(Sprite)) as Sprite;
            leftBtn.GetComponent<Button>().interactable = false;
            rightBtn.GetComponent<Button>().interactable = true;
        }
        StartCoroutine(GetFiles());
    }
    #endregion
}
