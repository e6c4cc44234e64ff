/*
 * Drives one element of a grid puzzle and, through static lists, the shared board: elements holds
 * every element sorted by cell index, and snakeList holds the chained elements with the head
 * first. Clicking an element makes it the head through AddHead. Dragging the head keeps it within
 * 0.8 units of its cell, and entering the trigger of an orthogonally adjacent element makes a
 * move: the chain shifts forward, the touched element is sent to the tail's old cell, and a
 * same-coloured element joins the chain. In swap mode (isChanging) an element can be dragged onto
 * any element outside the chain and exchanged with it on release. Update animates each element
 * toward its resting position and redraws the chain line.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Element : MonoBehaviour
{
    /// <summary>
    /// After each Sort by Index, an element's list position equals its cell index, which is what
    /// lets lookups such as elements[left] find neighbours by number.
    /// </summary>
    public static List<Element> elements = new List<Element>();
    /// <summary>
    /// Elements chained to the current head, with the head at index 0 and the tail last; new
    /// same-coloured elements are appended at the tail.
    /// </summary>
    public static List<Element> snakeList = new List<Element>();
    /// <summary>
    /// Cell indices that still hold an ordinary cloud; CheckCloud removes an entry once the head
    /// moves next to that cell.
    /// </summary>
    public static List<int> clouds = new List<int>();
    /// <summary>
    /// Cell indices with thunder clouds; an entry is removed when the dragged head's trigger enters
    /// the cloud object on that cell.
    /// </summary>
    public static List<int> thunderClouds = new List<int>();

    /// <summary>
    /// Snapshots pushed by SaveFieldState: one colour per element in elements order (-1 for an
    /// inactive one), followed by the turn count as the last entry.
    /// </summary>
    public static Stack<List<int>> fieldStates = new Stack<List<int>>();
    /// <summary>
    /// Set while this element is dragged in swap mode; setUnswopBoost clears it.
    /// </summary>
    public bool thisChange = false;
    public GameObject headPfb;
    /// <summary>
    /// Renderer order captured in Start so it can be restored after a drag raises it to 10.
    /// </summary>
    public int sortingOrder;
    /// <summary>
    /// Element under this one during a swap-mode drag; the two are exchanged on mouse release.
    /// </summary>
    public Element currentSwapElement;
    public bool inSnake = false;
    public bool upWall = false;
    public bool downWall = false;
    public bool leftWall = false;
    public bool rightWall = false;
    /// <summary>
    /// Swap mode: drags move any element outside the chain freely, and collisions pick a swap
    /// target instead of making moves.
    /// </summary>
    public static bool isChanging = false;
    public static bool isGameStarted = false;
    /// <summary>
    /// Local-space waypoints that Update walks through at constant speed before easing back to
    /// prevPos; a displaced element uses them to travel along the chain.
    /// </summary>
    public List<Vector2> moveList = new List<Vector2>();
    /// <summary>
    /// Resting local position of the element's cell; cell centres sit on half units, e.g. (2.5,
    /// 1.5).
    /// </summary>
    public Vector2 prevPos;
    public static Element head;
    public bool upCell, downCell, leftCell, rightCell;
    /// <summary>
    /// Moves made in this level; each move adds one, and reaching LevelController.MaxTurns stops
    /// dragging.
    /// </summary>
    public static int turns = 0;
    public bool isDisabled = false;
    public bool isBlocked = false;
    private bool isDraging = false;
    public bool canSelect = true;
    public int thisColor;
    /// <summary>
    /// True once the current head has moved; until AddHead or ClearHead resets it, clicking another
    /// element does not pick a new head.
    /// </summary>
    public static bool makeTurn = false;
    /// <summary>
    /// i runs along local x and j along local y; together they define Index.
    /// </summary>
    public int i;
    public int j;
    /// <summary>
    /// Tells AddHead it was called from ReverseSnake, so it keeps the chain instead of clearing it.
    /// </summary>
    public static bool isRevers = false;
    public static float baseScale = 0.9f;
    /// <summary>
    /// Set when the dragged head touches a wall trigger; while set, CheckDiagonal refuses moves.
    /// </summary>
    private bool hitWall;

    /// <summary>
    /// Global gate for dragging; it is turned off once the turn limit is reached.
    /// </summary>
    public static bool canDrag = true;

    /// <summary>
    /// Cell number in which each i holds Cols cells: with Cols = 5, i = 2 and j = 3 give 13, and
    /// setting 13 gives back i = 2 and j = 3 by division and remainder.
    /// </summary>
    public int Index
    {

        get
        {

            return i * Main.Instance.currentSceneObject.Cols + j;
        }

        set
        {
            i = value / Main.Instance.currentSceneObject.Cols;
            j = value % Main.Instance.currentSceneObject.Cols;
        }

    }

    // Start is called before the first frame update
    void Start()
    {

        // The placed position becomes the resting cell position that Update eases back to.
        prevPos = transform.localPosition;
        sortingOrder = GetComponent<SpriteRenderer>().sortingOrder;

    }

    // Update is called once per frame
    void Update()
    {
        // This braceless if covers the whole if/else below, so a dragged element follows the
        // cursor instead of its path or resting position; the line and block updates after it run
        // every frame.
        if (!isDraging)

            if (moveList.Count > 0)
            {

                // Moves at a constant 20 units per second toward the front waypoint only, so
                // waypoints are visited in order.
                transform.localPosition = Vector2.MoveTowards(transform.localPosition, moveList[0], 20f * Time.deltaTime);
                // MoveTowards lands exactly on the target when it is within one step, so the
                // distance reaches zero and the waypoint is dropped.
                if (Vector2.Distance(transform.localPosition, moveList[0]) <= float.Epsilon)
                {
                    moveList.RemoveAt(0);
                }
            }
            else
            {
                // Each frame covers 8*deltaTime of the remaining gap, about 13% at 60 fps, so the
                // element settles smoothly into prevPos.
                transform.localPosition = Vector2.Lerp(transform.localPosition, prevPos, 8f * Time.deltaTime);
            }


        // World positions of the chain in order, head first, which the head's LineRenderer draws
        // as a polyline.
        Vector3[] coord = new Vector3[snakeList.Count];

        for (int i = 0; i < snakeList.Count; i++)
        {
            coord[i] = snakeList[i].transform.position;
        }

        if (head)
        {
            head.GetComponent<LineRenderer>().positionCount = coord.Length;
            head.GetComponent<LineRenderer>().SetPositions(coord);


            // Each element stores its own result, but CheckBlock can be true only for the head.
            if (isGameStarted)
            {
                isBlocked = CheckBlock();
            }
        }

    }

    /// <summary>
    /// Inactive elements record -1 instead of a colour; the list length is elements.Count + 1
    /// because turns is appended last.
    /// </summary>
    public static void SaveFieldState()
    {
        List<int> list = new List<int>();
        foreach (Element el in elements)
        {
            if (el.isActiveAndEnabled)
            {
                list.Add(el.thisColor);
            }
            else
            {
                list.Add(-1);
            }
        }

        list.Add(turns);
        fieldStates.Push(list);

    }



    /// <summary>
    /// Makes this element the head. A new selection drops the old chain through ClearHead, while a
    /// first selection or a reversal snapshots the board instead. It then refreshes the wall flags,
    /// resets makeTurn, starts the rotation effect and attaches a head marker prefab as a child at
    /// 0.45 scale. It does not change snakeList; callers add or reorder members.
    /// </summary>
    public void AddHead()
    {
        if (head != null && !isRevers)
        {
            ClearHead();
        }
        else
        {
            SaveFieldState();

        }
        // Wall flags depend on prevPos, so they are refreshed for the cell the new head rests in.
        CheckWalls();
        isRevers = false;
        makeTurn = false;
        head = this;
        Main.Instance.tutor.TutorNextStep();

        // Tutorial statistic: the level is sent as pack*1000 + level, then "/", then the scene,
        // e.g. 1001/0 for scene 0.
        if (Main.Instance.currentPack == 1 && Main.Instance.currentLevel == 1)
        {
            string level = (Main.Instance.currentPack * 1000 + Main.Instance.currentLevel).ToString() + "/" + Main.Instance.currentScene;
            string data = $"{{\"level\": \"{level}\"}}";
            Debug.Log(data);
            Main.Instance.pelnozaNetwork.SendStat(DZEventType.TutorGetChip, data);
        }

        GetComponent<Rotator>().enabled = true;
        GetComponent<Rotator>().s = UnityEngine.Random.Range(7f, 10f);
        GameObject prefab = Resources.Load("Prefabs/Field/Elements/Head", typeof(GameObject)) as GameObject;
        GameObject newObj = Instantiate(prefab);
        // Parented to the head so it moves with it; ClearHead and ReverseSnake destroy the head's
        // first child as this marker.
        newObj.transform.SetParent(head.transform);
        newObj.transform.position = head.transform.position;
        newObj.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);
        newObj.GetComponent<Rotator>().scaleMin = 1.5f;
        SoundManager.Instance.PlaySound(SoundType.element, false);
        head.gameObject.GetComponent<LineRenderer>().enabled = true;

        if (Main.Instance.currentPack == 1 && Main.Instance.currentLevel == 12 && Main.Instance.currentScene == 0)
        {
            Main.Instance.tutor.StopHand();
        }

    }

    void OnMouseDown()
    {
        // Clicks are ignored before the game starts, in swap mode, on the current head, and after
        // the current head has moved.
        if (!isGameStarted)
        {
            return;
        }
        if (isChanging)
        {
            return;
        }
        if (head == this)
        {
            return;
        }
        if (!makeTurn && canSelect)
        {
            CheckCloud();
            // If a head existed, AddHead has already cleared the chain, so this element starts a
            // new chain of one below.
            AddHead();
            // Every background whose colour matches this element starts blinking, and ClearHead
            // later stops it.
            foreach (Background bg in Background.backgrounds)
            {
                if (bg.thisColor == thisColor)
                {
                    bg.isBlinking = true;
                }
            }
            if (Element.snakeList.Count == 0)
            {
                Element.snakeList.Add(this);
                GetComponent<Rotator>().enabled = true;
                GetComponent<Rotator>().s = UnityEngine.Random.Range(7f, 10f);

            }
        }
        else
        {
            return;
        }

    }

    /// <summary>
    /// Returns true only for the head, and only when none of its four neighbour cells can be
    /// entered. A side is free when its index exists, the element there is not in the chain, is
    /// active and not disabled, and no wall is on that side. For example, a head in a corner whose
    /// other two neighbours are in the chain is blocked.
    /// </summary>
    public bool CheckBlock()
    {

        if (head != this)
        {
            return false;
        }

        int up = GetUpNeighbour();
        int down = GetDownNeighbour();
        int left = GetLeftNeighbour();
        int right = GetRightNeighbour();

        if (left >= 0)
        {
            if (!snakeList.Contains(Element.elements[left]))
            {
                if (Element.elements[left].gameObject.activeSelf)
                {
                    if (!Element.elements[left].isDisabled)
                    {
                        if (!leftWall)
                        {
                            return false;
                        }
                    }
                }
            }
        }

        if (right > 0)
        {
            if (!snakeList.Contains(Element.elements[right]))
            {
                if (Element.elements[right].gameObject.activeSelf)
                {
                    if (!Element.elements[right].isDisabled)
                    {
                        if (!rightWall)
                        {
                            return false;
                        }

                    }
                }
            }
        }

        if (down >= 0)
        {
            if (!snakeList.Contains(Element.elements[down]))
            {
                if (Element.elements[down].gameObject.activeSelf)
                {
                    if (!Element.elements[down].isDisabled)
                    {
                        if (!downWall)
                        {
                            return false;
                        }

                    }
                }
            }
        }

        if (up >= 0)
        {
            if (!snakeList.Contains(Element.elements[up]))
            {
                if (Element.elements[up].gameObject.activeSelf)
                {
                    if (!Element.elements[up].isDisabled)
                    {
                        if (!upWall)
                        {
                            return false;
                        }

                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Raises the element to sorting order 10 so it draws above the others while dragged. In swap
    /// mode, any element outside the chain follows the cursor; otherwise only the head moves.
    /// </summary>
    void OnMouseDrag()
    {
        if (!canDrag)
        {
            return;
        }
        GetComponent<SpriteRenderer>().sortingOrder = 10;
        if (isChanging)
        {
            if (snakeList.Contains(this))
            {
                return;
            }

            Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            transform.position = mousePosition;
            isDraging = true;
            thisChange = true;
            return;
        }

        if (this != head)
        {
            return;
        }

        Vector2 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        transform.position = pos;

        // The board spans Rows cells along x and Cols cells along y, so centres run from 0.5 up to
        // Rows-0.5 and Cols-0.5.
        if (transform.localPosition.x < 0.5)
        {
            transform.localPosition = new Vector2(0.5f, transform.localPosition.y);
        }
        if (transform.localPosition.y < 0.5)
        {
            transform.localPosition = new Vector2(transform.localPosition.x, 0.5f);

        }

        if (transform.localPosition.x > Main.Instance.currentSceneObject.Rows - 0.5f)
        {
            transform.localPosition = new Vector2(Main.Instance.currentSceneObject.Rows - 0.5f, transform.localPosition.y);
        }
        if (transform.localPosition.y > Main.Instance.currentSceneObject.Cols - 0.5f)
        {
            transform.localPosition = new Vector2(transform.localPosition.x, Main.Instance.currentSceneObject.Cols - 0.5f);
        }

        // Each axis is held within 0.8 units of the cell, e.g. from prevPos (2.5, 1.5) a cursor at
        // x = 4.0 is held at x = 3.3. Both axes can shift at once, so the head can reach
        // diagonally, which CheckDiagonal rejects.
        if (transform.localPosition.x < prevPos.x - 0.8f)
        {
            transform.localPosition = new Vector2(prevPos.x - 0.8f, transform.localPosition.y);
        }
        if (transform.localPosition.x > prevPos.x + 0.8f)
        {
            transform.localPosition = new Vector2(prevPos.x + 0.8f, transform.localPosition.y);
        }
        if (transform.localPosition.y < prevPos.y - 0.8f)
        {
            transform.localPosition = new Vector2(transform.localPosition.x, prevPos.y - 0.8f);
        }
        if (transform.localPosition.y > prevPos.y + 0.8f)
        {
            transform.localPosition = new Vector2(transform.localPosition.x, prevPos.y + 0.8f);
        }

        // Runs last, so a blocked side pulls that axis back to the cell centre after the other
        // clamps.
        CheckNeighbours();
        isDraging = true;
    }

    /// <summary>
    /// Stops the dragged head from moving toward a side blocked by an inactive or disabled element
    /// or a wall, by pinning that axis to prevPos. Board edges have no neighbour index here; the
    /// board clamp in OnMouseDrag covers them.
    /// </summary>
    void CheckNeighbours()
    {
        CheckWalls();

        int left = GetLeftNeighbour();

        if (left >= 0)
        {
            if (!Element.elements[left].gameObject.activeSelf || Element.elements[left].isDisabled || leftWall)
            {
                if (transform.localPosition.x < prevPos.x)
                {
                    transform.localPosition = new Vector2(prevPos.x, transform.localPosition.y);
                }
            }
        }

        int right = GetRightNeighbour();

        if (right >= 0)
        {
            if (!Element.elements[right].gameObject.activeSelf || Element.elements[right].isDisabled || rightWall)
            {
                if (transform.localPosition.x > prevPos.x)
                {
                    transform.localPosition = new Vector2(prevPos.x, transform.localPosition.y);
                }
            }
        }

        int up = GetUpNeighbour();

        if (up >= 0)
        {
            if (!Element.elements[up].gameObject.activeSelf || Element.elements[up].isDisabled || upWall)
            {
                if (transform.localPosition.y > prevPos.y)
                {
                    transform.localPosition = new Vector2(transform.localPosition.x, prevPos.y);
                }
            }
        }


        int down = GetDownNeighbour();

        if (down >= 0)
        {
            if (!Element.elements[down].gameObject.activeSelf || Element.elements[down].isDisabled || downWall)
            {
                if (transform.localPosition.y < prevPos.y)
                {
                    transform.localPosition = new Vector2(transform.localPosition.x, prevPos.y);
                }
            }
        }
    }

    /// <summary>
    /// Ends a drag. If a swap target was picked, this element and the target exchange cells and
    /// swap mode ends; then the field is re-evaluated and the saved sorting order restored.
    /// </summary>
    private void OnMouseUp()
    {
        if (!canDrag)
        {
            GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
            return;
        }
        isDraging = false;
        hitWall = false;

        if (currentSwapElement != null)
        {
            print("Swap: " + currentSwapElement.name);
            Swap(currentSwapElement, this);
            setUnswopBoost();
        }


        // The Field component sits on the grandparent of each element.
        transform.parent.parent.GetComponent<Field>().CheckField();
        GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
    }

    // Swap
    private void setUnswopBoost()
    {
        // Leaves swap mode: clears the target and flags, re-enables chain members, and re-sorts
        // elements so list positions match Index again after the exchange.
        currentSwapElement = null;
        thisChange = false;
        isChanging = false;
        foreach (Element el in snakeList)
        {
            el.Enable();
        }
        elements.Sort((Element e, Element k) => e.Index.CompareTo(k.Index));
        GetComponent<Transform>().parent.parent.GetComponent<Field>().ColorBlink();
    }
    // Unswap end

    public static void ClearHead()
    {
        // Does nothing without a head. Otherwise it removes the head marker and resets makeTurn.
        // Each chain member stops rotating, returns to baseScale, loses its first child and hides
        // its line. The chain is then emptied and background blinking stops.
        if (head != null)
        {
            if (head.transform.GetChild(0) != null)
            {
                Destroy(head.transform.GetChild(0).gameObject);
            }
            head = null;

            makeTurn = false;

            foreach (Element el in snakeList)
            {
                el.GetComponent<Rotator>().enabled = false;
                el.transform.localScale = Vector3.one * baseScale;
                Destroy(el.transform.GetChild(0).gameObject);
                el.GetComponent<LineRenderer>().enabled = false;
            }
            snakeList.Clear();
            foreach (Background bg in Background.backgrounds)
            {
                bg.isBlinking = false;
            }
        }
    }

    /// <summary>
    /// A chain needs at least two members, and then the tail becomes the head. The tail's old
    /// marker is destroyed so AddHead can attach a fresh one, and isRevers makes AddHead snapshot
    /// the board instead of clearing the chain. The list is reversed after AddHead, so the new head
    /// ends up at index 0.
    /// </summary>
    public static void ReverseSnake()
    {
        if (snakeList.Count > 1)
        {
            head.GetComponent<Rotator>().enabled = false;
            head.transform.localScale = Vector3.one * baseScale;
            head.transform.GetChild(0).GetComponent<Rotator>().scaleMin = 1.3f;
            head.GetComponent<LineRenderer>().enabled = false;
            head = snakeList[snakeList.Count - 1];

            Destroy(head.transform.GetChild(0).gameObject);

            makeTurn = false;
            isRevers = true;
            head.AddHead();
            snakeList.Reverse();
        }
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        // Leaving a wall trigger clears hitWall, so CheckDiagonal accepts moves again.
        if (collision.tag == "Wall")
        {
            hitWall = false;
        }

        // This leaves the cell highlight, and the swap target, only during a drag in swap mode
        // and only for a collider that has an Element.
        if (isDraging && isChanging)
        {

            Element el = collision.GetComponent<Element>();
            if (el == null) return;
            Background.backgrounds[el.Index].isBlinking = false;
            if (currentSwapElement == el) currentSwapElement = null;
        }
    }

    void OnTriggerStay2D(Collider2D collision)
    {
        // During a swap-mode drag, the overlapped element outside the chain becomes the swap
        // target and its cell background blinks; with several overlaps, the last one reported
        // wins.
        if (!isDraging)
        {
            return;
        }
        if (isChanging)
        {
            Element el = collision.GetComponent<Element>();
            if (el == null || snakeList.Contains(el))
            {
                return;
            }
            // Background.backgrounds is indexed by cell number, like elements.
            Background.backgrounds[el.Index].isBlinking = true;
            currentSwapElement = el;

        }
    }


    // Swap
    void OnTriggerEnter2D(Collider2D collision)
    {

        // While the head is dragged outside swap mode, a wall contact snaps x back to the cell, a
        // thunder cloud is removed for points, and an orthogonally adjacent element outside the
        // chain triggers a move.
        if (isDraging)
        {

            if (isChanging)
            {
                // In swap mode contacts are handled in OnTriggerStay2D, so this method returns
                // before the move logic.
                return;
            }

            if (collision.tag == "Wall")
            {
                hitWall = true;
                // Only x is reset, and the method returns before the move logic.
                transform.position = new Vector3(prevPos.x, transform.position.y, transform.position.z);
                return;
            }
            if (collision.tag == "Cloud")
            {
                // The cloud's parent carries the Background whose Index names the cell to drop
                // from thunderClouds.
                thunderClouds.Remove(collision.transform.parent.gameObject.GetComponent<Background>().Index);
                Destroy(collision.gameObject);
                LevelController.Instance.pointsController.AddForClouds(PointsController.CloudType.Angry);
            }
        }

        if (isDraging)
        {
            Element el = collision.GetComponent<Element>();



            // CheckDiagonal returns false only for a valid orthogonal move target.
            if (!CheckDiagonal(el))
            {
                SoundManager.Instance.PlaySound(SoundType.chip, false);

                LevelController.Instance.currentField.isBlocked = false;

                Main.Instance.tutor.TutorNextStep();

                // From now on OnMouseDown will not select a new head.
                makeTurn = true;

                // The tail's cell is recorded before the shift, because the touched element is
                // sent there.
                Vector3 mpos = snakeList[snakeList.Count - 1].prevPos;

                int mindex = snakeList[snakeList.Count - 1].Index;

                Vector3 buf = prevPos;
                int tIndex = Index;

                // Shifts the chain one step: each member takes the previous member's rest position
                // (the head keeps its own here), and UpdateList swaps Index values to match. With
                // a chain A, B, C, B moves to A's old cell and C to B's.
                foreach (Element snEl in snakeList)
                {
                    Vector3 tBuf = snEl.prevPos;
                    snEl.prevPos = buf;
                    buf = tBuf;
                    int temp = snEl.Index;
                    UpdateList(snEl.Index, tIndex);
                    tIndex = temp;
                }
                // The head takes the touched element's cell and rest position; the touched element
                // is placed at the tail's former cell just below.
                Swap(collision.GetComponent<Element>());

                // This path holds the chain's new positions, head first, and the displaced element
                // walks through it before settling in the old tail cell.
                List<Vector2> list = new List<Vector2>();
                foreach (Element Snakeel in snakeList)
                {
                    list.Add(Snakeel.prevPos);
                }

                el.Index = mindex;
                el.prevPos = mpos;

                // A same-coloured element joins the chain at the tail and gets a marker prefab.
                if (el.thisColor == thisColor && !snakeList.Contains(el))
                {
                    snakeList.Add(el);

                    GameObject prefab = Resources.Load("Prefabs/Field/Elements/Head", typeof(GameObject)) as GameObject;
                    GameObject newObj = Instantiate(prefab);
                    newObj.transform.SetParent(el.transform);
                    newObj.transform.position = el.transform.position;
                    newObj.transform.localScale = new Vector3(0.45f, 0.45f, 0.45f);

                }
                el.moveList = list;
                // Re-sorting restores elements[k] as the element at cell k after the index changes
                // above.
                elements.Sort((Element e, Element k) => e.Index.CompareTo(k.Index));

                // Collects ordinary clouds next to the head's new cell; makeTurn is now true, so
                // CheckCloud does not return early.
                CheckCloud();
                turns++;

                // At the limit, dragging is switched off everywhere and turns is clamped to
                // MaxTurns before the field is checked.
                if (turns >= LevelController.Instance.MaxTurns)
                {

                    canDrag = false;
                    isDraging = false;
                    hitWall = false;
                    turns = LevelController.Instance.MaxTurns;
                    LevelController.Instance.turns = 0;
                    LevelController.Instance.currentField.CheckField();

                }
            }


        }
    }

    /// <summary>
    /// The other party is the tail when the chain has more than one member, otherwise this element.
    /// </summary>
    private void Swap(Element el)
    {
        Element temp = this;
        if (snakeList.Count > 1)
        {
            temp = snakeList[snakeList.Count - 1];
        }

        Swap(el, temp);


    }

    /// <summary>
    /// Gives el1 the cell and rest position of el2, and gives this element el1's old ones. el2 is
    /// only read, so the result is a full exchange only when el2 is this, as in OnMouseUp.
    /// </summary>
    private void Swap(Element el1, Element el2)
    {
        var tempi = el1.i;
        var tempj = el1.j;
        Vector2 tv2 = el1.prevPos;

        el1.i = el2.i;
        el1.j = el2.j;
        el1.prevPos = el2.prevPos;

        i = tempi;
        j = tempj;
        prevPos = tv2;
    }

    // Swap end


    private void UpdateList(int i1, int i2)
    {
        // Exchanges the Index values of the elements at list positions i1 and i2, then re-sorts;
        // equal arguments leave everything in place.
        int temp = elements[i1].Index;
        elements[i1].Index = elements[i2].Index;
        elements[i2].Index = temp;
        elements.Sort((Element e, Element k) => e.Index.CompareTo(k.Index));
    }

    /// <summary>
    /// Prints each listed element's {i,j} and logs every Index in elements.
    /// </summary>
    void printList(List<Element> list)
    {
        string str = string.Empty;
        foreach (Element el in list)
        {
            str += "{" + el.i + "," + el.j + "}";
        }

        print(str);

        foreach (Element el in elements)
        {
            Debug.Log(el.Index);
        }

    }

    /// <summary>
    /// Runs only after a move and outside swap mode. For each of the four neighbour cells found in
    /// clouds, it removes the index, destroys the background's second child if it exists, and
    /// awards ordinary-cloud points.
    /// </summary>
    void CheckCloud()
    {

        if (isChanging || !makeTurn)
        {
            return;
        }
        int left = GetLeftNeighbour();
        int right = GetRightNeighbour();
        int up = GetUpNeighbour();
        int down = GetDownNeighbour();

        if (clouds.Contains(left))
        {
            clouds.Remove(left);

            // Only child 1 is destroyed; the background's first child stays.
            if (Background.backgrounds[left].transform.childCount > 1)
            {
                Destroy(Background.backgrounds[left].transform.GetChild(1).gameObject);
            }

            LevelController.Instance.pointsController.AddForClouds(PointsController.CloudType.Ordinary);
        }
        if (clouds.Contains(right))
        {
            clouds.Remove(right);

            if (Background.backgrounds[right].transform.childCount > 1)
            {
                Destroy(Background.backgrounds[right].transform.GetChild(1).gameObject);
            }

            LevelController.Instance.pointsController.AddForClouds(PointsController.CloudType.Ordinary);
        }
        if (clouds.Contains(down))
        {
            clouds.Remove(down);

            if (Background.backgrounds[down].transform.childCount > 1)
            {
                Destroy(Background.backgrounds[down].transform.GetChild(1).gameObject);
            }
            LevelController.Instance.pointsController.AddForClouds(PointsController.CloudType.Ordinary);
        }
        if (clouds.Contains(up))
        {
            clouds.Remove(up);

            if (Background.backgrounds[up].transform.childCount > 1)
            {
                Destroy(Background.backgrounds[up].transform.GetChild(1).gameObject);
            }

            LevelController.Instance.pointsController.AddForClouds(PointsController.CloudType.Ordinary);
        }
    }

    /// <summary>
    /// Left and right step by Cols, one i along x, and -1 means off the board: with Cols = 5, index
    /// 3 has no left neighbour and index 8 has 3.
    /// </summary>
    int GetLeftNeighbour()
    {
        if (Index - Main.Instance.currentSceneObject.Cols >= 0)
        {
            return Index - Main.Instance.currentSceneObject.Cols;
        }
        return -1;
    }

    /// <summary>
    /// With Cols = 5 and Rows = 4 there are 20 cells, so index 17 has no right neighbour.
    /// </summary>
    int GetRightNeighbour()
    {
        if (Index + Main.Instance.currentSceneObject.Cols < Main.Instance.currentSceneObject.Cols * Main.Instance.currentSceneObject.Rows)
        {
            return Index + Main.Instance.currentSceneObject.Cols;
        }
        return -1;
    }

    /// <summary>
    /// Up and down step by one j, and the same-quotient test keeps them within one i: with Cols =
    /// 5, index 9 has no up neighbour because 10 begins the next i.
    /// </summary>
    int GetUpNeighbour()
    {
        if (Index / Main.Instance.currentSceneObject.Cols == (Index + 1) / Main.Instance.currentSceneObject.Cols)
        {
            return Index + 1;
        }
        return -1;
    }

    int GetDownNeighbour()
    {
        // At index 0, -1/Cols truncates to 0 in C#, so the test passes and 0 - 1 = -1 is returned,
        // which still means none.
        if (Index / Main.Instance.currentSceneObject.Cols == (Index - 1) / Main.Instance.currentSceneObject.Cols)
        {
            return Index - 1;
        }
        return -1;
    }



    /// <summary>
    /// Returns false only when el is an orthogonally adjacent element outside the chain and no wall
    /// was hit. Every other case, including null, distant or diagonal contacts, returns true, and
    /// the caller then makes no move.
    /// </summary>
    bool CheckDiagonal(Element el)
    {
        if (snakeList.Contains(el) || hitWall)
        {
            return true;
        }
        if (el == null)
        {
            return true;
        }

        // More than one cell apart on either axis.
        if (el.i - i > 1 || el.i - i < -1 || el.j - j > 1 || el.j - j < -1)
        {
            return true;
        }

        if ((el.i > i && el.j == j || el.i < i && el.j == j || el.j > j && el.i == i || el.j < j && el.i == i))
        {
            return false;
        }


        return true;
    }



    /// <summary>
    /// thisColor indexes this fixed list of ten names, so it must be 0 to 9; the sprite is loaded
    /// from Resources under that name.
    /// </summary>
    public void SetSprite()
    {
        List<string> colorList = new List<string>() {
        "blue",
        "green",
        "emelard",
        "dark_rose",
        "light_green",
        "light_rose",
        "orange",
        "rose",
        "violet",
        "yellow"
        };

        Sprite sprite = Resources.Load("Images/Elements/" + colorList[thisColor], typeof(Sprite)) as Sprite;
        GetComponent<SpriteRenderer>().sprite = sprite;
    }

    /// <summary>
    /// Disabled elements are greyed out, and CheckBlock and CheckNeighbours treat them as blocked.
    /// </summary>
    public void Disable()
    {
        GetComponent<SpriteRenderer>().color = new Color(0.4f, 0.4f, 0.4f);
        isDisabled = true;
    }

    public void Enable()
    {
        GetComponent<SpriteRenderer>().color = Color.white;
        isDisabled = false;
    }

    /// <summary>
    /// Walls sit on cell edges half a unit from prevPos. Vector3.Equals compares components
    /// exactly, so a wall at (3.0, 1.5, 0) is the right wall only of the cell at (2.5, 1.5).
    /// </summary>
    public void CheckWalls()
    {
        leftWall = rightWall = upWall = downWall = false;

        foreach (Transform wall in LevelController.Instance.currentField.walls)
        {
            if (wall.localPosition.Equals(new Vector3(prevPos.x + 0.5f, prevPos.y, 0f)))
            {
                rightWall = true;
            }
            if (wall.localPosition.Equals(new Vector3(prevPos.x - 0.5f, prevPos.y, 0)))
            {
                leftWall = true;
            }
            if (wall.localPosition.Equals(new Vector3(prevPos.x, prevPos.y + 0.5f, 0)))
            {
                upWall = true;
            }
            if (wall.localPosition.Equals(new Vector3(prevPos.x, prevPos.y - 0.5f, 0)))
            {
                downWall = true;
            }
        }

    }
}
