// Stand-in for the game's server: the port's panels. Daily sign-in (sign, one claim a day from conf_sign),
// daily tasks (daytask, getdaytaskgift from conf_task: a task counts the action of its scene, is claimable
// once its count is reached and claimed once), activities (activitylist), the ranking (topinfo: players by
// score within a camp), mail (maillist, readmail, getattach, delmail), gift codes (exchange: each once per
// player, its items as a mail) and the luck draw (lottery: draws left a day, a prize from Prizes).
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    /// <summary>One player's port: the day its tasks are for and the gift codes used.</summary>
    public class PortState
    {
        public string Day = "";
        public List<string> Codes = new List<string>();
    }

    public partial class GameServer
    {
        /// <summary>The action that counts one step of the tasks whose triggerid is that scene (SceneManage.SceneId):
        /// the home asks for its characters, the ship builder saves, the world map explores, a battle saves its
        /// result; entering the port (5) is counted by daytask itself.</summary>
        static readonly Dictionary<string, int> TaskActions = new Dictionary<string, int>
        {
            { "meizilist", 6 }, { "saveformation", 7 }, { "openmap", 8 }, { "saveresult", 9 }
        };

        /// <summary>Gift codes and the attachments of the mail each gives (b: boat, s: config_arms id, d, g, f: fragment).</summary>
        public static readonly Dictionary<string, string> GiftCodes = new Dictionary<string, string>
        {
            { "HAIZHAN888", "d:50,g:5000" }, { "XINSHOU", "s:1000201,f:102,b:1002" }
        };

        /// <summary>The luck draw's cards {goodstype (0 diamonds, 1 gold, 2 soldier, 3 boat, 4 fragment), code, num}.</summary>
        static readonly int[,] Prizes =
        {
            { 0, 0, 20 }, { 0, 0, 50 }, { 1, 0, 5000 }, { 1, 0, 10000 }, { 2, 1000101, 1 }, { 2, 1000201, 1 },
            { 3, 1002, 1 }, { 4, 101, 1 }, { 4, 201, 1 }
        };

        public const int LotteryPerDay = 3, LotteryPrice = 10;
        public const string WelcomeMail = "欢迎来到港口，船长！\n请收下这份见面礼。", WelcomeAttach = "g:1000,d:20,s:1000301,f:101";

        readonly Dictionary<int, PortState> ports = new Dictionary<int, PortState>();
        readonly Random portRandom = new Random();

        static string Today()
        {
            return DateTime.Now.ToString("yyyyMMdd");
        }

        static int UnixNow()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>The player's port state, with a welcome mail the first time and the tasks and draws renewed each day.</summary>
        public PortState PortOf(Player p)
        {
            PortState s;
            if (!ports.TryGetValue(p.Uid, out s))
            {
                s = new PortState();
                ports[p.Uid] = s;
                AddMail(p, WelcomeMail, WelcomeAttach);
            }
            if (s.Day != Today())
            {
                // A new day (not the first one seen) gives the day's draws again.
                if (s.Day.Length > 0 && p.LotteryNum < LotteryPerDay)
                {
                    p.LotteryNum = LotteryPerDay;
                }
                s.Day = Today();
                p.Tasks.Clear();
                JsonData rows = Rows("conf_task");
                for (int i = 0; i < rows.Count; i++)
                {
                    p.Tasks.Add(new TaskState { TaskId = (int)rows[i]["taskid"], Day = s.Day });
                }
            }
            return s;
        }

        public Mail AddMail(Player p, string msg, string attach)
        {
            Mail m = new Mail { Id = NextId(), Msg = msg, Attach = attach, CreateTime = UnixNow() };
            p.Mails.Add(m);
            return m;
        }

        /// <summary>Called by Dispatch after each player action that succeeded: counts the tasks of its scene.</summary>
        partial void ActionDone(string action, Player p)
        {
            int scene;
            if (TaskActions.TryGetValue(action, out scene))
            {
                CountTask(p, scene);
            }
        }

        void CountTask(Player p, int scene)
        {
            PortOf(p);
            foreach (TaskState t in p.Tasks)
            {
                JsonData row = Row("conf_task", "taskid", t.TaskId);
                if ((int)row["triggerid"] == scene && t.CurNum < (int)row["num"])
                {
                    t.CurNum++;
                    if (t.CurNum >= (int)row["num"])
                    {
                        t.HasGet = 0;
                    }
                }
            }
        }

        /// <summary>A task's id in the replies: unique among the rows of the port (they are found by name).</summary>
        static int TaskId(Player p, TaskState t)
        {
            return p.Uid * 100 + t.TaskId;
        }

        /// <summary>Adds a config_arms row's soldier (the client's soldierCfg_2 key) and returns its PropInfo.</summary>
        JsonData GiveSoldier(Player p, int code)
        {
            JsonData row = Row("config_arms", "id", code);
            return SoldierJson(AddSoldier(p, (int)row["armid"], (int)row["level"]));
        }

        void GiveFragment(Player p, int id)
        {
            int n;
            p.Fragments.TryGetValue(id, out n);
            p.Fragments[id] = n + 1;
        }

        void RegisterPort()
        {
            On("sign", Kind.Player, (form, p) =>
            {
                if (p.LastSignDay == Today())
                {
                    throw new GameError("今天已经签到过了");
                }
                // The day after the days signed, a new round after the seventh.
                JsonData row = Row("conf_sign", "date", p.SignNum % 7 + 1);
                int type = (int)row["goodstype"], num = (int)row["num"];
                JsonData data = new JsonData();
                data["goodstype"] = type;
                data["num"] = num;
                if (type == 3 || type == 4)
                {
                    p.Gold += num;
                }
                else if (type == 2 || type == 5)
                {
                    p.Diamond += num;
                }
                else
                {
                    data["arm"] = GiveSoldier(p, (int)row["code"]);
                }
                p.SignNum = p.SignNum % 7 + 1;
                p.LastSignDay = Today();
                return data;
            });
            On("daytask", Kind.Player, (form, p) =>
            {
                CountTask(p, 5);
                JsonData list = Arr();
                foreach (TaskState t in p.Tasks)
                {
                    JsonData row = Row("conf_task", "taskid", t.TaskId);
                    JsonData e = new JsonData();
                    e["id"] = TaskId(p, t);
                    e["taskid"] = t.TaskId;
                    e["title"] = (string)row["title"];
                    e["triggerid"] = (int)row["triggerid"];
                    e["num"] = (int)row["num"];
                    e["curnum"] = t.CurNum;
                    e["gifttype"] = (int)row["gifttype"];
                    e["giftnum"] = (int)row["giftnum"];
                    e["hasget"] = t.HasGet;
                    e["uid"] = p.Uid;
                    e["yyyymmdd"] = int.Parse(t.Day);
                    list.Add(e);
                }
                return list;
            });
            On("getdaytaskgift", Kind.Player, (form, p) =>
            {
                int id = IntField(form, "id");
                PortOf(p);
                TaskState t = p.Tasks.Find(x => TaskId(p, x) == id);
                if (t == null)
                {
                    throw new GameError("任务不存在");
                }
                if (t.HasGet != 0)
                {
                    throw new GameError(t.HasGet == 1 ? "奖励已经领取过了" : "任务还没有完成");
                }
                t.HasGet = 1;
                JsonData row = Row("conf_task", "taskid", t.TaskId);
                int type = (int)row["gifttype"], num = (int)row["giftnum"];
                JsonData data = new JsonData();
                data["id"] = id;
                data["gold"] = type == 0 ? num : 0;
                data["diamond"] = type == 1 ? num : 0;
                data["fragmentid"] = type == 0 || type == 1 ? 0 : num;
                p.Gold += (int)data["gold"];
                p.Diamond += (int)data["diamond"];
                if (num > 0 && type > 1)
                {
                    GiveFragment(p, num);
                }
                return data;
            });
            On("activitylist", Kind.Player, (form, p) =>
            {
                JsonData list = Arr();
                string[,] acts =
                {
                    { "七日签到", "每天登录签到，第七天送刀盾兵。" },
                    { "每日抽奖", "每天三次翻牌抽奖，钻石金币小兵战船等你拿。" }
                };
                for (int i = 0; i < acts.GetLength(0); i++)
                {
                    JsonData e = new JsonData();
                    e["id"] = i + 1;
                    e["title"] = acts[i, 0];
                    e["begintime"] = DateTime.Now.AddDays(-i).ToString("yyyy.MM.dd");
                    e["endtime"] = DateTime.Now.AddDays(30).ToString("yyyy.MM.dd");
                    e["content"] = acts[i, 1];
                    list.Add(e);
                }
                return list;
            });
            // Navy (way 1) are the players with a score of 0 or more, pirates (way 2) those below 0; ranked by
            // the score's size; a score of 0 is unranked (no 0).
            On("topinfo", Kind.Player, (form, p) =>
            {
                bool navy = Field(form, "way") == "1";
                List<Player> camp = new List<Player>();
                foreach (Player o in players.Values)
                {
                    if (o.Nickname.Length > 0 && o.Integral >= 0 == navy)
                    {
                        camp.Add(o);
                    }
                }
                camp.Sort((a, b) => Math.Abs(b.Integral) != Math.Abs(a.Integral) ? Math.Abs(b.Integral).CompareTo(Math.Abs(a.Integral)) : a.Uid.CompareTo(b.Uid));
                JsonData list = Arr();
                for (int i = 0; i < camp.Count && i < 50; i++)
                {
                    JsonData e = new JsonData();
                    e["no"] = camp[i].Integral == 0 ? 0 : i + 1;
                    e["nickname"] = camp[i].Nickname;
                    e["integral"] = camp[i].Integral;
                    list.Add(e);
                }
                JsonData data = new JsonData();
                data["list"] = list;
                return data;
            });
            // The list travels beside data, in mlist; createtime is the mail's age in days.
            On("maillist", Kind.Player, (form, p) =>
            {
                PortOf(p);
                JsonData list = Arr();
                foreach (Mail m in p.Mails)
                {
                    JsonData e = new JsonData();
                    e["msgid"] = m.Id;
                    e["msg"] = m.Msg;
                    e["hasget"] = m.HasGet;
                    e["createtime"] = (UnixNow() - m.CreateTime) / 86400;
                    e["attach"] = m.Attach;
                    e["astatus"] = m.AStatus;
                    list.Add(e);
                }
                JsonData reply = Ok(null);
                reply["mlist"] = list;
                return reply;
            });
            On("readmail", Kind.Player, (form, p) =>
            {
                int id = IntField(form, "id");
                Mail m = p.Mails.Find(x => x.Id == id);
                if (m == null)
                {
                    throw new GameError("邮件不存在");
                }
                m.AStatus = 1;
                return Obj();
            });
            // Each attachment once: the mails of ids not claimed yet give their items; none left is refused.
            On("getattach", Kind.Player, (form, p) =>
            {
                JsonData alist = Arr(), blist = Arr(), flist = Arr();
                int gold = 0, diamond = 0, claimed = 0;
                foreach (string sid in Field(form, "ids").Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    int id;
                    Mail m = int.TryParse(sid, out id) ? p.Mails.Find(x => x.Id == id) : null;
                    if (m == null || m.HasGet != 0 || m.Attach.Length == 0)
                    {
                        continue;
                    }
                    m.HasGet = 1;
                    m.AStatus = 1;
                    claimed++;
                    foreach (string item in m.Attach.Split(','))
                    {
                        string[] kv = item.Split(':');
                        int v = int.Parse(kv[1]);
                        switch (kv[0])
                        {
                            case "s":
                                alist.Add(GiveSoldier(p, v));
                                break;
                            case "b":
                                if (!p.Boats.Contains(v))
                                {
                                    p.Boats.Add(v);
                                    blist.Add(v);
                                }
                                break;
                            case "g":
                                gold += v;
                                break;
                            case "d":
                                diamond += v;
                                break;
                            case "f":
                                GiveFragment(p, v);
                                flist.Add(v);
                                break;
                        }
                    }
                }
                if (claimed == 0)
                {
                    throw new GameError("附件已经领取过了");
                }
                p.Gold += gold;
                p.Diamond += diamond;
                // The client tests each key by its name in the reply text: only the kinds given are sent.
                JsonData data = Obj();
                if (alist.Count > 0) data["alist"] = alist;
                if (blist.Count > 0) data["blist"] = blist;
                if (gold > 0) data["gold"] = gold;
                if (diamond > 0) data["diamond"] = diamond;
                if (flist.Count > 0) data["flist"] = flist;
                return data;
            });
            On("delmail", Kind.Player, (form, p) =>
            {
                List<string> ids = new List<string>(Field(form, "ids").Split(','));
                if (p.Mails.RemoveAll(m => ids.Contains(m.Id.ToString())) == 0)
                {
                    throw new GameError("邮件不存在");
                }
                return Obj();
            });
            On("exchange", Kind.Player, (form, p) =>
            {
                string code = Field(form, "code").Trim();
                string attach;
                if (!GiftCodes.TryGetValue(code, out attach))
                {
                    throw new GameError("兑换码无效");
                }
                PortState s = PortOf(p);
                if (s.Codes.Contains(code))
                {
                    throw new GameError("该兑换码已经使用过了");
                }
                s.Codes.Add(code);
                AddMail(p, "兑换码" + code + "的奖励", attach);
                return Obj();
            });
            // Costs LotteryPrice diamonds while fewer than 10 draws are left (the client's rule); one card is the
            // prize (a boat already owned is not drawn), the others show the rest; a soldier over the barracks
            // size goes to the mail.
            On("lottery", Kind.Player, (form, p) =>
            {
                PortOf(p);
                if (p.LotteryNum <= 0)
                {
                    throw new GameError("今日抽奖次数已用完");
                }
                if (p.LotteryNum < 10)
                {
                    if (p.Diamond < LotteryPrice)
                    {
                        throw new GameError("钻石不足");
                    }
                    p.Diamond -= LotteryPrice;
                }
                p.LotteryNum--;
                List<int> cards = new List<int>();
                for (int i = 0; i < Prizes.GetLength(0); i++)
                {
                    cards.Insert(portRandom.Next(cards.Count + 1), i);
                }
                int won;
                do
                {
                    won = cards[portRandom.Next(cards.Count)];
                }
                while (Prizes[won, 0] == 3 && p.Boats.Contains(Prizes[won, 1]));
                JsonData data = new JsonData();
                data["num"] = p.LotteryNum;
                data["list"] = Arr();
                foreach (int i in cards)
                {
                    JsonData e = new JsonData();
                    e["code"] = Prizes[i, 1];
                    e["goodstype"] = Prizes[i, 0];
                    e["num"] = Prizes[i, 2];
                    e["selecet"] = i == won ? 1 : 0;
                    data["list"].Add(e);
                }
                int code = Prizes[won, 1], num = Prizes[won, 2];
                switch (Prizes[won, 0])
                {
                    case 0:
                        p.Diamond += num;
                        break;
                    case 1:
                        p.Gold += num;
                        break;
                    case 2:
                        if (p.Soldiers.Count >= p.ArmsNum)
                        {
                            AddMail(p, "抽奖奖励：仓库已满，请查收", "s:" + code);
                        }
                        else
                        {
                            data["lottery"] = new JsonData();
                            data["lottery"]["arm"] = GiveSoldier(p, code);
                        }
                        break;
                    case 3:
                        p.Boats.Add(code);
                        break;
                    case 4:
                        GiveFragment(p, code);
                        break;
                }
                return data;
            });
        }
    }
}
