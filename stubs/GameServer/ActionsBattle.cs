// Stand-in for the game's server: the battle's result (saveresult) and the share reward of the Win
// panel (toshare, shared). The fight itself runs on the client; these replies carry what
// GsAttack.OnCompleteSaveWar and BattleVictory read.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>Gold for a won battle, per point of the sea's difficulty; above difficulty 1 the rest is attglod.</summary>
        public const int WinGold = 500;
        /// <summary>Uids that took the share reward.</summary>
        readonly HashSet<int> shareTaken = new HashSet<int>();
        /// <summary>The camp war of warState, decided by the tiles each camp holds (the map's camp counts): 1 when
        /// the navy (score >= 0, faceType 1) leads, -1 when the pirates (score < 0) do, 0 on a draw.</summary>
        public int CampWin
        {
            get
            {
                int lead = 0;
                foreach (int[] camp in Camps.Values) lead += camp[0] == 1 ? 1 : -1;
                return Math.Sign(lead);
            }
        }

        void RegisterBattle()
        {
            On("saveresult", Kind.Player, (form, p) =>
            {
                bool win = Field(form, "iswin") == "1";
                int attackuid = IntField(form, "attackuid"), logid = IntField(form, "logid");
                List<string> alive = new List<string>(Field(form, "aliveids").Split(','));
                // Every soldier of the attack formation is tired by the fight, a lost one more.
                JsonData terms = p.Formations["attack"].Terms;
                for (int i = 0; i < terms.Count; i++)
                {
                    Soldier s;
                    if ((int)terms[i]["type"] == 1 && p.Soldiers.TryGetValue((int)terms[i]["code"], out s))
                    {
                        s.Mood = Math.Max(0, s.Mood - (alive.Contains(s.Id.ToString()) ? 1 : 2));
                    }
                }
                JsonData pos = new JsonData();
                pos["isok"] = 0;
                pos["x"] = 0;
                pos["y"] = 0;
                JsonData data = new JsonData();
                data["gold"] = 0;
                data["alertmsg"] = "";
                string tile = Get(form, "pos");
                string[] xy = tile.Split(',');
                int x, y;
                bool onMap = xy.Length == 2 && int.TryParse(xy[0], out x) && int.TryParse(xy[1], out y);
                if (win)
                {
                    // The winner's camp holds the tile of the battle (posinfo, moveto and openmaplist report it).
                    if (onMap)
                    {
                        Camps[tile] = new[] { p.Integral >= 0 ? 1 : 0, (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds() };
                    }
                    // Beating another player's boat is a pirate's deed: the score moves 1 towards the
                    // pirates (the Win panel's 荣誉-1 for the navy, 荣誉+1 for a pirate). A private ship only pays.
                    if (attackuid != 0)
                    {
                        p.Integral--;
                    }
                    // The difficulty of the sea the boat is on (the Win panel names it too).
                    int easy = Easy(p.PosX, p.PosY);
                    p.Gold += WinGold * easy;
                    data["gold"] = WinGold * easy;
                    if (easy > 1)
                    {
                        data["attglod"] = WinGold * (easy - 1);
                    }
                    // A private ship guards an unexplored tile: beating it opens the tile.
                    if (attackuid == 0 && onMap && !p.OpenTiles.Contains(tile))
                    {
                        p.OpenTiles.Add(tile);
                        pos["isok"] = 1;
                        pos["x"] = int.Parse(xy[0]);
                        pos["y"] = int.Parse(xy[1]);
                        data["alertmsg"] = "探索成功，开启新海域（" + tile + "）";
                    }
                }
                Player enemy = attackuid != 0 ? PlayerByUid(attackuid.ToString()) : null;
                if (enemy != null)
                {
                    p.PvpDone = Math.Min(p.PvpTotal, p.PvpDone + 1);
                    enemy.Logs.Add(new LogEntry
                    {
                        Id = NextId(), AttUid = p.Uid, Type = 1, IsWin = win ? 0 : 1,
                        Show = p.Nickname + (win ? "击败了你的船队" : "攻击你的船队失败了"), Time = DateTime.Now.ToString("MM-dd HH:mm")
                    });
                }
                LogEntry revenge = p.Logs.Find(l => l.Id == logid);
                if (revenge != null)
                {
                    revenge.IsReattack = 1;
                }
                data["integral"] = p.Integral;
                data["warState"] = p.PvpDone + "/" + p.PvpTotal + "," + CampWin;
                data["pos"] = pos;
                return data;
            });
            // A share is about to be made: its id, and whether the reward was already taken.
            On("toshare", Kind.Player, (form, p) =>
            {
                JsonData data = new JsonData();
                data["sharetype"] = p.ShareType;
                data["sharehasget"] = shareTaken.Contains(p.Uid) ? 1 : 0;
                data["shareid"] = NextId();
                return data;
            });
            // The share went through: 5 diamonds, once.
            On("shared", Kind.Player, (form, p) =>
            {
                if (!shareTaken.Add(p.Uid)) throw new GameError("分享奖励已经领取过了");
                p.ShareType = Field(form, "sharetype");
                p.Diamond += 5;
                return null;
            });
        }
    }
}
