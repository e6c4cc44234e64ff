using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The grid of the current scene, under the FieldRoot prefab: builds the fields, the flowers, the
/// clouds and the walls, and checks after each move whether every flower stands on its colour.
/// </summary>
public class Field : MonoBehaviour
{
    public GameObject elementPfb;
    public GameObject backgroundPfb;
    public GameObject cloudPfb;
    public GameObject thunderCloudPfb;
    public GameObject wallPfb;

    public Transform elementsRoot;
    public Transform backgroundsRoot;

    public List<Transform> walls = new List<Transform>();

    public bool isBlocked = false;

    private List<Element> matched = new List<Element>();

    void Awake()
    {
        Scene scene = Main.Instance.currentSceneObject;
        Element.clouds.Clear();
        Element.thunderClouds.Clear();
        Element.fieldStates.Clear();

        for (int k = 0; k < scene.Rows * scene.Cols; k++)
        {
            Vector3 pos = new Vector3(k / scene.Cols + 0.5f, k % scene.Cols + 0.5f, 0f);

            Background bg = Instantiate(backgroundPfb).GetComponent<Background>();
            bg.transform.SetParent(backgroundsRoot, false);
            bg.transform.localPosition = pos;
            bg.Index = k;
            bg.thisColor = scene.backgrounds[k];
            bg.GetComponent<SpriteRenderer>().sprite = Resources.Load("Images/Fields/" + bg.thisColor, typeof(Sprite)) as Sprite;
            Background.backgrounds.Add(bg);

            Element el = Instantiate(elementPfb).GetComponent<Element>();
            el.transform.SetParent(elementsRoot, false);
            el.transform.localPosition = pos;
            el.transform.localScale = Vector3.one * Element.baseScale;
            el.prevPos = pos;
            el.Index = k;
            el.thisColor = scene.elements[k];
            if (el.thisColor < 0)
            {
                el.gameObject.SetActive(false);
            }
            else
            {
                el.SetSprite();
            }
            Element.elements.Add(el);

            if (scene.clouds.Contains(k))
            {
                Element.clouds.Add(k);
                Instantiate(cloudPfb).transform.SetParent(bg.transform, false);
            }
            if (scene.thunderClouds.Contains(k))
            {
                Element.thunderClouds.Add(k);
                Instantiate(thunderCloudPfb).transform.SetParent(bg.transform, false);
            }
        }

        foreach (Vector2 pos in scene.walls)
        {
            GameObject wall = Instantiate(wallPfb);
            wall.transform.SetParent(transform, false);
            wall.transform.localPosition = pos;
            walls.Add(wall.transform);
        }

        matched = Element.elements.Where(OnOwnColor).ToList();
        ColorBlink();
    }

    void Update()
    {
        // A head with no free neighbour can not move on: it is let go so another flower can be picked.
        if (Element.head != null && Element.head.isBlocked && !isBlocked)
        {
            isBlocked = true;
            Element.ClearHead();
        }
    }

    private static bool OnOwnColor(Element el)
    {
        return el.gameObject.activeSelf && Background.backgrounds[el.Index].thisColor == el.thisColor;
    }

    public void BeginLevel()
    {
        Element.isGameStarted = true;
        Element.canDrag = true;
        LevelController.Instance.ShowTutorial();
    }

    /// <summary>
    /// Scores the flowers that came onto their colour and the colours completed together, lets the
    /// snake go once all of it stands on its colour, then ends the scene when all flowers match, or the
    /// level when the turns are used up.
    /// </summary>
    public void CheckField()
    {
        ColorBlink();
        PointsController points = LevelController.Instance.pointsController;
        List<Element> nowMatched = Element.elements.Where(OnOwnColor).ToList();
        int zones = 0;
        foreach (Element el in nowMatched.Except(matched))
        {
            points.AddForChip();
        }
        foreach (int color in nowMatched.Except(matched).Select(el => el.thisColor).Distinct())
        {
            if (Element.elements.All(el => !el.gameObject.activeSelf || el.thisColor != color || nowMatched.Contains(el)))
            {
                zones++;
            }
        }
        points.AddForZones(zones);
        matched = nowMatched;

        if (Element.head != null && Element.snakeList.All(OnOwnColor))
        {
            Element.ClearHead();
        }

        if (Element.elements.All(el => !el.gameObject.activeSelf || OnOwnColor(el)))
        {
            LevelController.Instance.SceneDone();
        }
        else if (Element.turns >= LevelController.Instance.MaxTurns)
        {
            LevelController.Instance.LevelLost();
        }
    }

    /// <summary>
    /// Lights the glow (child 0) of each field whose flower matches it.
    /// </summary>
    public void ColorBlink()
    {
        foreach (Background bg in Background.backgrounds)
        {
            bg.transform.GetChild(0).gameObject.SetActive(OnOwnColor(Element.elements[bg.Index]));
        }
    }
}
