// The host: plays the part of the Unity player. It sets the engine stand-in and the servers'
// stand-in up, builds the scenes, drives frames and turns typed lines into touches.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Bridalin.Model;
using Server;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Game
    {
        /// <summary>
        /// Seconds per frame: every frame the host drives advances the game by a thirtieth of a
        /// second.
        /// </summary>
        public const float Step = 1f / 30f;

        /// <summary>Starts the game from its boot scene, talking to this server stand-in.</summary>
        public static void Start(GameServer server)
        {
            // Static state of the game, model and premium shop is cleared first, so a second Start
            // in the same process begins as fresh as the first.
            Player.Reset();
            Model.Instance = null;
            PremiumShop.isOpened = false;
            PremiumShop.products.Clear();
            // Every request the game sends goes straight to the given server's Handle method.
            Player.RequestHandler = server.Handle;
            // Scenes and prefabs must be registered before LoadScene can build scene 0.
            Scenes.Register();
            UnityEngine.SceneManagement.SceneManager.LoadScene(0);
            // One frame runs here so the boot scene's objects are started before the first typed
            // command.
            Player.Frame(Step);
        }

        public static void Wait(float seconds) { Player.Run(seconds, Step); }

        /// <summary>An active object by its path of names; a part may also be the text a button shows.</summary>
        public static GameObject Find(string path)
        {
            // Only active roots are searched, and at each deeper level only active children, so a
            // hidden object and everything under it is never found.
            IEnumerable<GameObject> level = Player.Roots().Where(g => g.activeSelf);
            GameObject found = null;
            foreach (string part in path.Split('/'))
            {
                // A name match wins; only when no name matches does a part match the first object
                // whose first Text, on itself or below it, shows exactly that text.
                found = level.FirstOrDefault(g => g.name == part)
                    ?? level.FirstOrDefault(g => g.GetComponentInChildren<Text>() != null && g.GetComponentInChildren<Text>().text == part);
                if (found == null) return null;
                level = found.transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.activeSelf);
            }
            return found;
        }

        /// <summary>
        /// Returns null when the press happened, else a message saying why not, which Command hands
        /// back for printing.
        /// </summary>
        public static string Click(string path)
        {
            GameObject go = Find(path);
            if (go == null) return "no active object " + path;
            Input.Press();
            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                // A disabled button is reported and its listeners are not run.
                if (!button.interactable) return path + " is not interactable";
                button.onClick.Invoke();
            }
            else
            {
                // An object without a Button gets a press and then a release, as a tap on its
                // collider would give it.
                go.SendMessage("OnMouseDown");
                go.SendMessage("OnMouseUp");
            }
            return null;
        }

        public static string Call(string path, string method, string arg)
        {
            GameObject go = Find(path);
            if (go == null) return "no active object " + path;
            go.SendMessage(method, arg);
            return null;
        }

        /// <summary>Drags the flower at cell from onto cell to, as a touch would: down, drag, the
        /// triggers of what it then overlaps, up.</summary>
        public static string Drag(int from, int to)
        {
            // Picks the first active flower standing on cell from; entries that test false are
            // skipped.
            Element el = Element.elements.Find(e => e && e.Index == from && e.gameObject.activeSelf);
            if (el == null) return "no flower at cell " + from;
            Scene scene = Main.Instance.currentSceneObject;
            Transform root = el.transform.parent;
            el.SendMessage("OnMouseDown");
            // The pointer goes to the centre of the target cell, relative to the field root, with
            // row to / Cols as x and column to % Cols as y. Example: with 6 columns, cell 14 is
            // row 2, column 2, so the pointer goes to (2.5, 2.5).
            Input.mousePosition = root.position + new Vector3(to / scene.Cols + 0.5f, to % scene.Cols + 0.5f, 0);
            el.SendMessage("OnMouseDrag");
            // The cell is read back from where the drag handler left the flower, not taken from
            // to, so the flower's real place decides what it touches.
            Vector3 p = el.transform.localPosition;
            int x = (int)Math.Floor(p.x), y = (int)Math.Floor(p.y);
            int cell = x * scene.Cols + y;
            // Off the grid or back on its own cell nothing is entered, and the flower only gets
            // the release.
            if (x >= 0 && x < scene.Rows && y >= 0 && y < scene.Cols && cell != el.Index)
            {
                // Each active child with a collider on the target field is reported to the flower
                // as entered.
                foreach (Transform t in Background.backgrounds[cell].transform)
                    if (t.gameObject.activeSelf && t.GetComponent<Collider2D>() != null)
                        el.SendMessage("OnTriggerEnter2D", t.GetComponent<Collider2D>());
                // A flower already on the target cell is reported as entered and then as staying,
                // in that order.
                Element other = Element.elements.Find(e => e && e != el && e.Index == cell && e.gameObject.activeSelf);
                if (other != null)
                {
                    el.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
                    el.SendMessage("OnTriggerStay2D", other.GetComponent<Collider2D>());
                }
            }
            el.SendMessage("OnMouseUp");
            return null;
        }

        public static string Show()
        {
            StringBuilder sb = new StringBuilder("scene " + Player.ActiveScene + "\n");
            foreach (GameObject root in Player.Roots().Where(g => g.activeSelf)) Show(root, 0, sb);
            return sb.ToString();
        }

        /// <summary>
        /// Writes one line per active object, indented two spaces per level of depth, followed by a
        /// short summary of its known components.
        /// </summary>
        static void Show(GameObject go, int depth, StringBuilder sb)
        {
            List<string> parts = new List<string>();
            foreach (Component c in go.GetComponents<Component>())
            {
                switch (c)
                {
                    case Text t: parts.Add("\"" + t.text + "\""); break;
                    case Image i: if (i.overrideSprite) parts.Add("[" + i.overrideSprite.name + "]"); break;
                    case Button b: parts.Add(b.interactable ? "(button)" : "(button, off)"); break;
                    case Slider s: parts.Add("slider " + s.value + "/" + s.maxValue); break;
                    case RawImage r: if (r.texture) parts.Add("[" + r.texture.name + "]"); break;
                    // A flower is marked head when it is Element.head, and snake when it is only
                    // in the snake list.
                    case Element e: parts.Add("cell " + e.Index + " flower " + e.thisColor + (e == Element.head ? " head" : Element.snakeList.Contains(e) ? " snake" : "")); break;
                    case Background b: parts.Add("cell " + b.Index + " field " + b.thisColor); break;
                }
            }
            sb.Append(new string(' ', depth * 2)).Append(go.name);
            if (parts.Count > 0) sb.Append(' ').Append(string.Join(" ", parts));
            sb.Append('\n');
            foreach (Transform child in go.transform)
                if (child.gameObject.activeSelf) Show(child.gameObject, depth + 1, sb);
        }

        /// <summary>Carries out one typed line; returns what to print, or null.</summary>
        public static string Command(string line)
        {
            string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return null;
            switch (w[0])
            {
                case "show": return Show();
                // The path is everything after "click " in the trimmed line, so a button label
                // with spaces stays whole.
                case "click" when w.Length >= 2: return Click(line.Trim().Substring(6).Trim());
                // Only the fourth word becomes the argument; any words after it are dropped.
                case "call" when w.Length >= 3: return Call(w[1], w[2], w.Length > 3 ? w[3] : null);
                // A non-number throws, and Main prints the error and keeps reading.
                case "drag" when w.Length == 3: return Drag(int.Parse(w[1]), int.Parse(w[2]));
                // The invariant culture makes "0.5" parse the same way on every locale.
                case "wait" when w.Length == 2: Wait(float.Parse(w[1], CultureInfo.InvariantCulture)); return null;
                // An unknown word, or a known one with the wrong number of words, prints the usage
                // line.
                default: return "commands: show | click PATH | call PATH METHOD [ARG] | drag FROM TO | wait SECONDS | quit";
            }
        }

    }

    public static class Program
    {
        static void Main(string[] args)
        {
            // With --log the engine's Debug output goes to standard error, which keeps standard
            // output for answers.
            if (args.Contains("--log")) Debug.Out = Console.Error;
            Game.Start(new GameServer());
            string line;
            // Reading stops at end of input or on a line that is quit once trimmed.
            while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
            {
                try
                {
                    string answer = Game.Command(line);
                    if (answer != null) Console.WriteLine(answer.TrimEnd());
                }
                catch (Exception e)
                {
                    // Any exception is printed with its stack trace and the loop goes on, so one
                    // bad line does not end the session.
                    Console.WriteLine("error: " + e);
                }
            }
        }
    }
}
