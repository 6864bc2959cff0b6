// Stand-in for the game's server: the novice guide (updateguide). A player's done guide steps are the
// comma list GuideIds ("1,2,"), which the login reply hands over as guideids; the explore rewards that
// getgift records share that list. Reporting a step (guideid) records it with the steps before it (the
// client moves past some steps on its own) and pays its gold bonus once; breakguide 1 (the skip) records
// every step of conf_guide with no bonus.
using System.Collections.Generic;
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        /// <summary>Gold paid for each guide step the first time it is reported.</summary>
        public const int GuideGold = 100;

        /// <summary>A test setting: new players start with every guide step done (the guide never shows).</summary>
        public bool NewPlayersGuideDone;

        void RegisterGuide()
        {
            On("updateguide", Kind.Player, (form, p) =>
            {
                int gold = 0;
                if (Get(form, "breakguide") == "1")
                {
                    p.GuideIds = AllGuideIds(p.GuideIds);
                }
                else
                {
                    int id = IntField(form, "guideid");
                    if (Row("conf_guide", "id", id) == null)
                    {
                        throw new GameError("没有这个引导步骤：" + id);
                    }
                    if (!GuideDone(p.GuideIds, id))
                    {
                        gold = GuideGold;
                        p.Gold += gold;
                    }
                    p.GuideIds = GuideIdsTo(p.GuideIds, id);
                }
                JsonData data = new JsonData();
                data["guideids"] = p.GuideIds;
                data["gold"] = gold;
                return data;
            });
        }

        static bool GuideDone(string ids, int id)
        {
            return new List<string>(ids.Split(',')).Contains(id.ToString());
        }

        /// <summary>ids with every conf_guide step added.</summary>
        string AllGuideIds(string ids)
        {
            return GuideIdsTo(ids, int.MaxValue);
        }

        /// <summary>ids with every conf_guide step up to last added.</summary>
        string GuideIdsTo(string ids, int last)
        {
            if (ids.Length > 0 && !ids.EndsWith(","))
            {
                ids += ",";
            }
            JsonData rows = Rows("conf_guide");
            for (int i = 0; i < rows.Count; i++)
            {
                int id = (int)rows[i]["id"];
                if (id <= last && !GuideDone(ids, id))
                {
                    ids += id + ",";
                }
            }
            return ids;
        }
    }
}
