// Stand-in for the game's backend server: start-up, the HTTP server (endpoints, /download/ files) and the console.
//
// TEST-ONLY: POST /stand-in/credit (form fields account, coins, gameCoins, vipDays; loopback only) adds practice
// coins, game coins and VIP days to an account. It exists only in this stand-in, so that tests can pass the billing
// check (every account starts with no coins and no VIP). The real backend has no such endpoint.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Unicode;
using System.Threading;
using System.Threading.Tasks;

namespace StandInServer
{
    public static class Program
    {
        public static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.Create(UnicodeRanges.All) };
        // Polled too often to log.
        static readonly string[] quiet = { "androidHeartBeat/heartBeat", "androidCourse/getClassRoomInfo" };

        public static int Main(string[] args)
        {
            int port = 8089, socketPort = 9999;
            string apkVersion = "1.0.0";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[i + 1]); break;
                    case "--socket-port": socketPort = int.Parse(args[i + 1]); break;
                    case "--apk-version": apkVersion = args[i + 1]; break;
                    default:
                        Console.Error.WriteLine("usage: Server [--port N] [--socket-port N] [--apk-version X]");
                        return 2;
                }
            }
            string data = FindData();
            Store.Load(data);
            Store.ApkVersion = apkVersion;

            Start(port, socketPort);
            Console.WriteLine("stand-in server: http://127.0.0.1:" + port + "/ (data " + data + "), classroom 127.0.0.1:" + socketPort + ", apkVersion " + apkVersion);
            Console.WriteLine(Classroom.Help);

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                lock (Store.Gate)
                {
                    Classroom.Command(line.Trim());
                }
            }
            // stdin closed (started in the background): keep serving.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        // Serves HTTP and the classroom on background threads (tests start it in-process after Store.Load).
        public static void Start(int port, int socketPort)
        {
            // The addresses the replies name (Store.Url) point at this server.
            Store.Port = port;
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://127.0.0.1:" + port + "/");
            http.Start();
            Classroom.Start(socketPort);
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext c = http.GetContext();
                    Task.Run(() => Serve(c));
                }
            }) { IsBackground = true }.Start();
        }

        // The folder holding data.json: next to the sources, found upward from the program or the current directory.
        public static string FindData()
        {
            foreach (string start in new[] { AppContext.BaseDirectory, Directory.GetCurrentDirectory() })
            {
                for (DirectoryInfo d = new DirectoryInfo(start); d != null; d = d.Parent)
                {
                    foreach (string dir in new[] { d.FullName, Path.Combine(d.FullName, "stubs", "Server") })
                    {
                        if (File.Exists(Path.Combine(dir, "data.json")) && File.Exists(Path.Combine(dir, "Server.csproj")))
                        {
                            return dir;
                        }
                    }
                }
            }
            return null;
        }

        static Form ReadForm(HttpListenerRequest req)
        {
            Form f = new Form();
            string body;
            using (StreamReader r = new StreamReader(req.InputStream, Encoding.UTF8))
            {
                body = r.ReadToEnd();
            }
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                f.V[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
            return f;
        }

        static void Serve(HttpListenerContext c)
        {
            HttpListenerResponse res = c.Response;
            // One request a connection, so that no client reuses a connection the listener has dropped.
            res.KeepAlive = false;
            try
            {
                string path = c.Request.Url.AbsolutePath;
                byte[] body = null;
                string type = "application/json; charset=utf-8";
                if (path.StartsWith("/download/"))
                {
                    string files = Path.GetFullPath(Path.Combine(Store.Root, "files")) + Path.DirectorySeparatorChar;
                    string file = Path.GetFullPath(Path.Combine(files, Uri.UnescapeDataString(path.Substring(10))));
                    if (file.StartsWith(files) && File.Exists(file))
                    {
                        body = File.ReadAllBytes(file);
                        type = "application/octet-stream";
                    }
                }
                else if (path.StartsWith("/magicservice/") && path.EndsWith(".htmls"))
                {
                    string name = path.Substring(14, path.Length - 20);
                    Form f = ReadForm(c.Request);
                    JsonObject reply;
                    lock (Store.Gate)
                    {
                        try
                        {
                            reply = Api.Handle(name, f);
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            reply = Api.Fail("500", e.Message);
                        }
                        if (reply != null && !quiet.Contains(name))
                        {
                            Console.WriteLine("[http] " + name + " " + string.Join("&", f.V.Select(kv => kv.Key + "=" + kv.Value)) + " -> " + reply.ToJsonString(Json));
                        }
                    }
                    body = reply == null ? null : Encoding.UTF8.GetBytes(reply.ToJsonString(Json));
                }
                else if (path == "/stand-in/credit" && c.Request.HttpMethod == "POST" && IPAddress.IsLoopback(c.Request.RemoteEndPoint.Address))
                {
                    body = Encoding.UTF8.GetBytes(Credit(ReadForm(c.Request)).ToJsonString(Json));
                }
                if (body == null)
                {
                    res.StatusCode = 404;
                    Console.WriteLine("[http] 404 " + c.Request.HttpMethod + " " + path);
                }
                else
                {
                    res.ContentType = type;
                    res.ContentLength64 = body.Length;
                    res.OutputStream.Write(body, 0, body.Length);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[http] " + e.Message);
            }
            res.Close();
        }

        // TEST-ONLY (see the top of this file).
        static JsonObject Credit(Form f)
        {
            lock (Store.Gate)
            {
                User u;
                if (!Store.Users.TryGetValue(f.S("account"), out u))
                {
                    return Api.Fail("400", "no such account");
                }
                u.Coins += f.I("coins");
                u.GameCoins += f.I("gameCoins");
                if (f.I("vipDays") > 0)
                {
                    u.VipUntil = (u.Vip ? u.VipUntil : DateTime.Now).AddDays(f.I("vipDays"));
                }
                Console.WriteLine("[credit] " + u.Account + ": practiceCoin " + u.Coins + ", gameCoin " + u.GameCoins + ", VIP days " + u.VipDays);
                return Api.Ok(new JsonObject { ["practiceCoin"] = u.Coins, ["gameCoin"] = u.GameCoins, ["vipResidueTime"] = u.VipDays });
            }
        }
    }
}
