// Stand-in for the game's server: the HTTP side. Listens on 127.0.0.1, checks the signature that the
// client computes (GsGameNet.cs: the form values in sorted key order + API_KEY, MD5; trimmed for player
// actions), checks the session (uid + auth) and routes POST /api/game/<action> to the actions that the
// Register* methods of the other files add by name. Replies are {"errorno","msg","data"}.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LitJson;

namespace GameServerStub
{
    /// <summary>A refusal: answered as errorno Code with the message as msg.</summary>
    public class GameError : Exception
    {
        public int Code;

        public GameError(string msg, int code = 1) : base(msg)
        {
            Code = code;
        }
    }

    public partial class GameServer
    {
        // The client's placeholder keys (GsGameNet.cs:21-22).
        public const string U_KEY = "YOUR_U_KEY";
        public const string API_KEY = "YOUR_API_KEY";

        /// <summary>Config: version flow, untrimmed sign, no session. Login: trimmed sign, no session. Player: trimmed sign and a session.</summary>
        public enum Kind { Config, Login, Player }

        public delegate JsonData Handler(Dictionary<string, string> form, Player p);

        class Route
        {
            public Kind Kind;
            public Handler Handler;
        }

        readonly Dictionary<string, Route> routes = new Dictionary<string, Route>();
        readonly object gate = new object();
        HttpListener listener;

        /// <summary>The client version that getversion answers (the engine stand-in's Application.version is "1.0").</summary>
        public string ClientVersion = "1.0";
        /// <summary>isMust in the getversion reply.</summary>
        public bool MustUpdate;
        /// <summary>One line per request when set.</summary>
        public TextWriter Log;

        public int Port { get; private set; }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/api/game/"; }
        }

        /// <summary>Reads the tables from resourcesDir (default: Resources beside the binaries) and registers every action.</summary>
        public GameServer(string resourcesDir = null)
        {
            LoadTables(resourcesDir ?? Path.Combine(AppContext.BaseDirectory, "Resources"));
            // Each area file adds its actions in a method named Register<Area>.
            foreach (MethodInfo m in typeof(GameServer).GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                if (m.Name.StartsWith("Register") && m.GetParameters().Length == 0)
                {
                    m.Invoke(this, null);
                }
            }
        }

        /// <summary>Adds an action by name.</summary>
        public void On(string action, Kind kind, Handler handler)
        {
            routes[action] = new Route { Kind = kind, Handler = handler };
        }

        /// <summary>Starts listening; port 0 picks a free one.</summary>
        public void Start(int port = 0)
        {
            for (int attempt = 0; ; attempt++)
            {
                Port = port != 0 ? port : FreePort();
                listener = new HttpListener();
                listener.Prefixes.Add("http://127.0.0.1:" + Port + "/");
                try
                {
                    listener.Start();
                    break;
                }
                catch (HttpListenerException) when (port == 0 && attempt < 5)
                {
                    listener.Close();
                }
            }
            HttpListener mine = listener;
            new Thread(() => Run(mine)) { IsBackground = true, Name = "GameServer" }.Start();
        }

        public void Stop()
        {
            if (listener != null)
            {
                listener.Close();
                listener = null;
            }
        }

        static int FreePort()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        void Run(HttpListener l)
        {
            while (l.IsListening)
            {
                HttpListenerContext ctx;
                try
                {
                    ctx = l.GetContext();
                }
                catch (Exception)
                {
                    break;
                }
                try
                {
                    Serve(ctx);
                }
                catch (Exception e)
                {
                    if (Log != null) Log.WriteLine("request failed: " + e.Message);
                }
            }
        }

        void Serve(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            byte[] body;
            if (!path.StartsWith("/api/game/"))
            {
                ctx.Response.StatusCode = 404;
                body = Encoding.UTF8.GetBytes("not found");
            }
            else
            {
                string text;
                using (StreamReader r = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
                {
                    text = r.ReadToEnd();
                }
                string action = path.Substring("/api/game/".Length);
                JsonData reply;
                lock (gate)
                {
                    reply = Dispatch(action, ParseForm(text));
                }
                ctx.Response.ContentType = "application/json; charset=utf-8";
                body = Encoding.UTF8.GetBytes(reply.ToJson());
            }
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        /// <summary>Answers one request: the reply envelope, computed from the form and the state.</summary>
        public JsonData Dispatch(string action, Dictionary<string, string> form)
        {
            JsonData reply;
            try
            {
                Route route;
                if (!routes.TryGetValue(action, out route))
                {
                    throw new GameError("未知的请求：" + action, 404);
                }
                if (Get(form, "ukey") != U_KEY || !SignOk(form, route.Kind != Kind.Config))
                {
                    throw new GameError("签名错误", 2);
                }
                Player p = null;
                if (route.Kind == Kind.Player)
                {
                    p = PlayerByUid(Get(form, "uid"));
                    if (p == null || p.Auth.Length == 0 || p.Auth != Get(form, "auth"))
                    {
                        throw new GameError("登录已失效，请重新登录", 3);
                    }
                }
                JsonData result = route.Handler(form, p);
                if (p != null)
                {
                    ActionDone(action, p);
                }
                // A handler that needs members beside data (meizilist, maillist) returns the whole reply.
                reply = result != null && result.IsObject && result.ContainsKey("errorno") ? result : Ok(result);
            }
            catch (GameError e)
            {
                reply = new JsonData();
                reply["errorno"] = e.Code;
                reply["msg"] = e.Message;
            }
            catch (Exception e)
            {
                reply = new JsonData();
                reply["errorno"] = 500;
                reply["msg"] = "服务器错误：" + e.Message;
                if (Log != null) Log.WriteLine(e);
            }
            if (Log != null) Log.WriteLine(action + " uid=" + Get(form, "uid") + " -> " + (int)reply["errorno"] + " " + (string)reply["msg"]);
            return reply;
        }

        /// <summary>After a player action that succeeded (ActionsPort.cs counts the daily tasks).</summary>
        partial void ActionDone(string action, Player p);

        /// <summary>The success envelope around data ({} when null).</summary>
        public static JsonData Ok(JsonData data)
        {
            JsonData reply = new JsonData();
            reply["errorno"] = 0;
            reply["msg"] = "";
            reply["data"] = data ?? Obj();
            return reply;
        }

        public static JsonData Obj()
        {
            JsonData j = new JsonData();
            j.SetJsonType(JsonType.Object);
            return j;
        }

        public static JsonData Arr()
        {
            JsonData j = new JsonData();
            j.SetJsonType(JsonType.Array);
            return j;
        }

        /// <summary>A form value, or "" when absent.</summary>
        public static string Get(Dictionary<string, string> form, string key)
        {
            string v;
            return form.TryGetValue(key, out v) ? v : "";
        }

        /// <summary>A required form value; its absence is refused.</summary>
        public static string Field(Dictionary<string, string> form, string key)
        {
            string v;
            if (!form.TryGetValue(key, out v))
            {
                throw new GameError("缺少参数：" + key);
            }
            return v;
        }

        public static int IntField(Dictionary<string, string> form, string key)
        {
            int v;
            if (!int.TryParse(Field(form, key), out v))
            {
                throw new GameError("参数错误：" + key);
            }
            return v;
        }

        /// <summary>GsGameNet's rule: values in sorted key order (List.Sort, as the client), then API_KEY; trimmed for GetGameData.</summary>
        public static bool SignOk(Dictionary<string, string> form, bool trim)
        {
            string sign;
            if (!form.TryGetValue("sign", out sign))
            {
                return false;
            }
            List<string> keys = new List<string>(form.Keys);
            keys.Remove("sign");
            keys.Sort();
            StringBuilder sb = new StringBuilder();
            foreach (string k in keys)
            {
                sb.Append(form[k]);
            }
            sb.Append(API_KEY);
            return Md5(trim ? sb.ToString().Trim() : sb.ToString()) == sign;
        }

        public static string Md5(string s)
        {
            return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
        }

        static Dictionary<string, string> ParseForm(string body)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&'))
            {
                if (pair.Length == 0) continue;
                int eq = pair.IndexOf('=');
                string k = eq < 0 ? pair : pair.Substring(0, eq);
                string v = eq < 0 ? "" : pair.Substring(eq + 1);
                form[Uri.UnescapeDataString(k.Replace('+', ' '))] = Uri.UnescapeDataString(v.Replace('+', ' '));
            }
            return form;
        }

        /// <summary>dotnet run --project stubs/GameServer -- [--port N] [--version V] [--must] [--guide-done] [--account NAME:PASSWORD]...</summary>
        public static int Main(string[] args)
        {
            GameServer server = new GameServer();
            int port = 0;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port":
                        port = int.Parse(args[++i]);
                        break;
                    case "--version":
                        server.ClientVersion = args[++i];
                        break;
                    case "--must":
                        server.MustUpdate = true;
                        break;
                    case "--guide-done":
                        server.NewPlayersGuideDone = true;
                        break;
                    case "--account":
                        string[] a = args[++i].Split(':', 2);
                        server.AddAccount(a[0], a.Length > 1 ? a[1] : null);
                        break;
                    default:
                        Console.Error.WriteLine("usage: GameServer [--port N] [--version V] [--must] [--guide-done] [--account NAME:PASSWORD]");
                        return 2;
                }
            }
            server.Log = Console.Out;
            server.Start(port);
            Console.WriteLine("listening on " + server.Url);
            ManualResetEvent done = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                done.Set();
            };
            done.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
