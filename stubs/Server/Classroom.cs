// Stand-in for the game's backend server: the classroom TCP server (the teacher's side, driven from the console).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace StandInServer
{
    public class Round
    {
        public int SongId, Total, TeacherScore;
        public string SongName;
        public DateTime Start, End;
        public bool Ended;
        public Dictionary<string, KeyValuePair<string, int>> Scores = new Dictionary<string, KeyValuePair<string, int>>();
    }

    public class ClassSession
    {
        public string ClassNumber;
        public DateTime Start;
        public HashSet<string> Accounts = new HashSet<string>();
        public Dictionary<string, KeyValuePair<string, string>> Students = new Dictionary<string, KeyValuePair<string, string>>();
        public List<Round> Rounds = new List<Round>();
    }

    public static class Classroom
    {
        class Client
        {
            public TcpClient Tcp;
            public Stream S;
            public string Token = "", Name = "", Account = "", ClassNumber = "";
            public bool Refused;
        }

        // DES-CBC, key = IV = UTF-8 of the client's FileTool.key, PKCS7, uppercase hex.
        const string Key = "CHANGEME";
        static readonly List<Client> clients = new List<Client>();
        static readonly List<ClassSession> sessions = new List<ClassSession>();
        static ClassSession current;
        static Round round;
        static int songIndex, abIndex;
        static DateTime startAt, pauseAt;
        static double pausedMs;
        static bool paused;
        public static HashSet<string> Kicked = new HashSet<string>(), InviteAnswered = new HashSet<string>();
        public static JsonObject Invite;

        public static string Encrypt(string text)
        {
            using (DES des = DES.Create())
            {
                des.Key = Encoding.UTF8.GetBytes(Key);
                return Convert.ToHexString(des.EncryptCbc(Encoding.UTF8.GetBytes(text), des.Key, PaddingMode.PKCS7));
            }
        }

        public static string Decrypt(string hex)
        {
            using (DES des = DES.Create())
            {
                des.Key = Encoding.UTF8.GetBytes(Key);
                return Encoding.UTF8.GetString(des.DecryptCbc(Convert.FromHexString(hex), des.Key, PaddingMode.PKCS7));
            }
        }

        public static IEnumerable<ClassSession> SessionsOf(string account)
        {
            return sessions.Where(s => s.Accounts.Contains(account)).OrderByDescending(s => s.Start);
        }

        public static int RoundsOf(string account)
        {
            return sessions.Sum(s => s.Rounds.Count(r => r.Ended && r.Scores.ContainsKey(account)));
        }

        public static void Start(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    Client c = new Client { Tcp = listener.AcceptTcpClient() };
                    c.S = c.Tcp.GetStream();
                    new Thread(() => Read(c)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        static void Read(Client c)
        {
            lock (Store.Gate)
            {
                clients.Add(c);
                Console.WriteLine("[class] connection from " + c.Tcp.Client.RemoteEndPoint);
            }
            try
            {
                byte[] head = new byte[4];
                while (Fill(c.S, head))
                {
                    byte[] body = new byte[BitConverter.ToInt32(head, 0)];
                    if (!Fill(c.S, body))
                    {
                        break;
                    }
                    JsonNode msg = JsonNode.Parse(Encoding.UTF8.GetString(body));
                    int type = (int)msg["type"];
                    string info = Decrypt((string)msg["info"]);
                    lock (Store.Gate)
                    {
                        Console.WriteLine("[class] received type " + type + ": " + info);
                        Receive(c, type, info);
                    }
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[class] " + e.Message);
            }
            lock (Store.Gate)
            {
                clients.Remove(c);
                Console.WriteLine("[class] " + (c.Account == "" ? "connection" : c.Account) + " left");
                if (c.Account != "")
                {
                    SendStudents();
                }
            }
            c.Tcp.Close();
        }

        static bool Fill(Stream s, byte[] buffer)
        {
            int got = 0;
            while (got < buffer.Length)
            {
                int n = s.Read(buffer, got, buffer.Length - got);
                if (n <= 0)
                {
                    return false;
                }
                got += n;
            }
            return true;
        }

        static void Receive(Client c, int type, string info)
        {
            JsonNode p = JsonNode.Parse(info);
            if (type == 2)
            {
                // socketClassInfo: a student joins the class.
                c.Token = (string)p["token"] ?? "";
                c.Name = (string)p["name"] ?? "";
                c.ClassNumber = (string)p["classNumber"] ?? "";
                Session s;
                c.Account = Store.Sessions.TryGetValue(c.Token, out s) ? s.Account : c.Token;
                if (Refuse(c))
                {
                    return;
                }
                if (current == null || current.ClassNumber != c.ClassNumber)
                {
                    current = new ClassSession { ClassNumber = c.ClassNumber, Start = DateTime.Now };
                    sessions.Add(current);
                    if (round != null && !round.Ended)
                    {
                        current.Rounds.Add(round);
                    }
                }
                current.Accounts.Add(c.Account);
                current.Students[c.Account] = new KeyValuePair<string, string>(c.Name, c.Token);
                SendStudents();
            }
            else if (type == 4)
            {
                Console.WriteLine("[class] " + c.Name + " is ready (" + clients.Count(x => x.Account != "") + " in class)");
            }
            else if (type == 1 && round != null && !round.Ended)
            {
                round.Scores[c.Account] = new KeyValuePair<string, int>(c.Name, (int)p["score"]);
            }
        }

        // Billing: an account that fails the HTTP endpoints' fee rule (Store.FeeState) is refused when it joins
        // and when a round's song is sent: kickOutClass with payload 2 (TipStyle.noCoin).
        static bool Refuse(Client c)
        {
            User u;
            if (Store.Users.TryGetValue(c.Account, out u) && Store.FeeState(u) != 0)
            {
                return false;
            }
            Send(c, 8, "2");
            c.Refused = true;
            Console.WriteLine("[class] refused " + c.Account + " (no coins, no VIP): kickOutClass 2");
            return true;
        }

        static void Send(Client c, int type, string payload)
        {
            byte[] body = Encoding.UTF8.GetBytes(new JsonObject { ["type"] = type, ["info"] = Encrypt(payload) }.ToJsonString());
            try
            {
                c.S.Write(BitConverter.GetBytes(body.Length), 0, 4);
                c.S.Write(body, 0, body.Length);
            }
            catch (Exception e)
            {
                Console.WriteLine("[class] send to " + c.Name + " failed: " + e.Message);
            }
        }

        static IEnumerable<Client> Students()
        {
            return clients.Where(c => c.Account != "" && !c.Refused).ToList();
        }

        static void SendAll(int type, Func<Client, string> payload)
        {
            foreach (Client c in Students())
            {
                Send(c, type, payload(c));
            }
            Console.WriteLine("[class] sent type " + type + " to " + Students().Count() + " student(s)");
        }

        static void SendStudents()
        {
            if (current == null)
            {
                Console.WriteLine("[class] no student has joined yet");
                return;
            }
            JsonArray list = new JsonArray(current.Students.Select(kv => (JsonNode)new JsonObject
            {
                ["classNumber"] = current.ClassNumber, ["name"] = kv.Value.Key, ["account"] = kv.Key,
                ["state"] = clients.Any(c => c.Account == kv.Key) ? 1 : 2, ["token"] = kv.Value.Value
            }).ToArray());
            Console.WriteLine("[class] students: " + list.ToJsonString(Program.Json));
            string text = list.ToJsonString();
            SendAll(1, c => text);
        }

        static JsonObject ClassData()
        {
            string number = current != null ? current.ClassNumber : "";
            JsonArray classes = Store.Data["classes"].AsArray();
            return (classes.FirstOrDefault(c => (string)c["classNumber"] == number) ?? classes[0]).AsObject();
        }

        public static string Help =
            "teacher commands: students | song <songId> <mode 2|3|4> [speed] [bars 0|1] | start | pause | continue | ab <startBar> <endBar> | abend\n" +
            "  | end [teacherScore] | endclass | kick [account] | invite | elsewhere <account> | help";

        public static void Command(string line)
        {
            string[] a = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0)
            {
                return;
            }
            int n;
            Func<int, int, int> arg = (i, fallback) => a.Length > i && int.TryParse(a[i], out n) ? n : fallback;
            string number = current != null ? current.ClassNumber : (string)ClassData()["classNumber"];
            switch (a[0])
            {
                case "students":
                    SendStudents();
                    break;
                case "song":
                    int songId = arg(1, 0);
                    if (!Store.Songs.ContainsKey(songId))
                    {
                        Console.WriteLine("unknown song; songs: " + string.Join(", ", Store.Songs.Keys));
                        break;
                    }
                    round = new Round { SongId = songId, SongName = Store.SongName(songId), Total = Store.NoteCount(songId), Start = DateTime.Now };
                    if (current != null)
                    {
                        current.Rounds.Add(round);
                    }
                    string song = new JsonObject
                    {
                        ["index"] = ++songIndex, ["songId"] = songId, ["songName"] = round.SongName,
                        ["songSpeed"] = arg(3, (int)Store.Songs[songId]["bpm"]), ["studyType"] = arg(2, 2), ["isProfess"] = arg(4, 1)
                    }.ToJsonString();
                    foreach (Client c in Students())
                    {
                        Refuse(c);
                    }
                    SendAll(3, c => song);
                    break;
                case "start":
                    startAt = DateTime.Now;
                    pausedMs = 0;
                    paused = false;
                    SendAll(4, c => "");
                    break;
                case "pause":
                    pauseAt = DateTime.Now;
                    paused = true;
                    SendAll(13, c => "");
                    break;
                case "continue":
                    if (paused)
                    {
                        pausedMs += (DateTime.Now - pauseAt).TotalMilliseconds;
                        paused = false;
                    }
                    string time = startAt == default(DateTime) ? "0" : ((long)((DateTime.Now - startAt).TotalMilliseconds - pausedMs)).ToString();
                    SendAll(14, c => new JsonObject { ["time"] = time, ["classNumber"] = c.ClassNumber, ["token"] = c.Token }.ToJsonString());
                    break;
                case "ab":
                    int send = ++abIndex;
                    SendAll(15, c => new JsonObject
                    {
                        ["startNumber"] = arg(1, 1), ["endNumber"] = arg(2, 2), ["sendNumber"] = send, ["classNumber"] = c.ClassNumber, ["token"] = c.Token
                    }.ToJsonString());
                    break;
                case "abend":
                    SendAll(16, c => "");
                    break;
                case "end":
                    End(arg(1, 0), number);
                    break;
                case "endclass":
                    SendAll(7, c => "");
                    current = null;
                    round = null;
                    Kicked.Clear();
                    break;
                case "kick":
                    foreach (Client c in Students().Where(c => a.Length < 2 || c.Account == a[1]))
                    {
                        Send(c, 8, "1");
                        Kicked.Add(c.Account);
                        Console.WriteLine("[class] kicked " + c.Account);
                    }
                    break;
                case "invite":
                    Invite = ClassData();
                    InviteAnswered.Clear();
                    Console.WriteLine("invitation to class " + (string)Invite["classNumber"] + " open (getClassRoomInfo)");
                    break;
                case "elsewhere":
                    foreach (Session s in Store.Sessions.Values.Where(s => a.Length > 1 && s.Account == a[1] && s.State == "1"))
                    {
                        s.State = "2";
                        Console.WriteLine("heartBeat now answers state 2 for " + s.Account);
                    }
                    break;
                case "help":
                    Console.WriteLine(Help);
                    break;
                default:
                    Console.WriteLine("unknown command; " + Help);
                    break;
            }
        }

        // endGame: every student's last uploaded score, then the teacher's row (type 1).
        static void End(int teacherScore, string number)
        {
            JsonObject cls = ClassData();
            string endTime = DateTime.Now.ToString("HH:mm:ss");
            JsonArray list = new JsonArray();
            if (current != null)
            {
                foreach (KeyValuePair<string, KeyValuePair<string, string>> kv in current.Students)
                {
                    int score = round != null && round.Scores.ContainsKey(kv.Key) ? round.Scores[kv.Key].Value : 0;
                    list.Add(new JsonObject
                    {
                        ["classNumber"] = number, ["name"] = kv.Value.Key, ["account"] = kv.Key, ["state"] = clients.Any(c => c.Account == kv.Key) ? 1 : 2,
                        ["score"] = score, ["type"] = 2, ["token"] = kv.Value.Value, ["endTime"] = endTime
                    });
                }
            }
            list.Add(new JsonObject
            {
                ["classNumber"] = number, ["name"] = (string)cls["teacherName"], ["account"] = "", ["state"] = 1, ["score"] = teacherScore,
                ["type"] = 1, ["token"] = (string)cls["teacherToken"], ["endTime"] = endTime
            });
            if (round != null)
            {
                round.Ended = true;
                round.End = DateTime.Now;
                round.TeacherScore = teacherScore;
            }
            Console.WriteLine("[class] scores: " + list.ToJsonString(Program.Json));
            string text = list.ToJsonString();
            SendAll(5, c => text);
        }
    }
}
