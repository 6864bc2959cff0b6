// Stand-in for the game's server: the world map (moveto, openmap, posinfo, findformation,
// findformationbyuid, getattacklog, getholdmapgift, getgift, getleavemsg, leavemsg) and the sea chests
// that the login reply lists as giftsmaps. Replies carry what GsWorldMap, SearchPanel, CampExplain,
// CompletionDegree and MessageBoard read.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        public const int MapSize = 101;
        // A new player's chests: on start tiles and on tiles next to them.
        static readonly string[] StartChests = { "49,49", "51,51", "52,50" };
        /// <summary>Sea chests per uid, "x,y,state" (state 0 unclaimed, 1 claimed).</summary>
        public readonly Dictionary<int, List<string>> Chests = new Dictionary<int, List<string>>();
        /// <summary>The sea events of moveto; a test may seed it.</summary>
        public Random SeaRandom = new Random();

        void RegisterMap()
        {
            // Sail (goto 1: teleport for 2 diamonds) to an opened tile; the reply carries the tile's camp
            // and the sea event met there.
            On("moveto", Kind.Player, (form, p) =>
            {
                int x = IntField(form, "posx"), y = IntField(form, "posy");
                bool teleport = Get(form, "goto") == "1";
                if (!p.OpenTiles.Contains(x + "," + y))
                {
                    throw new GameError("该坐标还未开放！");
                }
                if (teleport)
                {
                    if (p.Diamond < 2) throw new GameError("钻石不足");
                    p.Diamond -= 2;
                }
                p.PosX = x;
                p.PosY = y;
                JsonData data = CampJson(x + "," + y);
                data["goto"] = teleport ? 1 : 0;
                SeaEvent(p, x, y, data);
                return data;
            });
            // Explore an unopened tile next to an opened one: a private ship of the tile's difficulty
            // guards it; winning the battle (saveresult with this pos) opens it.
            On("openmap", Kind.Player, (form, p) =>
            {
                int x = IntField(form, "posx"), y = IntField(form, "posy");
                string pos = x + "," + y;
                if (p.OpenTiles.Contains(pos)) throw new GameError("该海域已经探索过了");
                // The boat explores from the opened side neighbour nearest to it (the client sails there first).
                int[,] sides = { { x + 1, y }, { x - 1, y }, { x, y + 1 }, { x, y - 1 } };
                int from = -1;
                for (int i = 0; i < 4; i++)
                {
                    int sx = Wrap(sides[i, 0]), sy = Wrap(sides[i, 1]);
                    if (p.OpenTiles.Contains(sx + "," + sy) && (from < 0 || Near(sx, p.PosX) + Near(sy, p.PosY)
                        < Near(sides[from, 0], p.PosX) + Near(sides[from, 1], p.PosY)))
                    {
                        from = i;
                    }
                }
                if (from < 0) throw new GameError("距离太远不能探索");
                if (p.ScNum <= 0) throw new GameError("今日私船搜索次数已用完");
                p.ScNum--;
                p.PosX = Wrap(sides[from, 0]);
                p.PosY = Wrap(sides[from, 1]);
                int easy = Easy(x, y);
                Formation ship = BoatFormation(StartBoat);
                int[] arms = { 10001, 10006, 10007, 10003 };
                for (int i = 0; i < Math.Min(2 + easy / 3, 4); i++)
                {
                    ship.Terms.Add(Term(i + 1, Math.Clamp(easy, 1, 10), arms[i], 1, -1.5 + i, 0.0));
                }
                JsonData data = FoundJson(pos, 0, "私船", 0, "merchantShip", ship);
                data["scnum"] = p.ScNum;
                return data;
            });
            On("posinfo", Kind.Player, (form, p) =>
            {
                int x = IntField(form, "posx"), y = IntField(form, "posy");
                JsonData data = CampJson(x + "," + y);
                data["pos"] = x + "," + y;
                data["easy"] = Easy(x, y);
                data["hzhjnum"] = p.HzhjNum;
                return data;
            });
            // An enemy boat: another player's defence formation on the tile or within 3 tiles of it.
            On("findformation", Kind.Player, (form, p) =>
            {
                int x = IntField(form, "posx"), y = IntField(form, "posy");
                if (p.HzhjNum <= 0) throw new GameError("今日敌船搜索次数已用完");
                Player found = null;
                foreach (Player other in players.Values)
                {
                    if (other != p && other.Nickname.Length > 0 && Near(other.PosX, x) <= 3 && Near(other.PosY, y) <= 3
                        && (found == null || Near(other.PosX, x) + Near(other.PosY, y) < Near(found.PosX, x) + Near(found.PosY, y)))
                    {
                        found = other;
                    }
                }
                if (found == null) throw new GameError("附近海域没有发现敌船");
                p.HzhjNum--;
                JsonData data = PlayerFound(found, x + "," + y);
                data["hzhjnum"] = p.HzhjNum;
                return data;
            });
            // Revenge: the attacker of a log entry, wherever he is.
            On("findformationbyuid", Kind.Player, (form, p) =>
            {
                int logid = IntField(form, "logid");
                Player found = PlayerByUid(Field(form, "duid"));
                LogEntry log = p.Logs.Find(l => l.Id == logid);
                if (found == null || log == null) throw new GameError("没有找到该玩家");
                if (log.IsReattack != 0) throw new GameError("已经复仇过了");
                JsonData data = PlayerFound(found, found.PosX + "," + found.PosY);
                data["logid"] = logid;
                return data;
            });
            On("getattacklog", Kind.Player, (form, p) =>
            {
                int maxid = IntField(form, "maxid");
                JsonData logs = Arr();
                foreach (LogEntry l in p.Logs)
                {
                    if (l.Id > maxid)
                    {
                        JsonData j = new JsonData();
                        j["attuid"] = l.AttUid;
                        j["show"] = l.Show;
                        j["id"] = l.Id;
                        j["type"] = l.Type;
                        j["iswin"] = l.IsWin;
                        j["isreattack"] = l.IsReattack;
                        j["time"] = l.Time;
                        logs.Add(j);
                    }
                }
                JsonData data = new JsonData();
                data["logs"] = logs;
                return data;
            });
            // (-1,-1): the camp reward; otherwise the chest on the tile the boat is on.
            On("getholdmapgift", Kind.Player, (form, p) =>
            {
                int x = IntField(form, "x"), y = IntField(form, "y");
                JsonData data = new JsonData();
                data["gifts"] = Arr();
                if (x == -1 && y == -1)
                {
                    if (CampWin != (p.Integral >= 0 ? 1 : -1))
                    {
                        throw new GameError("阵营胜利才可领取!");
                    }
                    if (p.HoldMapState != 0) throw new GameError("阵营奖励已经领取过了");
                    p.HoldMapState = 1;
                    int gold = CampGold(p.Integral);
                    p.Gold += gold;
                    data["gifts"].Add(Gift(4, gold));
                    return data;
                }
                List<string> chests = PlayerChests(p);
                int i = chests.IndexOf(x + "," + y + ",0");
                if (i < 0) throw new GameError("宝箱已经被领取了");
                if (p.PosX != x || p.PosY != y) throw new GameError("请先航行到宝箱所在的海域");
                chests[i] = x + "," + y + ",1";
                int[] camp;
                // More when the player's own camp holds the tile.
                int more = Camps.TryGetValue(x + "," + y, out camp) && camp[0] == (p.Integral >= 0 ? 1 : 0) ? 2 : 1;
                int easy = Easy(x, y);
                p.Gold += 1000 * easy * more;
                p.Diamond += 5 * more;
                data["gifts"].Add(Gift(3, 1000 * easy * more));
                data["gifts"].Add(Gift(2, 5 * more));
                if (more == 2)
                {
                    Soldier s = AddSoldier(p, 10001, 1);
                    JsonData g = Gift(1, 1);
                    g["id"] = s.Id;
                    g["configid"] = (int)ArmRow(10001, 1)["id"];
                    data["gifts"].Add(g);
                }
                data["giftsmaps"] = GiftsMaps(p);
                return data;
            });
            // Exploration rewards: every config_explore step reached (percent = opened tiles) and not
            // claimed yet; the ids join the guide ids, as "id,id,".
            On("getgift", Kind.Player, (form, p) =>
            {
                List<string> done = new List<string>(p.GuideIds.Split(','));
                string ids = "";
                JsonData rows = Rows("config_explore");
                for (int i = 0; i < rows.Count; i++)
                {
                    string id = rows[i]["id"].ToString();
                    if (double.Parse(rows[i]["percent"].ToString()) <= p.OpenTiles.Count && !done.Contains(id))
                    {
                        ids += id + ",";
                        p.Diamond += (int)rows[i]["diamond"];
                    }
                }
                if (ids.Length == 0) throw new GameError("当前不可领取");
                p.GuideIds = p.GuideIds.Length == 0 || p.GuideIds.EndsWith(",") ? p.GuideIds + ids : p.GuideIds + "," + ids;
                return new JsonData(ids);
            });
            On("getleavemsg", Kind.Player, (form, p) =>
            {
                return BoardJson(IntField(form, "maxid"));
            });
            On("leavemsg", Kind.Player, (form, p) =>
            {
                string msg = Field(form, "msg");
                if (msg.Trim().Length == 0) throw new GameError("留言不能为空！");
                if (msg.Trim().Length > 100) throw new GameError("留言太长了！最多发100字");
                Board.Add(new BoardMessage { Id = NextId(), Uid = p.Uid, Integral = p.Integral, Nickname = p.Nickname, Msg = msg });
                return BoardJson(0);
            });
        }

        /// <summary>The login reply's giftsmaps: the player's chests.</summary>
        public JsonData GiftsMaps(Player p)
        {
            JsonData list = Arr();
            foreach (string c in PlayerChests(p))
            {
                list.Add(c);
            }
            return list;
        }

        public List<string> PlayerChests(Player p)
        {
            List<string> list;
            if (!Chests.TryGetValue(p.Uid, out list))
            {
                list = new List<string>();
                foreach (string c in StartChests)
                {
                    list.Add(c + ",0");
                }
                Chests[p.Uid] = list;
            }
            return list;
        }

        /// <summary>A sea event by chance, while the player has encounters left today (goodstype -2 when not).</summary>
        void SeaEvent(Player p, int x, int y, JsonData reply)
        {
            JsonData ev = new JsonData();
            reply["data"] = ev;
            ev["goodstype"] = -1;
            ev["num"] = 0;
            if (p.EventNum <= 0)
            {
                ev["goodstype"] = -2;
                return;
            }
            int roll = SeaRandom.Next(100);
            if (roll < 30)
            {
                return;
            }
            p.EventNum--;
            string ico = (string)Row("config_map", x, y)["icon"];
            reply["ico"] = ico;
            int[] rare = { 0, 1, 4, 5, 6, 7, 8 };
            int type = roll < 70 ? 2 + roll % 2 : rare[roll % rare.Length];
            int num = 1;
            if (type == 0)
            {
                JsonData frags = Rows("conf_fragment");
                int id = (int)frags[SeaRandom.Next(frags.Count)]["id"];
                p.Fragments[id] = (p.Fragments.ContainsKey(id) ? p.Fragments[id] : 0) + 1;
                ev["fragmentid"] = id;
            }
            else if (type == 1)
            {
                reply["soldier"] = SoldierJson(AddSoldier(p, 10001, 1));
            }
            else if (type == 2 || type == 3)
            {
                // Shipwrecks only give; the other seas may also take.
                bool loss = ico != "sea1005" && SeaRandom.Next(3) == 0;
                num = type == 2 ? 5 + SeaRandom.Next(16) : 500 + 100 * SeaRandom.Next(16);
                int have = type == 2 ? p.Diamond : p.Gold;
                num = loss ? -Math.Min(num / 2, have) : num;
                if (type == 2) p.Diamond += num; else p.Gold += num;
            }
            else if (type == 4 && p.Boats.Count < Rows("config_boat").Count)
            {
                JsonData boats = Rows("config_boat");
                int i = 0;
                while (p.Boats.Contains((int)boats[i]["id"]))
                {
                    i++;
                }
                p.Boats.Add((int)boats[i]["id"]);
                reply["boatid"] = (int)boats[i]["id"];
            }
            else
            {
                type = type == 4 ? 8 : type;
                if (type == 5) p.ScNum++;
                if (type == 6) p.HzhjNum++;
                if (type == 7) p.ToGoldTotal++;
                if (type == 8) p.EventNum++;
            }
            ev["goodstype"] = type;
            ev["num"] = num;
        }

        /// <summary>holdtype (1 navy, 0 pirate, -1 nobody) and time of a tile.</summary>
        JsonData CampJson(string pos)
        {
            JsonData data = new JsonData();
            int[] camp;
            bool held = Camps.TryGetValue(pos, out camp);
            data["holdtype"] = held ? camp[0] : -1;
            data["time"] = held ? camp[1] : 0;
            return data;
        }

        /// <summary>A boat found at pos: who sails it and its formation as the TermInfo array text.</summary>
        JsonData FoundJson(string pos, int uid, string nickname, int integral, string flag, Formation f)
        {
            JsonData data = CampJson(pos);
            string[] xy = pos.Split(',');
            data["pos"] = pos;
            data["x"] = int.Parse(xy[0]);
            data["y"] = int.Parse(xy[1]);
            data["uid"] = uid;
            data["nickname"] = nickname;
            data["integral"] = integral;
            data["flag"] = flag;
            data["boatid"] = f.BoatId;
            data["data"] = f.Terms.ToJson();
            return data;
        }

        JsonData PlayerFound(Player found, string pos)
        {
            return FoundJson(pos, found.Uid, found.Nickname, found.Integral, found.Face, found.Formations["deffend"]);
        }

        JsonData BoardJson(int maxid)
        {
            JsonData list = Arr();
            for (int i = Math.Max(0, Board.Count - 50); i < Board.Count; i++)
            {
                BoardMessage m = Board[i];
                if (m.Id > maxid)
                {
                    JsonData j = new JsonData();
                    j["msg"] = m.Msg;
                    j["uid"] = m.Uid;
                    j["id"] = m.Id;
                    j["integral"] = m.Integral;
                    j["nickname"] = m.Nickname;
                    list.Add(j);
                }
            }
            return list;
        }

        static JsonData Gift(int goodstype, int num)
        {
            JsonData g = new JsonData();
            g["goodstype"] = goodstype;
            g["num"] = num;
            return g;
        }

        /// <summary>The camp reward: (title id − 1000, or − 1011 for the pirate titles) × 10000.</summary>
        int CampGold(int integral)
        {
            JsonData rows = Rows("config_integral");
            for (int i = 0; i < rows.Count; i++)
            {
                int a = (int)rows[i]["dec"], b = (int)rows[i]["integral"], id = (int)rows[i]["id"];
                if (integral >= Math.Min(a, b) && integral <= Math.Max(a, b))
                {
                    return (id <= 1011 ? id - 1000 : id - 1011) * 10000;
                }
            }
            return 10000;
        }

        JsonData Row(string table, int x, int y)
        {
            JsonData rows = Rows(table);
            for (int i = 0; i < rows.Count; i++)
            {
                if ((int)rows[i]["posx"] == x && (int)rows[i]["posy"] == y)
                {
                    return rows[i];
                }
            }
            throw new GameError("该坐标不存在！");
        }

        int Easy(int x, int y)
        {
            return (int)Row("config_map", x, y)["easy"];
        }

        static int Wrap(int v)
        {
            return (v % MapSize + MapSize) % MapSize;
        }

        /// <summary>Distance on one axis of the wrapping sea.</summary>
        static int Near(int a, int b)
        {
            int d = Math.Abs(Wrap(a) - Wrap(b));
            return Math.Min(d, MapSize - d);
        }
    }
}
