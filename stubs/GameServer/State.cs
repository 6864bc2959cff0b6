// Stand-in for the game's server: the in-memory model. Accounts and, per player, the fields of the
// login reply, soldiers, boats, formations, opened tiles, fragments, mail, tasks and logs; the message
// board and the camps are shared. A new player gets the starting state below.
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public class Soldier
    {
        public int Id, ArmId, Level, Mood = 20, IsUsed;
    }

    /// <summary>A boat layout: the boat id and its TermInfo objects {code,level,armid,type,x,y,rotation,scale}.</summary>
    public class Formation
    {
        public int BoatId;
        public JsonData Terms = GameServer.Arr();
    }

    public class Mail
    {
        public int Id, HasGet, CreateTime, AStatus;
        public string Msg = "", Attach = "";
    }

    public class TaskState
    {
        public int TaskId, CurNum, HasGet = -1;
        public string Day = "";
    }

    public class LogEntry
    {
        public int Id, AttUid, Type, IsWin, IsReattack;
        public string Show = "", Time = "";
    }

    public class BoardMessage
    {
        public int Id, Uid, Integral;
        public string Nickname = "", Msg = "";
    }

    public class Player
    {
        public int Uid;
        /// <summary>Password is null until the first weblogin of an account made by login.</summary>
        public string UserName, Password, Auth = "", Nickname = "", Face = "";
        public int Integral, Gold, Diamond, PosX, PosY;
        public int ToGoldNum, ToGoldTotal, ArmsNum, ScNum, HzhjNum, EventNum, LotteryNum;
        public int LastTime, HoldTime, HoldMapState, PvpDone, PvpTotal, SignNum;
        public string GuideIds = "", ShareType = "", PayIds = "", LastSignDay = "";
        public Dictionary<int, Soldier> Soldiers = new Dictionary<int, Soldier>();
        public List<int> Boats = new List<int>();
        /// <summary>Keyed "attack" and "deffend" (the client's spelling).</summary>
        public Dictionary<string, Formation> Formations = new Dictionary<string, Formation>();
        /// <summary>"x,y" in opening order, each once.</summary>
        public List<string> OpenTiles = new List<string>();
        public Dictionary<int, int> Fragments = new Dictionary<int, int>();
        public List<Mail> Mails = new List<Mail>();
        public List<TaskState> Tasks = new List<TaskState>();
        public List<LogEntry> Logs = new List<LogEntry>();
        /// <summary>Owned home characters by id (ActionsHome.cs).</summary>
        public Dictionary<string, Girl> Girls = GameServer.StartGirls();
    }

    public partial class GameServer
    {
        // Starting state of a new player.
        public const int StartGold = 20000, StartDiamond = 200, StartX = 50, StartY = 50, StartBoat = 1001;
        // (armid, level): archers 10001, the knife 10006 and the sickle 10007 (ArmClassify), a flying knife 10003;
        // the first two go on the attack formation, the next two on the defence.
        static readonly int[,] StartSoldiers = { { 10001, 1 }, { 10006, 1 }, { 10001, 1 }, { 10007, 1 }, { 10003, 1 } };
        // The start tile and its diagonal neighbours; the four side neighbours are left to explore (the guide marks them).
        static readonly string[] StartTiles = { "50,50", "49,49", "51,49", "49,51", "51,51" };

        readonly Dictionary<string, Player> accounts = new Dictionary<string, Player>();
        readonly Dictionary<int, Player> players = new Dictionary<int, Player>();
        public readonly List<BoardMessage> Board = new List<BoardMessage>();
        /// <summary>Occupied tiles "x,y" → {camp (1 navy, 0 pirate), unix time}.</summary>
        public readonly Dictionary<string, int[]> Camps = new Dictionary<string, int[]>();
        int nextUid = 10001, nextSoldierId = 1, nextId = 1;

        public Player FindPlayer(string userName)
        {
            lock (gate)
            {
                Player p;
                return accounts.TryGetValue(userName, out p) ? p : null;
            }
        }

        Player PlayerByUid(string uid)
        {
            int id;
            Player p;
            return int.TryParse(uid, out id) && players.TryGetValue(id, out p) ? p : null;
        }

        /// <summary>Registers an account (what the web page's registration would do); a null password is set by the first weblogin.</summary>
        public Player AddAccount(string userName, string password)
        {
            lock (gate)
            {
                Player p = FindPlayer(userName) ?? CreatePlayer(userName);
                p.Password = password;
                return p;
            }
        }

        /// <summary>A new id for mails, logs, messages and the like.</summary>
        public int NextId()
        {
            return nextId++;
        }

        Player CreatePlayer(string userName)
        {
            Player p = new Player
            {
                Uid = nextUid++, UserName = userName, Gold = StartGold, Diamond = StartDiamond,
                Face = (string)Row("config_flag", "id", 10000)["icon"], PosX = StartX, PosY = StartY,
                ToGoldTotal = 5, ArmsNum = 20, ScNum = 5, HzhjNum = 5, EventNum = 10, LotteryNum = 3, PvpTotal = 10
            };
            accounts[userName] = p;
            players[p.Uid] = p;
            p.Boats.Add(StartBoat);
            p.Formations["attack"] = BoatFormation(StartBoat);
            p.Formations["deffend"] = BoatFormation(StartBoat);
            for (int i = 0; i < StartSoldiers.GetLength(0); i++)
            {
                Soldier s = AddSoldier(p, StartSoldiers[i, 0], StartSoldiers[i, 1]);
                if (i < 4)
                {
                    bool attack = i < 2;
                    p.Formations[attack ? "attack" : "deffend"].Terms.Add(Term(s.Id, s.Level, s.ArmId, 1, i % 2 == 0 ? -0.75 : 0.75, 0.0));
                    if (attack) s.IsUsed = 1;
                }
            }
            p.OpenTiles.AddRange(StartTiles);
            if (NewPlayersGuideDone)
            {
                p.GuideIds = AllGuideIds(p.GuideIds);
            }
            return p;
        }

        public Soldier AddSoldier(Player p, int armid, int level)
        {
            Soldier s = new Soldier { Id = nextSoldierId++, ArmId = armid, Level = level };
            p.Soldiers[s.Id] = s;
            return s;
        }

        /// <summary>A formation holding the boat's own pieces (box, planks, flag, trigger) from config_boat.</summary>
        public Formation BoatFormation(int boatId)
        {
            Formation f = new Formation { BoatId = boatId };
            JsonData terms = JsonMapper.ToObject((string)Row("config_boat", "id", boatId)["data"]);
            for (int i = 0; i < terms.Count; i++)
            {
                f.Terms.Add(terms[i]);
            }
            return f;
        }

        public static JsonData Term(int code, int level, int armid, int type, double x, double y)
        {
            JsonData t = new JsonData();
            t["code"] = code;
            t["level"] = level;
            t["armid"] = armid;
            t["type"] = type;
            t["x"] = x;
            t["y"] = y;
            t["rotation"] = 0.0;
            t["scale"] = 1.0;
            return t;
        }
    }
}
