// Stand-in for the game's server: the config tables. Reads the same src/Resources/<table>.txt files that
// it serves ({"table": name, "data": [rows]}), gives each a version (a hash of its text), finds rows,
// and takes prices from them.
using System.Collections.Generic;
using System.IO;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>Every name the client's config switch accepts (GsGameNet.cs:197-212).</summary>
        public static readonly string[] TableNames =
        {
            "config_weapon", "config_arms", "config_bullet", "config_flag", "config_boat", "config_integral",
            "config_map", "Conf_recharge", "conf_guide", "config_explore", "config_faq", "conf_fragment",
            "config_armsound", "conf_version", "conf_sign", "conf_task"
        };

        readonly Dictionary<string, JsonData> tables = new Dictionary<string, JsonData>();
        readonly Dictionary<string, string> versions = new Dictionary<string, string>();
        string tablesDir;

        void LoadTables(string dir)
        {
            tablesDir = dir;
            foreach (string name in TableNames)
            {
                string text = File.ReadAllText(Path.Combine(dir, name + ".txt"));
                tables[name] = JsonMapper.ToObject(text);
                versions[name] = Md5(text).Substring(0, 8);
            }
        }

        /// <summary>The table object as served: {"table": name, "data": [rows]}.</summary>
        public JsonData Table(string name)
        {
            JsonData t;
            return tables.TryGetValue(name, out t) ? t : null;
        }

        public string TableVersion(string name)
        {
            return versions[name];
        }

        public JsonData Rows(string table)
        {
            return tables[table]["data"];
        }

        /// <summary>The first row whose int member key equals value, or null.</summary>
        public JsonData Row(string table, string key, int value)
        {
            JsonData rows = Rows(table);
            for (int i = 0; i < rows.Count; i++)
            {
                if ((int)rows[i][key] == value)
                {
                    return rows[i];
                }
            }
            return null;
        }

        /// <summary>The config_arms row of a unit at a level (the client's soldierCfg_1 key "armid_level").</summary>
        public JsonData ArmRow(int armid, int level)
        {
            JsonData rows = Rows("config_arms");
            for (int i = 0; i < rows.Count; i++)
            {
                if ((int)rows[i]["armid"] == armid && (int)rows[i]["level"] == level)
                {
                    return rows[i];
                }
            }
            throw new GameError("没有这个兵种：" + armid + "_" + level);
        }

        /// <summary>Takes a row's price from the player: pricetype 0 gold, 1 diamonds. Refused when short.</summary>
        public void Pay(Player p, JsonData row)
        {
            int price = (int)row["price"];
            if ((int)row["pricetype"] == 1)
            {
                if (p.Diamond < price) throw new GameError("钻石不足");
                p.Diamond -= price;
            }
            else
            {
                if (p.Gold < price) throw new GameError("金币不足");
                p.Gold -= price;
            }
        }
    }
}
