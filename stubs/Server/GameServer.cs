// Stand-in for the game's two servers (the game server's PHP pages and the level editor's): it
// answers each page by its file name, keeps what the game writes in memory per user_id and hands
// it back, and reads its fixed tables from the data folder. It is no game server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Server
{
    public class GameServer
    {
        readonly string dataPath;
        // table -> user -> key -> row
        readonly Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, string>>>> tables =
            new Dictionary<string, Dictionary<string, Dictionary<string, Dictionary<string, string>>>>();
        int nextChestId = 1;

        /// <summary>Every statistics event received: user, type, data.</summary>
        public readonly List<Dictionary<string, string>> Stats = new List<Dictionary<string, string>>();

        /// <summary>Pages that answer an error, as an unreachable server would.</summary>
        public readonly HashSet<string> Broken = new HashSet<string>();

        public GameServer(string dataPath = null)
        {
            this.dataPath = dataPath ?? Path.Combine(AppContext.BaseDirectory, "Server", "data");
        }

        // page -> (table, key field, field name in the answer for the key)
        static readonly Dictionary<string, string[]> writes = new Dictionary<string, string[]>
        {
            { "write_level.php", new[] { "levels", "level_id" } },
            { "write_item.php", new[] { "items", "item_id" } },
            { "write_slot.php", new[] { "backpack", "slot_id" } },
            { "write_userchest.php", new[] { "userchests", "id" } },
            { "write_pack.php", new[] { "packs", "pack_id" } },
            { "set_settings.php", new[] { "settings", "settings_id" } },
            { "write_other.php", new[] { "other", "other_id" } },
            { "write_user.php", new[] { "users", "user_id" } },
        };

        static readonly Dictionary<string, string> reads = new Dictionary<string, string>
        {
            { "get_levels.php", "levels" }, { "get_items.php", "items" }, { "get_backpack.php", "backpack" },
            { "get_userchests.php", "userchests" }, { "get_packs.php", "packs" }, { "get_settings.php", "settings" },
            { "get_other.php", "other" },
        };

        /// <summary>Answers one request: the text of the page, or null for an error.</summary>
        public string Handle(string url, Dictionary<string, string> form)
        {
            string[] parts = url.Split('?');
            string page = parts[0].Substring(parts[0].LastIndexOf('/') + 1);
            Dictionary<string, string> query = parts.Length < 2 ? new Dictionary<string, string>() :
                parts[1].Split('&').Select(p => p.Split('=')).ToDictionary(p => p[0], p => p.Length > 1 ? Uri.UnescapeDataString(p[1]) : "");
            string user = form != null && form.ContainsKey("user_id") ? form["user_id"] : query.ContainsKey("user_id") ? query["user_id"] : "";
            if (Broken.Contains(page)) return null;

            if (writes.ContainsKey(page)) return Write(writes[page][0], writes[page][1], user, form ?? query, query);
            if (reads.ContainsKey(page)) return Read(reads[page], user);
            switch (page)
            {
                case "get_ip.php": return "127.0.0.1";
                case "send_stat.php":
                    Stats.Add(new Dictionary<string, string>(form) { ["user_id"] = user });
                    return "ok";
                case "reset_state.php":
                    foreach (var table in tables.Values) table.Remove(user);
                    return "ok";
                case "get_prices.php": return Data("prices.json");
                case "get_chests.php": return Data("chests.json");
                case "get_shop.php": return Data("shop.json");
                case "get_bonuses.php":
                    var all = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Data("bonuses.json"));
                    string pack = query.ContainsKey("pack_id") ? query["pack_id"] : "";
                    return "{\"bonuses\":" + (all.ContainsKey(pack) ? all[pack].GetRawText() : "[]") + "}";
                case "get_level_data.php":
                    return File.Exists(LevelFile(query["num"])) ? File.ReadAllText(LevelFile(query["num"])) : null;
                case "getfiles.php":
                    return string.Join("\n", LevelNumbers(query["pack"]).Select(n => query["pack"] + "_" + n.ToString("00") + ".json"));
                case "pack_count.php":
                    return LevelNumbers(query["pack"]).Count().ToString();
            }
            if (page.EndsWith(".json") && parts[0].Contains("/lang/")) return Data(Path.Combine("lang", page));
            return null;
        }

        string Data(string file)
        {
            string path = Path.Combine(dataPath, file);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        string LevelFile(string num) { return Path.Combine(dataPath, "levels", num + ".json"); }

        IEnumerable<int> LevelNumbers(string pack)
        {
            int p = int.Parse(pack);
            return Directory.GetFiles(Path.Combine(dataPath, "levels"), "*.json")
                .Select(f => int.Parse(Path.GetFileNameWithoutExtension(f)))
                .Where(n => n / 1000 == p).Select(n => n % 1000).OrderBy(n => n);
        }

        Dictionary<string, Dictionary<string, string>> Rows(string table, string user)
        {
            if (!tables.ContainsKey(table)) tables[table] = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
            if (!tables[table].ContainsKey(user)) tables[table][user] = new Dictionary<string, Dictionary<string, string>>();
            return tables[table][user];
        }

        string Write(string table, string key, string user, Dictionary<string, string> row, Dictionary<string, string> query)
        {
            row = new Dictionary<string, string>(row);
            if (table == "userchests" && (!query.ContainsKey("update") || query["update"] == "False"))
                row["id"] = (nextChestId++).ToString();
            if (table == "settings")
            {
                row["setting_id"] = row["settings_id"];
                row.Remove("settings_id");
                key = "setting_id";
            }
            string id = row[key];
            row.Remove("user_id");
            Rows(table, user)[id] = row;
            return table == "userchests" ? row["id"] : "ok";
        }

        string Read(string table, string user)
        {
            return JsonSerializer.Serialize(new Dictionary<string, object> { { table, Rows(table, user).Values.ToList() } });
        }
    }
}
