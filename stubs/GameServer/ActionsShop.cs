// Stand-in for the game's server: the port's shop and purses (flusharm, buyarm, flushboat, buyboat,
// buyflag, getinfo). The shop offers soldiers (level 1 rows of config_arms) and boats (priced rows of
// config_boat the player does not own); a refresh draws new offers, free the first time and then for
// FlushPrice diamonds; a purchase takes the row's price (Tables.Pay) and answers the new totals.
using System;
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    /// <summary>One player's shop: the offered config ids and the refreshes made.</summary>
    public class ShopState
    {
        public List<int> Arms, Boats;
        public int ArmFlush, BoatFlush;
    }

    public partial class GameServer
    {
        /// <summary>Slots of the shop's lists (CityPanelScript's prefab) and the price of a paid refresh.</summary>
        public const int ArmOffers = 4, BoatOffers = 2, FlushPrice = 10;

        readonly Dictionary<int, ShopState> shops = new Dictionary<int, ShopState>();
        readonly Random shopRandom = new Random();

        public ShopState Shop(Player p)
        {
            ShopState s;
            if (!shops.TryGetValue(p.Uid, out s))
            {
                s = new ShopState();
                shops[p.Uid] = s;
            }
            if (s.Arms == null)
            {
                s.Arms = Draw(SoldierOffers(), ArmOffers);
            }
            if (s.Boats == null)
            {
                s.Boats = Draw(BoatOffersOf(p), BoatOffers);
            }
            return s;
        }

        /// <summary>Row ids of the recruitable soldiers: level 1, not a boat piece (soldierType 5).</summary>
        List<int> SoldierOffers()
        {
            List<int> ids = new List<int>();
            JsonData rows = Rows("config_arms");
            for (int i = 0; i < rows.Count; i++)
            {
                if ((int)rows[i]["level"] == 1 && (int)rows[i]["soldierType"] != 5)
                {
                    ids.Add((int)rows[i]["id"]);
                }
            }
            return ids;
        }

        /// <summary>Boats with a price that the player does not own yet.</summary>
        List<int> BoatOffersOf(Player p)
        {
            List<int> ids = new List<int>();
            JsonData rows = Rows("config_boat");
            for (int i = 0; i < rows.Count; i++)
            {
                int id = (int)rows[i]["id"];
                if ((int)rows[i]["price"] > 0 && !p.Boats.Contains(id))
                {
                    ids.Add(id);
                }
            }
            return ids;
        }

        List<int> Draw(List<int> pool, int count)
        {
            List<int> drawn = new List<int>();
            while (drawn.Count < count && pool.Count > 0)
            {
                int i = shopRandom.Next(pool.Count);
                drawn.Add(pool[i]);
                pool.RemoveAt(i);
            }
            return drawn;
        }

        /// <summary>The list reply {flush, flushprice, ids, diamond when a refresh was paid}.</summary>
        static JsonData OfferList(List<int> ids, int flush, Player paid)
        {
            JsonData data = new JsonData();
            data["flush"] = flush;
            data["flushprice"] = FlushPrice;
            data["ids"] = string.Join(",", ids) + (ids.Count > 0 ? "," : "");
            if (paid != null)
            {
                data["diamond"] = paid.Diamond;
            }
            return data;
        }

        /// <summary>flush "1" refreshes: free while count is 0, then FlushPrice diamonds. Returns whether it was paid.</summary>
        static bool Refresh(Dictionary<string, string> form, Player p, ref int count)
        {
            if (Field(form, "flush") != "1")
            {
                return false;
            }
            bool paid = count > 0;
            if (paid)
            {
                if (p.Diamond < FlushPrice)
                {
                    throw new GameError("钻石不足");
                }
                p.Diamond -= FlushPrice;
            }
            count++;
            return true;
        }

        /// <summary>1 navy, 2 pirate: the client's rule (Config.ShowIconFlags), by the sign of the integral.</summary>
        public static int Camp(Player p)
        {
            return p.Integral >= 0 ? 1 : 2;
        }

        void RegisterShop()
        {
            On("flusharm", Kind.Player, (form, p) =>
            {
                ShopState s = Shop(p);
                bool paid = s.ArmFlush > 0;
                if (Refresh(form, p, ref s.ArmFlush))
                {
                    s.Arms = Draw(SoldierOffers(), ArmOffers);
                    return OfferList(s.Arms, s.ArmFlush, paid ? p : null);
                }
                return OfferList(s.Arms, s.ArmFlush, null);
            });
            On("flushboat", Kind.Player, (form, p) =>
            {
                ShopState s = Shop(p);
                bool paid = s.BoatFlush > 0;
                if (Refresh(form, p, ref s.BoatFlush))
                {
                    s.Boats = Draw(BoatOffersOf(p), BoatOffers);
                    return OfferList(s.Boats, s.BoatFlush, paid ? p : null);
                }
                return OfferList(s.Boats, s.BoatFlush, null);
            });
            On("buyarm", Kind.Player, (form, p) =>
            {
                int id = IntField(form, "id");
                ShopState s = Shop(p);
                if (!s.Arms.Contains(id))
                {
                    throw new GameError("该兵种已售出，请刷新");
                }
                if (p.Soldiers.Count >= p.ArmsNum)
                {
                    throw new GameError("兵营仓库已达上限，请升级仓库后购买");
                }
                JsonData row = Row("config_arms", "id", id);
                Pay(p, row);
                s.Arms.Remove(id);
                Soldier soldier = AddSoldier(p, (int)row["armid"], (int)row["level"]);
                JsonData data = new JsonData();
                data["id"] = soldier.Id;
                data["level"] = soldier.Level;
                data["armid"] = soldier.ArmId;
                data["mood"] = soldier.Mood;
                data["diamond"] = p.Diamond;
                data["gold"] = p.Gold;
                return data;
            });
            On("buyboat", Kind.Player, (form, p) =>
            {
                int id = IntField(form, "id");
                ShopState s = Shop(p);
                if (!s.Boats.Contains(id) || p.Boats.Contains(id))
                {
                    throw new GameError("该船只已售出，请刷新");
                }
                Pay(p, Row("config_boat", "id", id));
                s.Boats.Remove(id);
                p.Boats.Add(id);
                JsonData data = new JsonData();
                data["id"] = id;
                data["diamond"] = p.Diamond;
                data["gold"] = p.Gold;
                return data;
            });
            // data is the new diamond total.
            On("buyflag", Kind.Player, (form, p) =>
            {
                JsonData row = Row("config_flag", "id", IntField(form, "id"));
                if (row == null)
                {
                    throw new GameError("没有这面旗帜");
                }
                if ((int)row["type"] != Camp(p))
                {
                    throw new GameError("无法更换敌方阵营旗帜");
                }
                if ((string)row["icon"] == p.Face)
                {
                    throw new GameError("无法更换相同的旗帜");
                }
                int price = (int)row["price"];
                if (p.Diamond < price)
                {
                    throw new GameError("钻石不足");
                }
                p.Diamond -= price;
                p.Face = (string)row["icon"];
                return new JsonData(p.Diamond);
            });
            // The purses, and "code:state;…" for each pack of Conf_recharge (its paystate column:
            // 0 diamond bonus, 1 gold bonus, 2 the marker). Payments are credited by the billing
            // service, which is not here, so the totals only change through the game.
            On("getinfo", Kind.Player, (form, p) =>
            {
                List<string> states = new List<string>();
                JsonData rows = Rows("Conf_recharge");
                for (int i = 0; i < rows.Count; i++)
                {
                    states.Add((int)rows[i]["code"] + ":" + (int)rows[i]["paystate"]);
                }
                JsonData data = new JsonData();
                data["diamond"] = p.Diamond;
                data["gold"] = p.Gold;
                data["paystate"] = string.Join(";", states);
                return data;
            });
        }
    }
}
