/*
 * Runs a tutorial overlay: a character whose Animator switches between talking and idle states, a
 * speech bubble typed out one character at a time from translated "tutor_N" keys, a pointing hand
 * that pulses at a point or travels along a path, and a video panel fed by a VideoPlayer or an
 * Animator. Steps are queued as Action callbacks with AddAction and run one per TutorNextStep,
 * which a mouse press triggers once canSkip is set, as does SkipVideo. Typing shares
 * currentCoroutine and hand motion shares handCoroutine, so starting new work on either slot first
 * stops what runs there.
 */
using Bridalin.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public class Tutor : MonoBehaviour
{
    public Text messageText;

    /// <summary>
    /// Slot for the typing coroutine; WriteMessage and WriteMessages stop it before starting
    /// another, so only one message types at a time.
    /// </summary>
    public Coroutine currentCoroutine;

    /// <summary>
    /// Both hand loops restart themselves and store the new coroutine here, so stopping this field
    /// always reaches the iteration currently running.
    /// </summary>
    public Coroutine handCoroutine;

    VideoPlayer player;

    public RawImage videoScreen;

    public RectTransform hand;

    public Animator girlAnim;

    /// <summary>
    /// While true, every left mouse press in Update advances the tutorial one step; playVideo sets
    /// it for looping videos.
    /// </summary>
    public bool canSkip = false;

    public event Action OnSkip;

    public int actionsCount;

    string[] messages =
    {
        "Привет.",
        "Помоги мне пожалуйста собрать все цветы, перетащив их на поля того же цвета.",
        "Спасибо! А попробуй собрать сразу несколько цветов, они тянутся друг за другом.",
        "Невероятно! Спасибо большое! А давай дружить. Впереди огромные поля цветов.",

        "За некоторые уровни можно получить шкатулки с сокровищами.",


        "Камешек разворота. Он поможет тебе развернуть змейку даже в самой неудобной сетуации.",
        "Камешек перемешивания. Он поможет тебе перемешать все цветы на поле.",
        "Камешек отмены хода. Поможет отменить последнее действие, если ты ошибся.",
        "Надоели облака? Этот камешек поможет тебе.",
        "И ещё раз.",
        "Из-за облаков не видно цветы! Возьми незакрытый цветок и разгони им облака.",
        "Камешек перемещения, поможет поменять цветы местами.",
    };

    /// <summary>
    /// When false, TutorNextStep returns at once, so neither taps nor SkipVideo can advance the
    /// queue.
    /// </summary>
    public bool canNextAction = true;

    /// <summary>
    /// Replaced in Start by the character's scene position; SetDefaultPos restores it after the
    /// centered layout.
    /// </summary>
    Vector2 defaultPos = new Vector2(31, 0);

    Vector2 defaultMessagePos = new Vector2(185, 179);

    /// <summary>
    /// Targets for SetWinScreenPos, measured from a centered anchor and pivot.
    /// </summary>
    Vector2 winScreenPos = new Vector2(0, 0);

    Vector2 winMessagePos = new Vector2(-11, 152);

    void Start()
    {
        // Captured before any layout switch moves these elements, so SetDefaultPos can return them
        // to where the scene placed them.
        defaultPos = girlAnim.GetComponent<RectTransform>().anchoredPosition;
        defaultMessagePos = messageText.transform.parent.GetComponent<RectTransform>().anchoredPosition;
    }

    public void WriteMessage(int current)
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
        }

        currentCoroutine = StartCoroutine(writeMessage(current));
    }

    public void WriteMessages(int[] sequence)
    {
        if (currentCoroutine != null)
        {
            StopCoroutine(currentCoroutine);
            // Interrupted typing may have left the talking animation on, so it is reset to idle
            // before the new sequence.
            girlAnim.Play("GirlTalkStay");
        }

        currentCoroutine = StartCoroutine(writeMessages(sequence));
    }

    private void Update()
    {
        if (canSkip && Input.GetMouseButtonDown(0))
        {
            TutorNextStep();
        }

        // Copied every frame so the public count follows the queue length.
        actionsCount = actions.Count;

        if (messageText != null && messageText.isActiveAndEnabled)
        {
            messageText.text = messageText.text;
        }
    }

    /// <summary>
    /// Shows the bubble, clears it, waits messagesDelay, then appends one character per
    /// messageSpeedDelay. WaitForSeconds lasts at least one frame, so at 60 fps with 0.01 s a
    /// 40-character message takes about 40 frames, roughly 0.67 s.
    /// </summary>
    IEnumerator writeMessage(int current)
    {
        messageText.transform.parent.gameObject.SetActive(true);
        messageText.gameObject.SetActive(true);

        messageText.text = string.Empty;

        yield return new WaitForSeconds(messagesDelay);

        girlAnim.Play("GirlTalk");

        // The index selects a translation key, e.g. 3 gives "tutor_3".
        var message = Translations.Translate("tutor_" + current);
        Debug.Log(message);
        foreach(var s in message)
        {
            messageText.text += s;
            yield return new WaitForSeconds(messageSpeedDelay);
        }

        girlAnim.Play("GirlTalkStay");
    }

    /// <summary>
    /// Each entry replaces the previous text instead of appending, returns to idle when typed, then
    /// pauses messagesDelay. An empty sequence leaves an empty bubble shown after 0.5 s.
    /// </summary>
    IEnumerator writeMessages(int[] sequence)
    {
        messageText.transform.parent.gameObject.SetActive(true);
        messageText.gameObject.SetActive(true);

        messageText.text = string.Empty;

        yield return new WaitForSeconds(0.5f);

        foreach(var message in sequence)
        {
            girlAnim.Play("GirlTalk");

            messageText.text = string.Empty;

            var text = Translations.Translate("tutor_" + message);
            Debug.Log(text);
            foreach (var s in text)
            {
                messageText.text += s;
                yield return new WaitForSeconds(messageSpeedDelay);
            }

            girlAnim.Play("GirlTalkStay");

            yield return new WaitForSeconds(messagesDelay);
        }
    }

    /// <summary>
    /// Starts the looping path animation with a fade-in on each pass.
    /// </summary>
    public void HandAnimation(Vector2[] path, float speed = 10f)
    {
        if (handCoroutine != null)
        {
            StopCoroutine(handCoroutine);
        }

        hand.gameObject.SetActive(true);

        handCoroutine = StartCoroutine(animHand(path, speed));
    }

    /// <summary>
    /// Shows the hand pulsing in place at pos until handCoroutine is stopped.
    /// </summary>
    public void HandClickAnim(Vector2 pos)
    {
        hand.gameObject.SetActive(true);

        handCoroutine = StartCoroutine(animHandClick(pos));
    }

    /// <summary>
    /// Endless cycle: a press at path[0], then after 1 second a single move pass without fade-in,
    /// whose callback starts the whole cycle again. It stops only through StopHand or
    /// SetWinScreenPos, which stop handCoroutine and hide the hand, so the pending pass is skipped.
    /// </summary>
    public void HandClickAndMove(Vector2[] path, float speed = 10f)
    {
        hand.gameObject.SetActive(true);

        // Stores the pulse loop in handCoroutine, which the callback stops before the move pass.
        HandClickAnim(path[0]);

        Main.Instance.WaitForAnimation(1, () => 
        {
            if (!hand.gameObject.activeSelf) return;

            if (handCoroutine != null)
            {
                StopCoroutine(handCoroutine);
            }

            handCoroutine = StartCoroutine(animHand(path, speed, true, () => HandClickAndMove(path, speed)));
        });
    }

    public void StopHand()
    {
        if (handCoroutine != null)
        {
            StopCoroutine(handCoroutine);
        }

        // Re-enables the Image before hiding the object so the next HandAnimation or HandClickAnim
        // shows a visible hand.
        hand.GetComponent<Image>().enabled = true;
        hand.gameObject.SetActive(false);
    }


    /// <summary>
    /// Index of the last action run; -1 means none, so the next TutorNextStep runs index 0.
    /// </summary>
    int currentAction = -1;
    /// <summary>
    /// Both delays are in seconds: the pause around messages and the pause after each typed
    /// character.
    /// </summary>
    public float messagesDelay = 0.01f;
    public float messageSpeedDelay = 0.01f;

    public List<Action> actions = new List<Action>();

    /// <summary>
    /// Re-runs the current action. At -1, before the first step or after a wrap, the index is out
    /// of range and List throws ArgumentOutOfRangeException.
    /// </summary>
    public void StartCurrentAction()
    {
        if (actions[currentAction] != null) actions[currentAction].Invoke();
    }

    /// <summary>
    /// Scale eases toward 0.7 by 4·deltaTime of the gap per frame and snaps once within 0.05. At 60
    /// fps the gap of 0.3 shrinks by about 6.7% a frame and reaches 0.05 after about 26 frames; the
    /// scale then returns to 1 the same way.
    /// </summary>
    IEnumerator animHandClick(Vector2 pos)
    {
        hand.anchoredPosition = pos;

        var img = hand.GetComponent<Image>();
        float startScale = 1;
        img.color = Color.white;
        float scale = startScale;
        var toScale = scale * 0.7f;
        while (Mathf.Abs(scale - toScale) > 0.05f)
        {
            scale = Mathf.Lerp(scale, toScale, 4f * Time.deltaTime);
            hand.transform.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }

        // Snapping removes the leftover 0.05 gap so the grow phase starts exactly at 0.7.
        hand.transform.localScale = new Vector3(toScale, toScale, toScale);
        scale = hand.transform.localScale.x;
        toScale = startScale;
        while (Mathf.Abs(scale - toScale) > 0.05f)
        {
            scale = Mathf.Lerp(scale, toScale, 4f * Time.deltaTime);
            hand.transform.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }

        hand.transform.localScale = new Vector3(toScale, toScale, toScale);

        // Restarting through a new coroutine keeps the pulse going until handCoroutine is stopped.
        handCoroutine = StartCoroutine(animHandClick(pos));
    }

    /// <summary>
    /// Jumps to path[0], fades in unless oneTime, waits 0.6 s, visits each point in order, then
    /// fades out. Without oneTime it restarts itself. Any action is invoked at the end.
    /// </summary>
    IEnumerator animHand(Vector2[] path, float speed, bool oneTime = false, Action action = null)
    {
        hand.anchoredPosition = path[0];

        var img = hand.GetComponent<Image>();
        img.color = Color.white;

        float alpha = 0;
        if (!oneTime)
        {
            while (alpha < 0.9f)
            {
                alpha = Mathf.Lerp(alpha, 1, 10 * Time.deltaTime);
                img.color = new Color(1, 1, 1, alpha);
                yield return null;
            }
        }

        yield return new WaitForSeconds(0.6f);

        foreach(var p in path)
        {
            // Each frame covers speed·deltaTime of the remaining gap: speed 10 at 60 fps moves
            // about a sixth of the way, ending within 0.1 units. Because path[0] is the start
            // position, the first point is passed at once.
            while (Vector2.Distance(hand.anchoredPosition, p) > 0.1f)
            {
                hand.anchoredPosition = Vector2.Lerp(hand.anchoredPosition, p, speed * Time.deltaTime);
                yield return null;
            }
        }

        alpha = 1;
        while(alpha > 0.1f)
        {
            alpha = Mathf.Lerp(alpha, 0, 10 * Time.deltaTime);
            img.color = new Color(1, 1, 1, alpha);
            yield return null;
        }

        // HandClickAndMove passes oneTime, so its pass ends here and its callback starts the next
        // cycle.
        if (!oneTime)
        {
            handCoroutine = StartCoroutine(animHand(path, speed));
        }

        if (action != null)
        {
            action.Invoke();
        }
    }

    /// <summary>
    /// Hides only the bubble's parent; the text object keeps its active flag for the next write.
    /// </summary>
    public void HideMessage()
    {
        messageText.transform.parent.gameObject.SetActive(false);
    }

    public void Hide(float time)
    {
        // Deactivating the object after the delay also stops every coroutine this component runs.
        StartCoroutine(hide(time));
    }

    IEnumerator hide(float time)
    {
        yield return new WaitForSeconds(time);
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Moves anchors and pivots to the left middle, restores the positions saved in Start and loads
    /// the normal bubble sprite from Resources.
    /// </summary>
    public void SetDefaultPos()
    {
        girlAnim.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
        girlAnim.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
        girlAnim.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
        girlAnim.GetComponent<RectTransform>().anchoredPosition = defaultPos;

        messageText.transform.parent.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.5f);
        messageText.transform.parent.GetComponent<RectTransform>().anchorMax = new Vector2(0, 0.5f);
        messageText.transform.parent.GetComponent<RectTransform>().pivot = new Vector2(0, 0.5f);
        messageText.transform.parent.GetComponent<RectTransform>().anchoredPosition = defaultMessagePos;

        messageText.transform.parent.GetComponent<Image>().overrideSprite = Resources.Load("Images/UI/tutor-oblako", typeof(Sprite)) as Sprite;
    }

    /// <summary>
    /// Stops the hand, centers the character and bubble, swaps the bubble sprite and types message
    /// 3.
    /// </summary>
    public void SetWinScreenPos()
    {
        if (handCoroutine != null)
        {
            StopCoroutine(handCoroutine);
        }

        hand.gameObject.SetActive(false);

        girlAnim.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
        girlAnim.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        girlAnim.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        girlAnim.GetComponent<RectTransform>().anchoredPosition = winScreenPos;

        messageText.transform.parent.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
        messageText.transform.parent.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        messageText.transform.parent.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
        messageText.transform.parent.GetComponent<RectTransform>().anchoredPosition = winMessagePos;

        messageText.transform.parent.GetComponent<Image>().overrideSprite = Resources.Load("Images/UI/final-oblako", typeof(Sprite)) as Sprite;

        WriteMessage(3);
    }

    /// <summary>
    /// Resets the layout and shows the character, with the bubble hidden until a message is
    /// written.
    /// </summary>
    public void ShowGirl()
    {
        SetDefaultPos();
        girlAnim.gameObject.SetActive(true);
        messageText.transform.parent.gameObject.SetActive(false);
    }

    /// <summary>
    /// Plays the jump and returns to idle after 1.35 s through Main's timed callback.
    /// </summary>
    public void PlayAnimation()
    {
        girlAnim.Play("JumpGirl");

        Main.Instance.WaitForAnimation(1.35f, () =>
        {
            girlAnim.Play("GirlTalkStay");
        });
    }

    public void ShowVideo(string urlVideo, int message)
    {
        // Each call adds a new VideoPlayer component and keeps only the latest in player.
        player = gameObject.AddComponent<VideoPlayer>();

        player.playOnAwake = false;
        player.source = VideoSource.VideoClip;

        player.clip = Resources.Load(urlVideo, typeof(VideoClip)) as VideoClip;

        // Looping stays at its default true, so playVideo also sets canSkip and taps advance the
        // tutorial.
        StartCoroutine(playVideo(urlVideo, () => WriteMessage(message)));

        // Runs at once, before the clip is prepared, so the layout is ready when the panel
        // appears.
        SetDefaultPos();
    }

    /// <summary>
    /// Shows the panel driven by an Animator state instead of a clip; canSkip is left unchanged.
    /// </summary>
    public void ShowVideoAnim(string anim, int message)
    {
        videoScreen.transform.parent.parent.gameObject.SetActive(true);

        videoScreen.color = Color.white;

        videoScreen.GetComponent<Animator>().Play(anim);

        WriteMessage(message);

        StopHand();
    }

    public void ShowVideoAnim(string anim, int[] messages)
    {
        videoScreen.transform.parent.parent.gameObject.SetActive(true);

        videoScreen.color = Color.white;

        videoScreen.GetComponent<Animator>().Play(anim);

        WriteMessages(messages);

        StopHand();
    }

    public void ShowVideo(string urlVideo, int[] messages)
    {
        player = gameObject.AddComponent<VideoPlayer>();

        player.playOnAwake = false;
        player.source = VideoSource.VideoClip;

        player.clip = Resources.Load(urlVideo, typeof(VideoClip)) as VideoClip;

        // With looping false, canSkip is not set, and messages start only once the player reports
        // it is playing.
        StartCoroutine(playVideo(urlVideo, () => WriteMessages(messages), false));

        SetDefaultPos();
    }

    /// <summary>
    /// StopAllCoroutines also stops typing, hand and pending hide coroutines on this object. The
    /// skipped player is destroyed last, and not one that the next step's ShowVideo has added.
    /// </summary>
    public void SkipVideo()
    {
        // Needs player assigned by ShowVideo; on an unassigned field player.Stop throws
        // NullReferenceException.
        VideoPlayer skipped = player;
        player.Stop();

        StopAllCoroutines();

        messageText.transform.parent.gameObject.SetActive(false);
        videoScreen.transform.parent.parent.gameObject.SetActive(false);

        // With queued actions the tutorial moves on; otherwise the whole tutor is deactivated.
        if(actions.Count > 0)
        {
            TutorNextStep();
        }
        else
        {
            gameObject.SetActive(false);
        }

        if (OnSkip != null)
        {
            OnSkip.Invoke();
        }

        Destroy(skipped);
    }

    /// <summary>
    /// Prepare runs asynchronously and is polled each frame. The panel appears and binds
    /// player.texture only once preparation has finished.
    /// </summary>
    IEnumerator playVideo(string url, Action action, bool looping = true)
    {
        player.Prepare();

        while (!player.isPrepared)
        {
            yield return null;
        }

        videoScreen.transform.parent.parent.gameObject.SetActive(true);

        videoScreen.color = Color.white;

        videoScreen.texture = player.texture;

        player.Play();

        if (looping)
        {
            player.isLooping = true;

            canSkip = true;
        }
        else
        {
            player.isLooping = true;

            while (!player.isPlaying)
            {
                yield return null;
            }
        }

        StopHand();

        // The callback runs after StopHand so the message typing starts with no hand on screen.
        action();
    }

    /// <summary>
    /// Advances the tutorial queue one step per call. Blocked while canNextAction is false and a
    /// no-op on an empty list. The hand is stopped first so the next action starts without a
    /// leftover pointer. When the index passes the end it wraps to -1 without invoking anything, so
    /// after the last action one extra tap is spent before action 0 runs again.
    /// </summary>
    public void TutorNextStep()
    {
        if (!canNextAction)
        {
            return;
        }

        StopHand();

        if(actions.Count <= 0) return;

        currentAction++;

        if (currentAction >= actions.Count)
        {
            currentAction = -1;
        }
        else
        {
            if (actions[currentAction] != null)
            {
                actions[currentAction].Invoke();
            }
        }
    }

    /// <summary>
    /// Null entries are allowed; TutorNextStep skips them when reached.
    /// </summary>
    public void AddAction(Action action)
    {
        actions.Add(action);
    }

    public void ClearActions()
    {
        actions.Clear();
        actions = new List<Action>();
        // Resetting the index makes the next TutorNextStep run the first action added after
        // clearing.
        currentAction = -1;
    }
}
