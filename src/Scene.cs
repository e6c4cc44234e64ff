using System;
using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// One scene of a level as the level editor writes it: the grid size, a flower colour and a field
/// colour per cell (-1 = empty), the cells under clouds and thunder clouds, and the walls on cell
/// edges as local positions.
/// </summary>
[Serializable]
public class Scene
{
    public int Rows;
    public int Cols;
    public List<int> elements = new List<int>();
    public List<int> backgrounds = new List<int>();
    public List<int> clouds = new List<int>();
    public List<int> thunderClouds = new List<int>();
    public List<Vector2> walls = new List<Vector2>();

    public void fromJson(string text)
    {
        Reset();
        Dictionary<string, object> data = Json.Deserialize(text) as Dictionary<string, object>;
        Rows = Convert.ToInt32(data["rows"]);
        Cols = Convert.ToInt32(data["cols"]);
        elements = ReadInts(data, "elements");
        backgrounds = ReadInts(data, "backgrounds");
        clouds = ReadInts(data, "clouds");
        thunderClouds = ReadInts(data, "thunder_clouds");
        if (data.ContainsKey("walls"))
        {
            foreach (List<object> wall in (List<object>)data["walls"])
            {
                walls.Add(new Vector2(Convert.ToSingle(wall[0]), Convert.ToSingle(wall[1])));
            }
        }
    }

    private static List<int> ReadInts(Dictionary<string, object> data, string key)
    {
        List<int> list = new List<int>();
        if (data.ContainsKey(key))
        {
            foreach (object value in (List<object>)data[key])
            {
                list.Add(Convert.ToInt32(value));
            }
        }
        return list;
    }

    public void Reset()
    {
        Rows = 0;
        Cols = 0;
        elements = new List<int>();
        backgrounds = new List<int>();
        clouds = new List<int>();
        thunderClouds = new List<int>();
        walls = new List<Vector2>();
    }
}
