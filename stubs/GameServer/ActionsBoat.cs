// Stand-in for the game's server: the ship builder's actions (saveformation, extendarmsnum, eat,
// upgradearm, dismiss, sendfragment, mergefragment, diamondtogold), priced from the config tables
// and answered with the fields that GsCreateBoat, CreatBoat, OnekeyEat, ArmInfo, FragmentPanel and
// ExchangeMoney read.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>Gold and diamonds of one diamond-to-gold exchange (ExchangeMoney.cs applies the same amounts).</summary>
        public const int ToGoldDiamonds = 100, ToGoldGold = 100000;
        /// <summary>The day ("yyyyMMdd") of each player's last exchange; the count starts again on a new day.</summary>
        readonly Dictionary<int, string> toGoldDay = new Dictionary<int, string>();

        void RegisterBoat()
        {
            // type "1" attack, "2" defence; data: the TermInfo array of every piece of the boat.
            On("saveformation", Kind.Player, (form, p) =>
            {
                string type = Field(form, "type") == "1" ? "attack" : Field(form, "type") == "2" ? "deffend" : null;
                if (type == null)
                {
                    throw new GameError("阵型类型错误");
                }
                int boatId = IntField(form, "boatid");
                if (!p.Boats.Contains(boatId))
                {
                    throw new GameError("没有这艘船");
                }
                JsonData terms = JsonMapper.ToObject(Field(form, "data"));
                HashSet<int> crew = new HashSet<int>();
                for (int i = 0; i < terms.Count; i++)
                {
                    if ((int)terms[i]["type"] == 1 && (!p.Soldiers.ContainsKey((int)terms[i]["code"]) || !crew.Add((int)terms[i]["code"])))
                    {
                        throw new GameError("阵型中的小兵不存在");
                    }
                }
                p.Formations[type] = new Formation { BoatId = boatId, Terms = terms };
                if (type == "attack")
                {
                    foreach (Soldier s in p.Soldiers.Values)
                    {
                        s.IsUsed = crew.Contains(s.Id) ? 1 : 0;
                    }
                }
                return Obj();
            });
            // The next barracks slot costs 20 × (slots − 19) diamonds (CreatBoat.ExpandPrice); data = the new diamond total.
            On("extendarmsnum", Kind.Player, (form, p) =>
            {
                int price = 20 * (p.ArmsNum - 19);
                if (p.Diamond < price)
                {
                    throw new GameError("钻石不足！");
                }
                p.Diamond -= price;
                p.ArmsNum++;
                return new JsonData(p.Diamond);
            });
            // ids "3,7," (trailing comma from OnekeyEat); each soldier costs moodprice × (20 − mood).
            On("eat", Kind.Player, (form, p) =>
            {
                List<Soldier> list = new List<Soldier>();
                int cost = 0;
                foreach (string id in Field(form, "ids").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    Soldier s = OwnSoldier(p, id);
                    cost += (int)ArmRow(s.ArmId, s.Level)["moodprice"] * (20 - s.Mood);
                    list.Add(s);
                }
                if (list.Count == 0)
                {
                    throw new GameError("没有需要吃饭的小兵");
                }
                if (p.Gold < cost)
                {
                    throw new GameError("金币不足");
                }
                p.Gold -= cost;
                foreach (Soldier s in list)
                {
                    s.Mood = 20;
                }
                JsonData data = new JsonData();
                data["gold"] = p.Gold;
                return data;
            });
            // Consumes another soldier of the same armid and level, costs the next level's price in gold.
            On("upgradearm", Kind.Player, (form, p) =>
            {
                Soldier s = OwnSoldier(p, Field(form, "id"));
                if (s.Level >= 10)
                {
                    throw new GameError("小兵等级已经达到上限！");
                }
                Soldier partner = null;
                foreach (Soldier o in p.Soldiers.Values)
                {
                    if (o.Id != s.Id && o.ArmId == s.ArmId && o.Level == s.Level && (partner == null || partner.IsUsed > o.IsUsed))
                    {
                        partner = o;
                    }
                }
                if (partner == null)
                {
                    throw new GameError("兵营里没有同类型同等级的小兵！");
                }
                int price = (int)ArmRow(s.ArmId, s.Level + 1)["price"];
                if (p.Gold < price)
                {
                    throw new GameError("金币不够！");
                }
                p.Gold -= price;
                s.Level++;
                RemoveSoldier(p, partner.Id);
                JsonData data = new JsonData();
                data["gold"] = p.Gold;
                data["delid"] = partner.Id;
                data["id"] = s.Id;
                return data;
            });
            On("dismiss", Kind.Player, (form, p) =>
            {
                RemoveSoldier(p, OwnSoldier(p, Field(form, "id")).Id);
                return Obj();
            });
            // fragmentid: conf_fragment's fragmentid; toukey: the other player's id (FragmentPanel shows the own uid).
            On("sendfragment", Kind.Player, (form, p) =>
            {
                int id = FragmentId(Field(form, "fragmentid"));
                Player to = PlayerByUid(Field(form, "toukey").Trim());
                if (to == null)
                {
                    throw new GameError("赠送对象不存在");
                }
                if (to == p)
                {
                    throw new GameError("不能赠送给自己");
                }
                int own;
                if (!p.Fragments.TryGetValue(id, out own) || own <= 0)
                {
                    throw new GameError("没有这个碎片");
                }
                p.Fragments[id] = own - 1;
                int theirs;
                to.Fragments.TryGetValue(id, out theirs);
                to.Fragments[id] = theirs + 1;
                return Obj();
            });
            // fragment: the set's exchange value; one of each piece is used. Reward by the row's type:
            // 0 diamonds, 1 gold (num = the amount), 2 a soldier (num = its config_arms id).
            On("mergefragment", Kind.Player, (form, p) =>
            {
                int exchange = IntField(form, "fragment");
                JsonData rows = Rows("conf_fragment");
                JsonData set = null;
                for (int i = 0; i < rows.Count; i++)
                {
                    if ((int)rows[i]["exchange"] == exchange)
                    {
                        int own;
                        if (!p.Fragments.TryGetValue((int)rows[i]["id"], out own) || own <= 0)
                        {
                            throw new GameError("集齐碎片后才可兑换奖励");
                        }
                        set = rows[i];
                    }
                }
                if (set == null)
                {
                    throw new GameError("没有这组碎片");
                }
                int type = (int)set["type"], num = (int)set["num"];
                JsonData data = new JsonData();
                if (type == 2)
                {
                    if (p.Soldiers.Count >= p.ArmsNum)
                    {
                        throw new GameError("兵营仓库已达上限，请升级仓库后兑换");
                    }
                    JsonData arm = Row("config_arms", "id", num);
                    data["soldier"] = SoldierJson(AddSoldier(p, (int)arm["armid"], (int)arm["level"]));
                }
                else if (type == 1)
                {
                    p.Gold += num;
                    data["gold"] = num;
                }
                else
                {
                    p.Diamond += num;
                    data["diamond"] = num;
                }
                for (int i = 0; i < rows.Count; i++)
                {
                    if ((int)rows[i]["exchange"] == exchange)
                    {
                        p.Fragments[(int)rows[i]["id"]]--;
                    }
                }
                return data;
            });
            // ToGoldTotal exchanges a day; data = {tolnum, curnum}.
            On("diamondtogold", Kind.Player, (form, p) =>
            {
                string today = DateTime.Now.ToString("yyyyMMdd");
                string day;
                if (!toGoldDay.TryGetValue(p.Uid, out day) || day != today)
                {
                    toGoldDay[p.Uid] = today;
                    p.ToGoldNum = 0;
                }
                if (p.ToGoldNum >= p.ToGoldTotal)
                {
                    throw new GameError("今日兑换次数已用完");
                }
                if (p.Diamond < ToGoldDiamonds)
                {
                    throw new GameError("钻石不足！");
                }
                p.Diamond -= ToGoldDiamonds;
                p.Gold += ToGoldGold;
                p.ToGoldNum++;
                JsonData data = new JsonData();
                data["tolnum"] = p.ToGoldTotal;
                data["curnum"] = p.ToGoldNum;
                return data;
            });
        }

        Soldier OwnSoldier(Player p, string id)
        {
            int n;
            Soldier s;
            if (!int.TryParse(id, out n) || !p.Soldiers.TryGetValue(n, out s))
            {
                throw new GameError("小兵不存在");
            }
            return s;
        }

        /// <summary>Removes a soldier and its place in both formations.</summary>
        void RemoveSoldier(Player p, int id)
        {
            p.Soldiers.Remove(id);
            foreach (Formation f in p.Formations.Values)
            {
                JsonData kept = Arr();
                for (int i = 0; i < f.Terms.Count; i++)
                {
                    if ((int)f.Terms[i]["type"] != 1 || (int)f.Terms[i]["code"] != id)
                    {
                        kept.Add(f.Terms[i]);
                    }
                }
                f.Terms = kept;
            }
        }

        int FragmentId(string fragmentid)
        {
            JsonData rows = Rows("conf_fragment");
            for (int i = 0; i < rows.Count; i++)
            {
                if ((string)rows[i]["fragmentid"] == fragmentid)
                {
                    return (int)rows[i]["id"];
                }
            }
            throw new GameError("没有这个碎片");
        }
    }
}
