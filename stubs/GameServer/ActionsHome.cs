// Stand-in for the game's server: the home characters ("meizi": meizilist, upgrademeizi, usedmeizi and the
// login's mzlist). The server's own character table is below: each character's effect grows with
// its level, the upgrade price with the level too; a locked character opens by a condition on the player's
// state and is then bought with real money through the channel SDK (no game request).
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

namespace GameServerStub
{
    /// <summary>An owned home character: its level and the unix time of its last bonus use (0: never).</summary>
    public class Girl
    {
        public int Level = 1, LastUsed;
    }

    public partial class GameServer
    {
        /// <summary>Six hours between two uses of a character's bonus (homeInfo.cs counts the same).</summary>
        public const int GirlCooldown = 21600;

        class GirlRow
        {
            public string Id, Name, Effect, Condition;
            /// <summary>EffectType: the client's bonus kind (2, 3, 9, 10 are shown as percentages); Type orders the cards.</summary>
            public int Type, EffectType, MaxLevel = 200, UpPriceType, UpPrice, Price, MaxNum;
            /// <summary>The effect at a level.</summary>
            public Func<int, double> Value;
            /// <summary>The player's progress toward the unlock condition.</summary>
            public Func<Player, int> Progress;
        }

        // Usable bonuses (type 2): mz1005 gold, mz1008 soldiers' moods, mz1012 diamonds; battle bonuses (type 1):
        // mz1002 defenders' HP, mz1003 attackers' HP, mz1009 shot speed, mz1010 damage (HealthScript, BulletScript).
        // UpPriceType 1 gold, 2 diamonds; UpPrice × level to reach the next level; Price in yuan.
        static readonly GirlRow[] GirlTable =
        {
            new GirlRow { Id = "mz1002", Name = "小雅", Type = 1, EffectType = 2, Effect = "防守小兵血量+", Value = l => 0.02 * l, UpPriceType = 1, UpPrice = 1000, Price = 6, Condition = "拥有5个小兵", MaxNum = 5, Progress = p => p.Soldiers.Count },
            new GirlRow { Id = "mz1003", Name = "小兰", Type = 1, EffectType = 3, Effect = "出战小兵血量+", Value = l => 0.02 * l, UpPriceType = 1, UpPrice = 1000, Price = 6, Condition = "拥有5个小兵", MaxNum = 5, Progress = p => p.Soldiers.Count },
            new GirlRow { Id = "mz1005", Name = "小金", Type = 2, EffectType = 5, Effect = "每6小时领取金币：", Value = l => 500 * l, UpPriceType = 1, UpPrice = 1000, Price = 30, Condition = "开启10块海域", MaxNum = 10, Progress = p => p.OpenTiles.Count },
            new GirlRow { Id = "mz1008", Name = "小厨", Type = 2, EffectType = 8, Effect = "每6小时恢复小兵心情：", Value = l => 5 + l / 5, MaxLevel = 50, UpPriceType = 1, UpPrice = 2000, Price = 30, Condition = "开启10块海域", MaxNum = 10, Progress = p => p.OpenTiles.Count },
            new GirlRow { Id = "mz1009", Name = "小风", Type = 1, EffectType = 9, Effect = "射击速度+", Value = l => 0.02 * l, UpPriceType = 1, UpPrice = 1000, Price = 30, Condition = "开启10块海域", MaxNum = 10, Progress = p => p.OpenTiles.Count },
            new GirlRow { Id = "mz1010", Name = "小火", Type = 1, EffectType = 10, Effect = "攻击力+", Value = l => 0.02 * l, UpPriceType = 1, UpPrice = 1000, Price = 98, Condition = "积分达到100", MaxNum = 100, Progress = p => Math.Max(0, p.Integral) },
            new GirlRow { Id = "mz1012", Name = "小钻", Type = 2, EffectType = 12, Effect = "每6小时领取钻石：", Value = l => 5 + l / 10, UpPriceType = 2, UpPrice = 10, Price = 98, Condition = "积分达到100", MaxNum = 100, Progress = p => Math.Max(0, p.Integral) },
        };

        /// <summary>What a new player owns: the three usable bonuses and one battle bonus.</summary>
        public static Dictionary<string, Girl> StartGirls()
        {
            return new[] { "mz1003", "mz1005", "mz1008", "mz1012" }.ToDictionary(id => id, id => new Girl());
        }

        static int HomeNow()
        {
            return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        static GirlRow GirlById(string id)
        {
            GirlRow row = GirlTable.FirstOrDefault(r => r.Id == id);
            if (row == null)
            {
                throw new GameError("没有这个人物：" + id);
            }
            return row;
        }

        /// <summary>One GirlInfo as the client reads it; a character not owned carries its unlock state.</summary>
        JsonData GirlJson(Player p, GirlRow r)
        {
            Girl g;
            bool own = p.Girls.TryGetValue(r.Id, out g);
            int level = own ? g.Level : 1;
            JsonData j = new JsonData();
            j["id"] = r.Id;
            j["icon"] = r.Id.Substring(2);
            j["type"] = r.Type;
            j["isme"] = own ? 1 : 0;
            j["level"] = level;
            j["information"] = r.Name;
            j["effect"] = r.Effect;
            j["effectType"] = r.EffectType;
            j["effectvalue"] = r.Value(level);
            j["upprice"] = r.UpPrice * level;
            j["uppriceType"] = r.UpPriceType;
            j["price"] = r.Price;
            j["priceType"] = 0;
            j["givePric"] = r.Price * 10;
            j["condition"] = r.Condition;
            j["lastusedtime"] = own ? g.LastUsed : 0;
            if (!own)
            {
                int cur = Math.Min(r.Progress(p), r.MaxNum);
                JsonData s = new JsonData();
                s["canopend"] = cur >= r.MaxNum ? 1 : 0;
                s["curnum"] = cur;
                s["maxnum"] = r.MaxNum;
                j["state"] = s;
            }
            return j;
        }

        /// <summary>Every character of the table for this player (the login's mzlist and meizilist's list).</summary>
        public JsonData GirlList(Player p)
        {
            JsonData list = Arr();
            foreach (GirlRow r in GirlTable)
            {
                list.Add(GirlJson(p, r));
            }
            return list;
        }

        Girl OwnedGirl(Player p, string id)
        {
            Girl g;
            if (!p.Girls.TryGetValue(id, out g))
            {
                throw new GameError("尚未获得该人物");
            }
            return g;
        }

        void RegisterHome()
        {
            // curtime and list at the top level of the reply, not under data.
            On("meizilist", Kind.Player, (form, p) =>
            {
                JsonData reply = Ok(null);
                reply["curtime"] = HomeNow();
                reply["list"] = GirlList(p);
                return reply;
            });
            On("upgrademeizi", Kind.Player, (form, p) =>
            {
                GirlRow r = GirlById(Field(form, "meiziid"));
                Girl g = OwnedGirl(p, r.Id);
                if (g.Level >= r.MaxLevel)
                {
                    throw new GameError("等级已达到上限，无法升级");
                }
                int price = r.UpPrice * g.Level;
                if (r.UpPriceType == 1)
                {
                    if (p.Gold < price) throw new GameError("金币不足！");
                    p.Gold -= price;
                }
                else
                {
                    if (p.Diamond < price) throw new GameError("钻石不足！");
                    p.Diamond -= price;
                }
                g.Level++;
                return GirlJson(p, r);
            });
            // The bonus of mz1005 (gold), mz1008 (moods of up to three random soldiers below 20) or mz1012
            // (diamonds), once every six hours; mz1008 is refused while every soldier is at full mood.
            On("usedmeizi", Kind.Player, (form, p) =>
            {
                GirlRow r = GirlById(Field(form, "meiziid"));
                Girl g = OwnedGirl(p, r.Id);
                if (r.Type != 2)
                {
                    throw new GameError("该人物没有可使用的技能");
                }
                int now = HomeNow();
                int left = g.LastUsed + GirlCooldown - now;
                if (g.LastUsed > 0 && left >= 0)
                {
                    throw new GameError("技能冷却中，还需" + TimeSpan.FromSeconds(left).ToString(@"hh\:mm\:ss"));
                }
                if (r.EffectType == 8 && p.Soldiers.Values.All(s => s.Mood >= 20))
                {
                    throw new GameError("小兵们心情都很好，不用恢复");
                }
                g.LastUsed = now;
                int value = (int)r.Value(g.Level);
                JsonData data = new JsonData();
                data["meiziid"] = r.Id;
                data["lastusedtime"] = now;
                data["gold"] = r.EffectType == 5 ? value : 0;
                data["diamond"] = r.EffectType == 12 ? value : 0;
                data["list"] = Arr();
                p.Gold += (int)data["gold"];
                p.Diamond += (int)data["diamond"];
                if (r.EffectType == 8)
                {
                    Random rnd = new Random();
                    foreach (Soldier s in p.Soldiers.Values.Where(s => s.Mood < 20).OrderBy(s => rnd.Next()).Take(3))
                    {
                        s.Mood = Math.Min(20, s.Mood + value);
                        JsonData e = new JsonData();
                        e["id"] = s.Id;
                        e["mood"] = s.Mood;
                        data["list"].Add(e);
                    }
                }
                return data;
            });
        }
    }
}
