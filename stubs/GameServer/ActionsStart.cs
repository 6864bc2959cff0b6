// Stand-in for the game's server: the start-up flow of GsLogo (getversion, configversion, reload,
// config). The server list names this server's own address, which points the game at this machine.
using LitJson;

namespace GameServerStub
{
    public partial class GameServer
    {
        void RegisterStart()
        {
            // VersionCfg: the last conf_version row, with the version and isMust of the options.
            On("getversion", Kind.Config, (form, p) =>
            {
                JsonData rows = Rows("conf_version");
                JsonData v = JsonMapper.ToObject(rows[rows.Count - 1].ToJson());
                v["version"] = ClientVersion;
                v["isMust"] = MustUpdate ? 1 : 0;
                return v;
            });
            On("configversion", Kind.Config, (form, p) =>
            {
                JsonData data = new JsonData();
                data["serverlist"] = Arr();
                data["serverlist"].Add(ServerInfo("本地一区", "s1", 1, 0));
                data["serverlist"].Add(ServerInfo("本地二区", "s2", 0, 1));
                data["configversion"] = Arr();
                foreach (string name in TableNames)
                {
                    JsonData e = new JsonData();
                    e["table"] = name;
                    e["value"] = TableVersion(name);
                    data["configversion"].Add(e);
                }
                return data;
            });
            // The client asks for the changed tables after this; the tables are read again from disk.
            On("reload", Kind.Config, (form, p) =>
            {
                LoadTables(tablesDir);
                return Obj();
            });
            On("config", Kind.Config, (form, p) =>
            {
                string name = Field(form, "table");
                JsonData t = Table(name);
                if (t == null)
                {
                    throw new GameError("没有这个配置表：" + name);
                }
                return t;
            });
        }

        JsonData ServerInfo(string name, string code, int isDefault, int isNew)
        {
            JsonData s = new JsonData();
            s["serverName"] = name;
            s["serverCode"] = code;
            s["serverUrl"] = Url;
            s["isDefault"] = isDefault;
            s["isNew"] = isNew;
            return s;
        }
    }
}
