// Stand-in for the game's backend server: the data set (data.json) and the in-memory state (users, tokens, plays, billing).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandInServer
{
    public class User
    {
        public JsonObject D;
        public string Password;
        public bool Activated, Teacher;
        public int Coins, GameCoins, RoleInUse;
        public DateTime VipUntil;
        public HashSet<int> Roles = new HashSet<int>(), Collects = new HashSet<int>();
        public HashSet<int> ReadNotices = new HashSet<int>(), SeenNoticeTypes = new HashSet<int>(), Cleared = new HashSet<int>();
        // Passed songs: "<songId>", or "<examLevelId>:<songId>" for a song passed in an exam level.
        public HashSet<string> HomeworkDone = new HashSet<string>(), Passed = new HashSet<string>();
        public List<JsonObject> Certificates = new List<JsonObject>();

        public string Account { get { return (string)D["account"]; } }
        public string Name { get { return (string)D["name"]; } }
        public string Org { get { return Str(D, "organizationId"); } }
        public bool Vip { get { return VipUntil > DateTime.Now; } }
        public int VipDays { get { return Vip ? (int)Math.Ceiling((VipUntil - DateTime.Now).TotalDays) : 0; } }

        public static string Str(JsonObject o, string key)
        {
            return o[key] == null ? "" : o[key].ToString();
        }

        // A data set field, or the fallback when it has none (VIP state, special, song state and mode flags).
        public static int Int(JsonObject o, string key, int fallback)
        {
            return o[key] == null ? fallback : (int)o[key];
        }
    }

    public class Session
    {
        public string Token, Account, Device, State = "1";
        public bool ForActivation;
        // Levels whose song list the client cached under that level id (getSongInfo, type 1), and
        // courses whose grades it cached (gradeQuery): only those may be named in an award.
        public HashSet<int> Levels = new HashSet<int>(), GradeCourses = new HashSet<int>();
    }

    // One play: a study (saveStudyRecord), a mission round (getgameRecordInfo) or a homework practice.
    public class Play
    {
        public int Id, SongId, StudyType, UpLevelId, GameNum, Speed, Score, Total, Miss, Combo;
        public string Kind, Account, SongToken, ClassNumber;
        public bool Paid, Charged, Ended, Met;
        public DateTime Start, End;
    }

    public static class Store
    {
        public static readonly object Gate = new object();
        public static JsonObject Data;
        public static string Root;
        public static int Port;
        public static string ApkVersion;
        public static int Fee;
        public static Dictionary<string, User> Users = new Dictionary<string, User>();
        public static Dictionary<string, Session> Sessions = new Dictionary<string, Session>();
        public static Dictionary<int, JsonObject> Songs = new Dictionary<int, JsonObject>();
        public static List<Play> Plays = new List<Play>();
        public static Dictionary<string, string> SmsCodes = new Dictionary<string, string>();
        static int nextId = 1;
        static readonly Random random = new Random();

        public static void Load(string root)
        {
            Root = root;
            Data = JsonNode.Parse(File.ReadAllText(Path.Combine(root, "data.json"))).AsObject();
            Fee = (int)Data["feePerStudy"];
            foreach (JsonNode s in Data["songs"].AsArray())
            {
                Songs[(int)s["songId"]] = s.AsObject();
            }
            foreach (JsonNode n in Data["users"].AsArray())
            {
                JsonObject d = n.AsObject();
                User u = AddUser(d, (string)d["password"], d["activated"] != null && (bool)d["activated"]);
                u.Teacher = d["teacher"] != null && (bool)d["teacher"];
                Fill(u.Roles, d["roles"]);
                Fill(u.ReadNotices, d["readNotices"]);
                Fill(u.SeenNoticeTypes, d["seenNoticeTypes"]);
                u.RoleInUse = d["role"] == null ? 1 : (int)d["role"];
                foreach (JsonNode r in List(d["records"]))
                {
                    Play p = Seed(u, "study", r);
                    p.SongId = (int)r["songId"];
                    p.StudyType = (int)r["studyType"];
                    p.UpLevelId = (int)r["upLevelId"];
                    if (SongPassed(p.Score, p.Total))
                    {
                        u.Passed.Add(PassKey(p.UpLevelId, p.SongId));
                    }
                }
                foreach (JsonNode r in List(d["missions"]))
                {
                    Play p = Seed(u, "mission", r);
                    p.GameNum = (int)r["gameNum"];
                    JsonObject m = Mission(p.GameNum);
                    p.SongId = (int)m["gameId"];
                    if (MissionPassed(m, p.Score, p.Total))
                    {
                        u.Cleared.Add(p.GameNum);
                    }
                }
            }
        }

        static IEnumerable<JsonNode> List(JsonNode n)
        {
            return n == null ? Enumerable.Empty<JsonNode>() : n.AsArray();
        }

        static void Fill(HashSet<int> set, JsonNode n)
        {
            foreach (JsonNode v in List(n))
            {
                set.Add((int)v);
            }
        }

        static Play Seed(User u, string kind, JsonNode r)
        {
            Play p = NewPlay(kind, u.Account);
            p.Score = (int)r["score"];
            p.Total = (int)r["total"];
            p.Miss = r["miss"] == null ? p.Total - p.Score : (int)r["miss"];
            p.Combo = r["combo"] == null ? 0 : (int)r["combo"];
            p.Start = DateTime.ParseExact((string)r["time"], "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
            p.End = p.Start.AddMinutes(2);
            p.Ended = true;
            return p;
        }

        public static User AddUser(JsonObject d, string password, bool activated)
        {
            User u = new User { D = d, Password = password, Activated = activated, RoleInUse = 1 };
            Users[u.Account] = u;
            return u;
        }

        public static string Url(string rel)
        {
            return "http://127.0.0.1:" + Port + "/download/" + rel;
        }

        public static string NewToken()
        {
            return Guid.NewGuid().ToString("N");
        }

        public static string SmsCode(string phone)
        {
            string code = random.Next(1000, 10000).ToString();
            SmsCodes[phone] = code;
            return code;
        }

        public static Play NewPlay(string kind, string account)
        {
            Play p = new Play { Id = nextId++, Kind = kind, Account = account, Start = DateTime.Now };
            Plays.Add(p);
            return p;
        }

        public static Play FindPlay(string id, string account, string kind)
        {
            int n;
            int.TryParse(id, out n);
            return Plays.FirstOrDefault(p => p.Id == n && p.Account == account && p.Kind == kind);
        }

        // Billing: VIP plays free (2); otherwise a play needs the fee in practice coins (1), else 0.
        public static int FeeState(User u)
        {
            return u.Vip ? 2 : (u.Coins >= Fee ? 1 : 0);
        }

        public static void Charge(User u, Play p)
        {
            if (p.Paid && !p.Charged)
            {
                u.Coins = Math.Max(0, u.Coins - Fee);
                p.Charged = true;
            }
        }

        // A song is passed with more than 60 % of its notes hit (the client's one-star line).
        public static bool SongPassed(int score, int total)
        {
            return total > 0 && score * 10 > total * 6;
        }

        public static bool MissionPassed(JsonObject m, int score, int total)
        {
            return total > 0 && score * 100 >= (int)m["passPercent"] * total;
        }

        public static JsonObject Mission(int gameNum)
        {
            return Data["missions"].AsArray().Select(n => n.AsObject()).FirstOrDefault(m => (int)m["gameNum"] == gameNum);
        }

        public static string SongName(int songId)
        {
            return Songs.ContainsKey(songId) ? (string)Songs[songId]["songName"] : songId.ToString();
        }

        public static int HomeLevel(int songId)
        {
            return Songs.ContainsKey(songId) ? (int)Songs[songId]["level"] : 0;
        }

        public static bool IsExamLevel(int levelId)
        {
            return Data["exams"].AsObject().Any(c => c.Value.AsArray().Any(g => (int)g["base"]["examLevelId"] == levelId || (int)g["song"]["examLevelId"] == levelId));
        }

        // An exam level counts only the passes made in it.
        public static string PassKey(int levelId, int songId)
        {
            return IsExamLevel(levelId) ? levelId + ":" + songId : songId.ToString();
        }

        public static List<int> Level(int levelId)
        {
            JsonNode n = Data["levels"][levelId.ToString()];
            return n == null ? new List<int>() : n.AsArray().Select(v => (int)v).ToList();
        }

        // Notes a song's chart holds: one per 'x' in each drum's step pattern, every bar.
        public static int NoteCount(int songId)
        {
            if (!Songs.ContainsKey(songId))
            {
                return 0;
            }
            JsonObject s = Songs[songId];
            return (int)s["bars"] * s["pattern"].AsObject().Sum(kv => ((string)kv.Value).Count(c => c == 'x'));
        }

        // The best score each user has on one song (study plays) or one mission, highest first.
        public static List<KeyValuePair<User, int>> Best(Func<Play, bool> which, string org)
        {
            return Plays.Where(p => p.Ended && which(p) && Users.ContainsKey(p.Account))
                .GroupBy(p => p.Account)
                .Select(g => new KeyValuePair<User, int>(Users[g.Key], g.Max(p => p.Score)))
                .Where(kv => org == null || kv.Key.Org == org)
                .OrderByDescending(kv => kv.Value).ToList();
        }

        public static IEnumerable<Play> Ended(User u, string kind)
        {
            return Plays.Where(p => p.Ended && p.Account == u.Account && p.Kind == kind);
        }
    }
}
