// Stand-in for the game's server: log-in and the account lists (login, weblogin, editmember,
// soldierlist, boatlist, getformation, openmaplist), with every field that GsLogin.onCompleteLogin and
// the GsGameNet handlers read.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        void RegisterAccount()
        {
            // By user name (editor and channel SDK); the first log-in makes the account, with no nickname.
            On("login", Kind.Login, (form, p) =>
            {
                string name = Field(form, "username").Trim();
                if (name.Length == 0)
                {
                    throw new GameError("用户名不能为空");
                }
                return Enter(FindPlayer(name) ?? CreatePlayer(name));
            });
            // Web: account and password; the first password given to an account (at its first weblogin, or by
            // AddAccount / --account) is its password.
            On("weblogin", Kind.Login, (form, p) =>
            {
                string name = Field(form, "username").Trim();
                string password = Field(form, "password");
                if (name.Length == 0 || password.Length == 0)
                {
                    throw new GameError("账号密码不能为空！");
                }
                Player player = FindPlayer(name) ?? CreatePlayer(name);
                if (player.Password == null)
                {
                    player.Password = password;
                }
                else if (player.Password != password)
                {
                    throw new GameError("密码错误");
                }
                return Enter(player);
            });
            On("editmember", Kind.Player, (form, p) =>
            {
                string nick = Field(form, "nickname").Trim();
                if (nick.Length <= 2)
                {
                    throw new GameError(nick.Length == 0 ? "名字不能为空" : "名字太短");
                }
                if (nick.Length > 8)
                {
                    throw new GameError("名字太长");
                }
                foreach (Player other in players.Values)
                {
                    if (other != p && other.Nickname == nick)
                    {
                        throw new GameError("名字已被使用");
                    }
                }
                p.Nickname = nick;
                JsonData data = new JsonData();
                data["nickname"] = nick;
                return data;
            });
            On("soldierlist", Kind.Player, (form, p) =>
            {
                JsonData list = Arr();
                foreach (Soldier s in p.Soldiers.Values)
                {
                    list.Add(SoldierJson(s));
                }
                return list;
            });
            On("boatlist", Kind.Player, (form, p) =>
            {
                JsonData list = Arr();
                foreach (int id in p.Boats)
                {
                    list.Add(id);
                }
                return list;
            });
            On("getformation", Kind.Player, (form, p) =>
            {
                string type = Field(form, "type");
                Formation f;
                if (!p.Formations.TryGetValue(type, out f))
                {
                    throw new GameError("阵型类型错误：" + type);
                }
                JsonData data = new JsonData();
                data["type"] = type;
                data["boatid"] = f.BoatId;
                data["list"] = f.Terms;
                return data;
            });
            // "x,y,1", plus ",camp,time" for an occupied tile. Every occupied tile is listed, as "x,y,0,camp,time"
            // where this player has not opened it, so the map's camp counts cover the whole sea.
            On("openmaplist", Kind.Player, (form, p) =>
            {
                JsonData list = Arr();
                foreach (string tile in p.OpenTiles)
                {
                    int[] camp;
                    list.Add(Camps.TryGetValue(tile, out camp) ? tile + ",1," + camp[0] + "," + camp[1] : tile + ",1");
                }
                foreach (KeyValuePair<string, int[]> held in Camps)
                {
                    if (!p.OpenTiles.Contains(held.Key)) list.Add(held.Key + ",0," + held.Value[0] + "," + held.Value[1]);
                }
                return list;
            });
        }

        /// <summary>PropInfo {id, level, armid, mood, type, isUsed}; type is the row's soldierType.</summary>
        public JsonData SoldierJson(Soldier s)
        {
            JsonData j = new JsonData();
            j["id"] = s.Id;
            j["level"] = s.Level;
            j["armid"] = s.ArmId;
            j["mood"] = s.Mood;
            j["type"] = (int)ArmRow(s.ArmId, s.Level)["soldierType"];
            j["isUsed"] = s.IsUsed;
            return j;
        }

        /// <summary>A new session token and the login reply.</summary>
        JsonData Enter(Player p)
        {
            p.Auth = Guid.NewGuid().ToString("N");
            return LoginData(p);
        }

        /// <summary>The player object that GsLogin.onCompleteLogin reads (every field, new player or not).</summary>
        public JsonData LoginData(Player p)
        {
            string today = DateTime.Now.ToString("yyyyMMdd");
            JsonData d = new JsonData();
            d["uid"] = p.Uid;
            d["nickname"] = p.Nickname;
            d["integral"] = p.Integral;
            d["glod"] = p.Gold;
            d["diamond"] = p.Diamond;
            d["face"] = p.Face;
            d["auth"] = p.Auth;
            d["posx"] = p.PosX;
            d["posy"] = p.PosY;
            d["togoldnum"] = p.ToGoldNum;
            d["togoldtolnum"] = p.ToGoldTotal;
            d["armsnum"] = p.ArmsNum;
            d["scnum"] = p.ScNum;
            d["hzhjnum"] = p.HzhjNum;
            d["guideids"] = p.GuideIds;
            d["lasttime"] = p.LastTime;
            d["warState"] = p.PvpDone + "/" + p.PvpTotal + "," + CampWin;
            d["holdmapstate"] = p.HoldMapState;
            d["giftsmaps"] = GiftsMaps(p);
            d["mzlist"] = GirlList(p);
            // The seven sign-in rewards, from conf_sign.
            d["signdata"] = Arr();
            JsonData sign = Rows("conf_sign");
            for (int i = 0; i < sign.Count; i++)
            {
                d["signdata"].Add(JsonMapper.ToObject(sign[i].ToJson()));
            }
            d["signnum"] = p.SignNum;
            d["cansign"] = p.LastSignDay == today ? 0 : 1;
            d["lotterynum"] = p.LotteryNum;
            d["sharetype"] = p.ShareType;
            d["eventnum"] = p.EventNum;
            d["holdtime"] = p.HoldTime;
            d["fragmentlist"] = Arr();
            foreach (KeyValuePair<int, int> f in p.Fragments)
            {
                JsonData e = new JsonData();
                e["id"] = f.Key;
                e["num"] = f.Value;
                d["fragmentlist"].Add(e);
            }
            d["payids"] = p.PayIds;
            return d;
        }
    }
}
