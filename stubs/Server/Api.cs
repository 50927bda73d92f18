// Stand-in for the game's backend server: the 53 "magicservice/<group>/<name>.htmls" endpoints, answered from the data set and the state.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace StandInServer
{
    public class Form
    {
        public Dictionary<string, string> V = new Dictionary<string, string>();

        public string S(string key)
        {
            string v;
            return V.TryGetValue(key, out v) ? v : "";
        }

        public int I(string key, int fallback = 0)
        {
            int v;
            return int.TryParse(S(key), out v) ? v : fallback;
        }
    }

    public static class Api
    {
        static readonly Dictionary<string, Func<Form, JsonObject>> open = new Dictionary<string, Func<Form, JsonObject>>();
        static readonly Dictionary<string, Func<Form, Session, User, JsonObject>> user = new Dictionary<string, Func<Form, Session, User, JsonObject>>();

        public static JsonObject Ok(JsonObject o = null)
        {
            o = o ?? new JsonObject();
            o["code"] = "200";
            o["message"] = "success";
            return o;
        }

        public static JsonObject Fail(string code, string message, JsonObject o = null)
        {
            o = o ?? new JsonObject();
            o["code"] = code;
            o["message"] = message;
            return o;
        }

        static JsonNode Clone(string key)
        {
            return Store.Data[key].DeepClone();
        }

        static IEnumerable<JsonObject> Rows(string key)
        {
            return Store.Data[key].AsArray().Select(n => n.AsObject());
        }

        // Null when the endpoint does not exist.
        public static JsonObject Handle(string name, Form f)
        {
            if (open.ContainsKey(name))
            {
                return open[name](f);
            }
            if (!user.ContainsKey(name))
            {
                return null;
            }
            string tokenKey = name == "androidHomework/checkWorkDetail" || name == "androidHomework/savePratice" ? "studentToken" : "token";
            Session s;
            if (!Store.Sessions.TryGetValue(f.S(tokenKey), out s) || s.ForActivation || s.State != "1")
            {
                return Fail("401", "token");
            }
            return user[name](f, s, Store.Users[s.Account]);
        }

        static JsonArray Page<T>(IEnumerable<T> all, Form f, int size, Func<T, JsonNode> map, JsonObject reply)
        {
            List<T> list = all.ToList();
            int pageSize = Math.Max(1, f.I("pageSize", size));
            int page = Math.Max(1, f.I("page", 1));
            reply["sumPage"] = (list.Count + pageSize - 1) / pageSize;
            reply["currentPage"] = page;
            return new JsonArray(list.Skip((page - 1) * pageSize).Take(pageSize).Select(map).ToArray());
        }

        static string Time(DateTime t)
        {
            return t.ToString("yyyy-MM-dd HH:mm");
        }

        static JsonObject UserInfo(User u, string token)
        {
            return new JsonObject
            {
                ["token"] = token, ["name"] = u.Name, ["englishName"] = User.Str(u.D, "englishName"), ["sex"] = User.Str(u.D, "sex"),
                ["englishSex"] = User.Str(u.D, "englishSex"), ["practiceCoin"] = u.Coins, ["gameCoin"] = u.GameCoins,
                ["avatarURL"] = Store.Url("role/" + u.RoleInUse + ".png"), ["phone"] = User.Str(u.D, "phone"),
                ["organization"] = User.Str(u.D, "organization"), ["organizationId"] = u.Org, ["city"] = User.Str(u.D, "city"),
                ["birthday"] = User.Str(u.D, "birthday"), ["vipState"] = u.Vip ? 1 : User.Int(u.D, "vipState", 0),
                ["vipTime"] = u.Vip ? u.VipUntil.ToString("yyyy-MM-dd") : User.Str(u.D, "vipTime"), ["vipResidueTime"] = u.VipDays,
                ["special"] = User.Int(u.D, "special", 0)
            };
        }

        static JsonObject Song(int songId, int upLevelId, User u)
        {
            JsonObject d = Store.Songs[songId];
            return new JsonObject
            {
                ["upLevelId"] = upLevelId, ["songId"] = songId, ["songName"] = Store.SongName(songId),
                ["isPass"] = u.Passed.Contains(Store.PassKey(upLevelId, songId)) ? "true" : "false", ["isCollect"] = u.Collects.Contains(songId) ? "true" : "false",
                ["videoModeState"] = User.Int(d, "videoModeState", 1), ["fruitModeState"] = User.Int(d, "fruitModeState", 1),
                ["professModeState"] = User.Int(d, "professModeState", 1), ["animalModeState"] = User.Int(d, "animalModeState", 1), ["songState"] = User.Int(d, "songState", 1)
            };
        }

        // A song list page; type 2 ("new") lists the newest songs first.
        static JsonObject Songs(IEnumerable<int> ids, Form f, User u, Func<int, int> upLevel)
        {
            List<int> list = ids.Where(Store.Songs.ContainsKey).ToList();
            if (f.I("type", 1) == 2)
            {
                list = list.OrderByDescending(id => id).ToList();
            }
            JsonObject r = new JsonObject();
            r["songInfo"] = Page(list, f, 10, id => Song(id, upLevel(id), u), r);
            return Ok(r);
        }

        // The exam grade holding an exam level: its course, the grade and "base" or "song".
        static bool Exam(int levelId, out int courseId, out JsonObject grade, out string side)
        {
            foreach (KeyValuePair<string, JsonNode> c in Store.Data["exams"].AsObject())
            {
                foreach (JsonNode g in c.Value.AsArray())
                {
                    foreach (string k in new[] { "base", "song" })
                    {
                        if ((int)g[k]["examLevelId"] == levelId)
                        {
                            courseId = int.Parse(c.Key);
                            grade = g.AsObject();
                            side = k;
                            return true;
                        }
                    }
                }
            }
            courseId = 0;
            grade = null;
            side = null;
            return false;
        }

        static bool LevelDone(User u, int levelId)
        {
            List<int> songs = Store.Level(levelId);
            return songs.Count > 0 && songs.All(id => u.Passed.Contains(Store.PassKey(levelId, id)));
        }

        static bool GradeDone(User u, JsonNode g)
        {
            return LevelDone(u, (int)g["base"]["examLevelId"]) && LevelDone(u, (int)g["song"]["examLevelId"]);
        }

        // Rank 1 + number of others ahead; percent = share of the others left behind.
        static void Rank(IEnumerable<User> users, User u, Func<User, int> value, JsonObject r, string rankKey, string percentKey)
        {
            List<User> list = users.ToList();
            int rank = 1 + list.Count(o => value(o) > value(u));
            r[rankKey] = rank;
            if (percentKey != null)
            {
                r[percentKey] = (list.Count <= 1 ? 100 : (list.Count - rank) * 100 / (list.Count - 1)) + "%";
            }
        }

        static IEnumerable<User> Students()
        {
            return Store.Users.Values.Where(u => !u.Teacher);
        }

        static Api()
        {
            // ---- start-up, login, registration, device activation ----
            open["androidNotice/apkVersionInfo"] = f => Ok(new JsonObject { ["apkVersion"] = Store.ApkVersion, ["noticeContent"] = Clone("apkNotice") });
            open["android/login"] = f =>
            {
                User u;
                if (!Store.Users.TryGetValue(f.S("userAccount"), out u) || u.Password != f.S("passWord"))
                {
                    return Fail("400", "8");
                }
                if (u.Teacher)
                {
                    return Fail("400", "6");
                }
                Session s = new Session { Token = Store.NewToken(), Account = u.Account, Device = f.S("deviceUniqueIdentifier") };
                if (!u.Activated)
                {
                    s.ForActivation = true;
                    Store.Sessions[s.Token] = s;
                    return Fail("400", "1", new JsonObject { ["studentInfo"] = new JsonObject { ["name"] = u.Name, ["username"] = u.Account, ["token"] = s.Token } });
                }
                foreach (Session old in Store.Sessions.Values.Where(o => o.Account == u.Account && !o.ForActivation).ToList())
                {
                    // A login from another device pushes the old one out; the same device keeps its token (the client
                    // files its "don't remind" marks under it) in a new session.
                    if (old.Device == s.Device)
                    {
                        s.Token = old.Token;
                    }
                    else if (old.State == "1")
                    {
                        old.State = "2";
                    }
                }
                Store.Sessions[s.Token] = s;
                return Ok(new JsonObject { ["userInfo"] = UserInfo(u, s.Token) });
            };
            user["android/loginOut"] = (f, s, u) =>
            {
                s.State = "4";
                return Ok(new JsonObject { ["loginOutInfo"] = new JsonObject { ["state"] = 1 } });
            };
            open["android/code"] = f =>
            {
                Console.WriteLine("SMS code for " + f.S("phone") + ": " + Store.SmsCode(f.S("phone")));
                return Ok();
            };
            open["android/registerUser"] = f =>
            {
                string phone = f.S("phone"), code;
                if (Store.Users.ContainsKey(phone))
                {
                    return Fail("402", "phone registered");
                }
                if (!Store.SmsCodes.TryGetValue(phone, out code) || code != f.S("number"))
                {
                    return Fail("400", "2");
                }
                Store.SmsCodes.Remove(phone);
                JsonObject d = new JsonObject
                {
                    ["account"] = phone, ["name"] = f.S("name"), ["phone"] = phone, ["organization"] = "魔方鼓校", ["organizationId"] = "1",
                    ["joinTime"] = DateTime.Now.ToString("yyyy-MM-dd")
                };
                // Registered on this device, so the account is activated for it.
                User u = Store.AddUser(d, f.S("password"), true);
                u.Roles.Add(1);
                Console.WriteLine("registered " + phone + " (" + u.Name + ")");
                return Ok();
            };
            open["android/getDeviceType"] = f => f.S("deviceUniqueIdentifier") == "" ? Fail("400", "2") : Ok();
            open["android/saveDevice"] = f =>
            {
                Session s;
                if (!Store.Sessions.TryGetValue(f.S("token"), out s) || !s.ForActivation)
                {
                    return Fail("400", "success");
                }
                Store.Users[s.Account].Activated = true;
                Store.Sessions.Remove(s.Token);
                Console.WriteLine("activated " + s.Account + " on device " + f.S("deviceUniqueIdentifier"));
                return Ok();
            };

            // ---- course tree and songs ----
            user["androidCourse/getClassType"] = (f, s, u) => Ok(new JsonObject { ["classTypeInfo"] = Clone("classTypes") });
            user["androidCourse/getCourseInfo"] = (f, s, u) =>
            {
                JsonNode n = Store.Data["courses"][f.I("classTypeId").ToString()];
                return Ok(new JsonObject { ["courseInfo"] = n == null ? new JsonArray() : n.DeepClone() });
            };
            open["androidCourse/getExamInfo"] = f =>
            {
                JsonArray grades = (Store.Data["exams"][f.I("courseId").ToString()] ?? new JsonArray()).AsArray();
                JsonArray types = new JsonArray();
                int typeId = 1;
                foreach (string[] t in new[] { new[] { "base", "基本功" }, new[] { "song", "曲目练习" } })
                {
                    JsonArray levels = new JsonArray(grades.Select(g => (JsonNode)new JsonObject
                    {
                        ["examLevelId"] = (int)g[t[0]]["examLevelId"], ["examLevelName"] = (string)g[t[0]]["examLevelName"]
                    }).ToArray());
                    types.Add(new JsonObject { ["examTypeId"] = typeId++, ["examTypeName"] = t[1], ["examLevelInfo"] = levels });
                }
                return Ok(new JsonObject { ["examInfo"] = types });
            };
            user["androidCourse/gradeQuery"] = (f, s, u) =>
            {
                s.GradeCourses.Add(f.I("courseId"));
                JsonArray grades = (Store.Data["exams"][f.I("courseId").ToString()] ?? new JsonArray()).AsArray();
                return Ok(new JsonObject
                {
                    ["userGradeInfo"] = new JsonArray(grades.Select(g => (JsonNode)new JsonObject
                    {
                        ["gradeName"] = (string)g["gradeName"], ["isPass"] = GradeDone(u, g) ? "true" : "false"
                    }).ToArray())
                });
            };
            open["androidCourse/getSongBookInfo"] = f => Ok(new JsonObject { ["songBookInfo"] = Clone("songBook") });
            open["androidCourse/getInstrumentInfo"] = f => Ok(new JsonObject
            {
                ["instrumentInfo"] = new JsonArray(new JsonObject { ["instrumentId"] = "7", ["instrumentState"] = "1", ["instrumentName"] = "爵士鼓" })
            });
            user["androidSong/getSongInfo"] = (f, s, u) =>
            {
                int level = f.I("courseId");
                // Level 129 ("my collection", songState 3) lists the songs this user collected.
                List<int> ids = level == 129 ? u.Collects.ToList() : Store.Level(level);
                if (f.I("type", 1) == 1 && ids.Count > 0)
                {
                    s.Levels.Add(level);
                }
                return Songs(ids, f, u, id => level);
            };
            user["androidSong/difficulty"] = (f, s, u) =>
                Songs(Store.Songs.Values.Where(x => (int)x["difficulty"] == f.I("difficulty")).Select(x => (int)x["songId"]), f, u, Store.HomeLevel);
            user["androidSong/searchSong"] = (f, s, u) =>
                Songs(Store.Songs.Keys.Where(id => f.S("songName") != "" && Store.SongName(id).IndexOf(f.S("songName"), StringComparison.OrdinalIgnoreCase) >= 0), f, u, Store.HomeLevel);
            user["androidCollect/getCollectInfo"] = (f, s, u) =>
            {
                int id = f.I("songId"), type = f.I("type");
                if (!Store.Songs.ContainsKey(id))
                {
                    return Fail("400", "1");
                }
                // type 1 collects, type 2 cancels; state 1 = done, 2 = it already was so.
                bool done = type == 2 ? u.Collects.Remove(id) : u.Collects.Add(id);
                return Ok(new JsonObject
                {
                    ["collectInfo"] = new JsonObject
                    {
                        ["state"] = done ? 1 : 2, ["songName"] = Store.SongName(id), ["upLevelId"] = Store.HomeLevel(id), ["songId"] = id,
                        ["songKey"] = id.ToString(), ["type"] = type
                    }
                });
            };

            // ---- practice records, fees, ranks ----
            user["androidRecords/saveStudyRecord"] = (f, s, u) =>
            {
                if (f.I("state") == 0 || f.I("state") == 3)
                {
                    // state 3: the free experience songs (level 6); elsewhere it pays as any start.
                    int state = f.I("state") == 3 && f.I("upLevelId") == 6 ? 2 : Store.FeeState(u);
                    string id = "";
                    if (state != 0)
                    {
                        Play p = Store.NewPlay("study", u.Account);
                        p.SongId = f.I("songId");
                        p.StudyType = f.I("studyType");
                        p.UpLevelId = f.I("upLevelId");
                        p.Speed = f.I("songSpeed");
                        p.Paid = state == 1;
                        id = p.Id.ToString();
                    }
                    return Ok(new JsonObject { ["sum"] = u.Coins, ["state"] = state, ["studyRecordInfo"] = id });
                }
                return Ok(EndStudy(f, s, u));
            };
            user["androidRecords/feeInfo"] = (f, s, u) => f.I("type") == 1
                ? Ok(new JsonObject { ["sum"] = u.Coins, ["state"] = Store.FeeState(u) })
                : Ok(new JsonObject { ["sum"] = u.Coins });
            user["androidSong/songRank"] = (f, s, u) =>
            {
                List<KeyValuePair<User, int>> best = Store.Best(p => p.Kind == "study" && p.SongId == f.I("songId"), f.I("rankType") == 2 ? u.Org : null);
                int pageSize = Math.Max(1, f.I("pageSize", 10));
                return Ok(new JsonObject
                {
                    ["songRankInfo"] = new JsonArray(best.Take(pageSize).Select((kv, i) => (JsonNode)new JsonObject
                    {
                        ["userName"] = kv.Key.Name, ["songScore"] = kv.Value, ["rank"] = i + 1, ["isTrue"] = "YES"
                    }).ToArray())
                });
            };
            user["androidSong/userSongRank"] = (f, s, u) =>
            {
                List<KeyValuePair<User, int>> best = Store.Best(p => p.Kind == "study" && p.SongId == f.I("songId"), f.I("rankType") == 2 ? u.Org : null);
                int i = best.FindIndex(kv => kv.Key == u);
                return Ok(new JsonObject
                {
                    ["songRankInfo"] = new JsonObject { ["userName"] = u.Name, ["songScore"] = i < 0 ? 0 : best[i].Value, ["rank"] = i + 1 }
                });
            };

            // ---- records, certificates, report card ----
            user["androidRecords/getUserStudyInfo"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                r["userStudyInfo"] = Page(Store.Ended(u, "study").OrderByDescending(p => p.Start), f, 20, p => new JsonObject
                {
                    ["songName"] = p.StudyType == 5 ? VideoName(p.SongId) : Store.SongName(p.SongId), ["studyTime"] = Time(p.Start),
                    ["timeLength"] = (p.End - p.Start).ToString(@"mm\:ss"), ["studyType"] = p.StudyType.ToString(),
                    ["songScore"] = p.Score, ["totalScore"] = p.Total, ["studyDevice"] = "1"
                }, r);
                return Ok(r);
            };
            user["androidCertificate/getUserCertificateInfo"] = (f, s, u) =>
                Ok(new JsonObject { ["userCertificateInfo"] = new JsonArray(Certificates(u).Select(c => c.DeepClone()).ToArray()) });
            user["androidReportCard/getReportCard"] = (f, s, u) => Ok(new JsonObject { ["reportCardInfo"] = ReportCard(u) });

            // ---- notices ----
            user["androidNotice/noticeCount"] = (f, s, u) => Ok(new JsonObject
            {
                ["noticeCount"] = new JsonArray(new[] { 1, 2 }.Select(t => (JsonNode)new JsonObject
                {
                    ["noticeTypeId"] = t, ["count"] = Rows("notices").Count(n => (int)n["type"] == t && !u.ReadNotices.Contains((int)n["noticeId"])),
                    ["firstRead"] = u.SeenNoticeTypes.Contains(t) ? 1 : 0
                }).ToArray())
            });
            user["androidNotice/noticeInfo"] = (f, s, u) =>
            {
                u.SeenNoticeTypes.Add(f.I("type"));
                return Ok(new JsonObject
                {
                    ["noticeInfo"] = new JsonArray(Rows("notices").Where(n => (int)n["type"] == f.I("type")).Select(n => (JsonNode)new JsonObject
                    {
                        ["state"] = u.ReadNotices.Contains((int)n["noticeId"]) ? 1 : 0, ["noticeName"] = (string)n["noticeName"],
                        ["noticeTime"] = (string)n["noticeTime"], ["noticeId"] = (int)n["noticeId"], ["type"] = (int)n["type"]
                    }).ToArray())
                });
            };
            user["androidNotice/noticeContentInfo"] = (f, s, u) =>
            {
                JsonObject n = Rows("notices").FirstOrDefault(x => (int)x["noticeId"] == f.I("noticeId"));
                if (n == null)
                {
                    return Fail("400", "1");
                }
                u.ReadNotices.Add(f.I("noticeId"));
                JsonNode content = (int)n["type"] == 1 ? n["content"].DeepClone()
                    : new JsonObject { ["content"] = Store.Url((string)n["poster"]), ["url"] = (string)n["url"] };
                return Ok(new JsonObject { ["type"] = (int)n["type"], ["noticeId"] = (int)n["noticeId"], ["noticeContent"] = content });
            };

            // ---- heartbeat ----
            open["androidHeartBeat/heartBeat"] = f =>
            {
                Session s;
                string state = Store.Sessions.TryGetValue(f.S("token"), out s) && !s.ForActivation ? s.State : "4";
                return Ok(new JsonObject { ["serverInfo"] = new JsonObject { ["state"] = state } });
            };

            Missions();
            ClassAndHomework();
            Videos();
        }

        static string VideoName(int videoId)
        {
            JsonObject v = Rows("videos").FirstOrDefault(x => (int)x["videoId"] == videoId);
            return v == null ? videoId.ToString() : (string)v["videoName"];
        }

        static JsonObject EndStudy(Form f, Session s, User u)
        {
            JsonObject info = new JsonObject { ["type"] = "none" };
            JsonObject reply = new JsonObject { ["studyRecordInfo"] = info };
            Play p = Store.FindPlay(f.S("studyRecordId"), u.Account, "study");
            if (p != null && !p.Ended)
            {
                p.Ended = true;
                p.End = DateTime.Now;
                p.Score = f.I("songScore");
                p.Miss = f.I("missCount");
                p.Combo = f.I("comboCount");
                p.Total = f.I("totleScore");
                Store.Charge(u, p);
                bool play = p.StudyType >= 2 && p.StudyType <= 6 && p.StudyType != 5;
                if (play && Store.SongPassed(p.Score, p.Total) && u.Passed.Add(Store.PassKey(p.UpLevelId, p.SongId)))
                {
                    // First pass; completing an exam level earns that level's certificate. The reply
                    // names only what the client has cached (else its handler would throw).
                    int courseId;
                    JsonObject grade;
                    string side;
                    JsonObject c = Exam(p.UpLevelId, out courseId, out grade, out side) && LevelDone(u, p.UpLevelId) ? Certificate(u, grade, side) : null;
                    if (s.Levels.Contains(p.UpLevelId))
                    {
                        info["type"] = "song";
                        info["upLevelId"] = p.UpLevelId;
                        info["songId"] = p.SongId;
                    }
                    if (c != null && s.Levels.Contains(p.UpLevelId) && s.GradeCourses.Contains(courseId))
                    {
                        info["type"] = "level";
                        info["isPass"] = GradeDone(u, grade) ? "true" : "false";
                        info["gradeName"] = (string)grade["gradeName"];
                        info["courseId"] = courseId;
                        foreach (KeyValuePair<string, JsonNode> kv in c.Where(kv => kv.Key != "type"))
                        {
                            info[kv.Key] = kv.Value.DeepClone();
                        }
                        // The layout goes in "certificatetype" ("type" names the award).
                        info["certificatetype"] = (int)c["type"];
                        info["url"] = (string)c["certificateNumber"];
                    }
                }
            }
            reply["gameCoin"] = u.GameCoins;
            reply["sum"] = u.Coins;
            return reply;
        }

        static JsonObject Certificate(User u, JsonObject grade, string side)
        {
            string id = (string)grade[side]["certificateId"];
            JsonObject c = u.Certificates.FirstOrDefault(x => (string)x["certificateId"] == id);
            if (c == null)
            {
                DateTime now = DateTime.Now;
                c = new JsonObject
                {
                    ["certificateId"] = id, ["getTime"] = Time(now), ["getDate"] = now.ToString("yyyy-MM-dd"),
                    ["certificateName"] = (string)grade["certificateName"],
                    ["certificateNumber"] = "LB" + now.ToString("yyyy") + u.Account.Substring(Math.Max(0, u.Account.Length - 4)) + id.PadLeft(3, '0'),
                    ["certificateType"] = side == "base" ? 1 : 2, ["type"] = (int)grade["layout"]
                };
                u.Certificates.Add(c);
            }
            return c;
        }

        // The certificates of the exam levels done (the data set's passes too), grade by grade, each grade's
        // two as a pair under one name, technique first: the client makes a row of each pair.
        static List<JsonObject> Certificates(User u)
        {
            return Store.Data["exams"].AsObject().SelectMany(c => c.Value.AsArray()).SelectMany(g => new[] { "base", "song" }
                .Where(side => LevelDone(u, (int)g[side]["examLevelId"])).Select(side => Certificate(u, g.AsObject(), side))).ToList();
        }

        static JsonObject ReportCard(User u)
        {
            List<Play> plays = Store.Ended(u, "study").OrderBy(p => p.Start).ToList();
            DateTime join;
            if (!DateTime.TryParse(User.Str(u.D, "joinTime"), out join))
            {
                join = DateTime.Today;
            }
            Func<User, int> practice = x => Store.Ended(x, "study").Count();
            Func<User, int> advance = x => x.Cleared.Count;
            Func<User, int> pk = x => Classroom.RoundsOf(x.Account);
            JsonObject r = new JsonObject
            {
                ["joinTime"] = join.ToString("yyyy-MM-dd"), ["firstTime"] = plays.Count > 0 ? plays[0].Start.ToString("yyyy-MM-dd") : "",
                ["firstSong"] = plays.Count > 0 ? Store.SongName(plays[0].SongId) : "", ["studyTotalDay"] = (DateTime.Today - join.Date).Days + 1,
                ["studySongCount"] = plays.Select(p => p.SongId).Distinct().Count(),
                ["studyTime"] = (int)Math.Ceiling(plays.Sum(p => (p.End - p.Start).TotalMinutes)), ["practiceCount"] = plays.Count,
                ["advanceCount"] = advance(u), ["pkCount"] = pk(u),
                ["fullMarkSong"] = plays.Where(p => p.Total > 0 && p.Score >= p.Total).Select(p => p.SongId).Distinct().Count(),
                ["integral"] = u.GameCoins, ["ipaCount"] = Certificates(u).Count
            };
            Rank(Students().Where(x => x.Org == u.Org), u, practice, r, "organizationRank", "organizationPercent");
            Rank(Students(), u, practice, r, "countryRank", "countryPercent");
            Rank(Students(), u, advance, r, "advanceRank", "advancePercent");
            Rank(Students(), u, pk, r, "pkRank", "pkPercent");
            return r;
        }

        // ---- missions and roles ----
        static void Missions()
        {
            user["androidGame/getGameInfo"] = (f, s, u) =>
            {
                JsonObject m = Rows("missions").FirstOrDefault(x => !u.Cleared.Contains((int)x["gameNum"]));
                JsonObject r = new JsonObject();
                if (m != null)
                {
                    r["gameInfo"] = new JsonObject
                    {
                        ["gameNum"] = (int)m["gameNum"], ["gameId"] = (int)m["gameId"], ["gameName"] = (string)m["gameName"],
                        ["gameCondition"] = (string)m["gameCondition"], ["gamePrompt"] = (string)m["gamePrompt"], ["gameState"] = (int)m["gameState"]
                    };
                }
                return Ok(r);
            };
            user["androidGame/getgameRecordInfo"] = (f, s, u) =>
            {
                JsonObject m = Store.Mission(f.I("gameNum"));
                if (f.I("state") == 0)
                {
                    // A mission round is paid when it starts (VIP: free).
                    int state = m != null && Store.FeeState(u) != 0 ? 1 : 0;
                    string id = "";
                    if (state == 1)
                    {
                        Play p = Store.NewPlay("mission", u.Account);
                        p.GameNum = f.I("gameNum");
                        p.SongId = (int)m["gameId"];
                        p.Paid = !u.Vip;
                        Store.Charge(u, p);
                        id = p.Id.ToString();
                    }
                    return Ok(new JsonObject { ["state"] = state, ["studyRecordId"] = id, ["gameCoin"] = u.GameCoins, ["sum"] = u.Coins });
                }
                Play q = Store.FindPlay(f.S("studyRecordId"), u.Account, "mission");
                if (q == null || q.Ended || m == null || f.I("miss") < 0)
                {
                    // Left mid-song (the app went to the background): the round is void.
                    if (q != null)
                    {
                        q.Ended = true;
                        q.End = DateTime.Now;
                    }
                    return Fail("400", "faild2", new JsonObject { ["gameCoin"] = u.GameCoins, ["sum"] = u.Coins });
                }
                int previous = Store.Ended(u, "mission").Where(x => x.GameNum == q.GameNum).Select(x => x.Score).DefaultIfEmpty(-1).Max();
                q.Ended = true;
                q.End = DateTime.Now;
                q.Score = f.I("score");
                q.Total = f.I("totleScore");
                q.Miss = f.I("miss");
                q.Combo = f.I("perfect");
                bool pass = Store.MissionPassed(m, q.Score, q.Total);
                q.Met = pass;
                bool first = pass && u.Cleared.Add(q.GameNum);
                JsonArray gifts = m["gifts"].AsArray();
                if (first)
                {
                    u.GameCoins += gifts.Sum(g => (int)g["gameCoin"]);
                }
                List<KeyValuePair<User, int>> best = Store.Best(x => x.Kind == "mission" && x.GameNum == q.GameNum, null);
                int beaten = best.Count(kv => kv.Key != u && kv.Value < q.Score);
                JsonObject info = new JsonObject
                {
                    ["isPass"] = pass ? "true" : "false", ["isGetPrize"] = first && gifts.Count > 0 ? "true" : "false",
                    ["isExistence"] = first ? (string)m["prize"] : "", ["myRank"] = best.FindIndex(kv => kv.Key == u) + 1,
                    ["excessNum"] = beaten > 0 ? beaten : (previous >= 0 && q.Score < previous ? -1 : 0),
                    ["url"] = "record:" + q.Id, ["gameCoin"] = u.GameCoins, ["sum"] = u.Coins
                };
                return Ok(new JsonObject { ["gameRecordInfo"] = info });
            };
            user["androidGame/getGiftInfo"] = (f, s, u) =>
            {
                JsonObject m = Store.Mission(f.I("gameNum"));
                IEnumerable<JsonNode> gifts = m == null || !u.Cleared.Contains(f.I("gameNum")) ? Enumerable.Empty<JsonNode>() : m["gifts"].AsArray();
                return Ok(new JsonObject
                {
                    ["getGiftInfo"] = new JsonArray(gifts.Select(g => (JsonNode)new JsonObject
                    {
                        ["giftSprite"] = Store.Url((string)g["image"]), ["giftText"] = (string)g["text"]
                    }).ToArray()),
                    ["gameCoin"] = u.GameCoins, ["sum"] = u.Coins
                });
            };
            user["androidGame/getCustomInfo"] = (f, s, u) =>
            {
                JsonObject self = CustomRow(u, CustomRanking().IndexOf(u) + 1);
                return Ok(new JsonObject
                {
                    ["isRanking"] = u.Cleared.Count > 0 ? 1 : 0, ["customInfo"] = self,
                    ["userCheckoutInfo"] = new JsonObject
                    {
                        ["paragraphId"] = (u.Cleared.Count + 1).ToString(), ["roleId"] = u.RoleInUse.ToString(),
                        ["role"] = Store.Url("role/" + u.RoleInUse + "w.png")
                    }
                });
            };
            user["androidGame/getCustomRank"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                List<User> ranking = CustomRanking();
                r["customInfo"] = Page(ranking, f, 10, x => CustomRow(x, ranking.IndexOf(x) + 1), r);
                return Ok(r);
            };
            user["androidGame/getRecordInfo"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                r["recordInfo"] = Page(Store.Ended(u, "mission").OrderByDescending(p => p.Start), f, 10, p => new JsonObject
                {
                    ["recordNum"] = p.GameNum, ["recordName"] = Store.SongName(p.SongId), ["recordDate"] = Time(p.Start),
                    ["recordScore"] = p.Score + "/" + p.Total, ["miss"] = p.Miss, ["perfect"] = p.Combo,
                    ["isPass"] = Store.MissionPassed(Store.Mission(p.GameNum), p.Score, p.Total) ? "true" : "false"
                }, r);
                return Ok(r);
            };
            user["androidGame/getPrizeInfo"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                IEnumerable<Play> won = Store.Ended(u, "mission").Where(p => Store.MissionPassed(Store.Mission(p.GameNum), p.Score, p.Total))
                    .GroupBy(p => p.GameNum).Select(g => g.OrderBy(p => p.Start).First()).Where(p => (string)Store.Mission(p.GameNum)["prize"] != "");
                r["prizeInfo"] = Page(won, f, 10, p => new JsonObject
                {
                    ["prizeName"] = (string)Store.Mission(p.GameNum)["prize"], ["prizeDate"] = Time(p.Start), ["prizeState"] = "1"
                }, r);
                return Ok(r);
            };
            user["androidGameRole/getGameRole"] = (f, s, u) => Ok(new JsonObject
            {
                ["gameRole"] = new JsonArray(Rows("roles").Select(x => (JsonNode)new JsonObject
                {
                    ["id"] = (int)x["id"], ["name"] = (string)x["name"], ["photo"] = Store.Url("role/" + (int)x["id"] + ".png"),
                    ["photoDisplay"] = Store.Url("role/" + (int)x["id"] + "w.png"), ["isLock"] = u.Roles.Contains((int)x["id"]) ? 0 : 1,
                    ["statues"] = u.RoleInUse == (int)x["id"] ? 1 : 0, ["costMoney"] = (string)x["costMoney"], ["type"] = (int)x["type"]
                }).ToArray())
            });
            user["androidGameRole/purchaseRole"] = (f, s, u) =>
            {
                JsonObject role = Rows("roles").FirstOrDefault(x => (int)x["id"] == f.I("roleId"));
                if (role == null || u.Roles.Contains(f.I("roleId")))
                {
                    return Fail("400", "2");
                }
                // type 0 costs game coins, type 1 practice coins ("gold"), other types are free.
                int cost = int.Parse((string)role["costMoney"]), type = (int)role["type"];
                if ((type == 0 && u.GameCoins < cost) || (type == 1 && u.Coins < cost))
                {
                    return Fail("400", "1");
                }
                if (type == 0)
                {
                    u.GameCoins -= cost;
                }
                else if (type == 1)
                {
                    u.Coins -= cost;
                }
                u.Roles.Add(f.I("roleId"));
                return Ok(new JsonObject { ["gameCoin"] = u.GameCoins, ["sum"] = u.Coins });
            };
            user["androidGameRole/roleUse"] = (f, s, u) =>
            {
                if (!u.Roles.Contains(f.I("roleId")))
                {
                    return Fail("400", "1");
                }
                u.RoleInUse = f.I("roleId");
                return Ok();
            };
            user["abDan/getRecordInfo"] = (f, s, u) =>
            {
                u.GameCoins += Math.Max(0, f.I("gameCoin"));
                return Ok(new JsonObject { ["gameCoin"] = u.GameCoins });
            };
        }

        static int MissionScore(User u)
        {
            return Store.Ended(u, "mission").GroupBy(p => p.GameNum).Sum(g => g.Max(p => p.Score));
        }

        static List<User> CustomRanking()
        {
            return Students().Where(x => x.Cleared.Count > 0).OrderByDescending(x => x.Cleared.Count).ThenByDescending(MissionScore).ToList();
        }

        static JsonObject CustomRow(User u, int rank)
        {
            return new JsonObject
            {
                ["rank"] = rank, ["score"] = MissionScore(u), ["token"] = u.Account, ["customNum"] = u.Cleared.Count, ["userName"] = u.Name,
                ["head"] = Store.Url("role/" + u.RoleInUse + ".png")
            };
        }

        // ---- live class (HTTP half) and homework ----
        static JsonObject Class(string classNumber)
        {
            return Rows("classes").FirstOrDefault(c => (string)c["classNumber"] == classNumber);
        }

        public static JsonObject ClassRow(JsonObject c)
        {
            return new JsonObject
            {
                ["classNumber"] = (string)c["classNumber"], ["teacherName"] = (string)c["teacherName"],
                ["teacherToken"] = (string)c["teacherToken"], ["ipAdd"] = "127.0.0.1"
            };
        }

        static IEnumerable<JsonObject> Homework(User u)
        {
            return Rows("homework").Where(h => Class((string)h["classNumber"])["members"].AsArray().Any(m => (string)m == u.Account));
        }

        // 1 done, 2 to do, 3 expired.
        static int HomeworkState(User u, JsonObject h)
        {
            if (h["songs"].AsArray().All(x => u.HomeworkDone.Contains((string)x["songToken"])))
            {
                return 1;
            }
            return DateTime.Parse((string)h["completedTime"]).Date < DateTime.Today ? 3 : 2;
        }

        static void ClassAndHomework()
        {
            user["androidCourse/classRoomInfo"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                r["classRoomInfo"] = Page(Rows("classes").Where(c => c["members"].AsArray().Any(m => (string)m == u.Account)), f, 10, ClassRow, r);
                return Ok(r);
            };
            user["androidCourse/enterOrQuitClassRoom"] = (f, s, u) =>
            {
                if (Class(f.S("classNumber")) == null)
                {
                    return Fail("400", "2");
                }
                if (f.I("type") == 1)
                {
                    if (Classroom.Kicked.Contains(u.Account))
                    {
                        return Fail("400", "1");
                    }
                    Classroom.InviteAnswered.Add(s.Token);
                }
                return Ok();
            };
            user["androidCourse/getClassRoomInfo"] = (f, s, u) =>
            {
                if (f.I("type") == 2)
                {
                    Classroom.InviteAnswered.Add(s.Token);
                    return Ok();
                }
                if (Classroom.Invite == null || Classroom.InviteAnswered.Contains(s.Token))
                {
                    return Fail("400", "none");
                }
                return Ok(new JsonObject { ["classRoomInfo"] = ClassRow(Classroom.Invite) });
            };
            user["androidCourse/getClassRoomRecord"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                r["classRoom"] = Page(Classroom.SessionsOf(u.Account), f, 10, c => new JsonObject
                {
                    ["classNumber"] = c.ClassNumber, ["teacherName"] = (string)Class(c.ClassNumber)["teacherName"], ["classTime"] = Time(c.Start),
                    ["studentNumber"] = c.Accounts.Count
                }, r);
                return Ok(r);
            };
            user["androidCourse/getClassRoomDetail"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                JsonObject c = Class(f.S("classNumber"));
                IEnumerable<Round> rounds = Classroom.SessionsOf(u.Account).Where(x => x.ClassNumber == f.S("classNumber")).SelectMany(x => x.Rounds).Where(x => x.Ended);
                r["classRoomDetail"] = Page(rounds, f, 10, x => new JsonObject
                {
                    ["classTime"] = x.Start.ToString("HH:mm") + "-" + x.End.ToString("HH:mm"), ["songName"] = x.SongName,
                    ["teacherName"] = c == null ? "" : (string)c["teacherName"], ["score"] = x.TeacherScore.ToString(), ["totalScore"] = x.Total.ToString(),
                    ["studentInfo"] = new JsonArray(x.Scores.Select(kv => (JsonNode)new JsonObject
                    {
                        ["name"] = kv.Value.Key, ["score"] = kv.Value.Value + "/" + x.Total, ["totalScore"] = x.Total.ToString(), ["state"] = 1
                    }).ToArray())
                }, r);
                return Ok(r);
            };
            user["school/getMoney"] = (f, s, u) => Ok(new JsonObject
            {
                ["moneyInfo"] = new JsonObject { ["practiceCoin"] = u.Coins, ["gameCoin"] = u.GameCoins }
            });
            user["androidHomework/unComplete"] = (f, s, u) => Ok(new JsonObject { ["unCompletedCount"] = Homework(u).Count(h => HomeworkState(u, h) == 2) });
            user["androidHomework/homeworkList"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                r["homeworkList"] = Page(Homework(u), f, 10, h => new JsonObject
                {
                    ["classNumber"] = (string)h["classNumber"], ["teacherName"] = (string)Class((string)h["classNumber"])["teacherName"],
                    ["completedTime"] = (string)h["completedTime"], ["isCompleted"] = HomeworkState(u, h), ["homeworkDescribe"] = (string)h["homeworkDescribe"]
                }, r);
                return Ok(r);
            };
            user["androidHomework/homeworkDetail"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                JsonObject h = Homework(u).FirstOrDefault(x => (string)x["classNumber"] == f.S("classNumber"));
                IEnumerable<JsonObject> songs = h == null ? Enumerable.Empty<JsonObject>() : h["songs"].AsArray().Select(n => n.AsObject());
                r["praticeSongInfo"] = Page(songs.Select((x, i) => new KeyValuePair<int, JsonObject>(i, x)), f, 20, kv => new JsonObject
                {
                    ["index"] = kv.Key.ToString(), ["songId"] = ((int)kv.Value["songId"]).ToString(), ["songName"] = Store.SongName((int)kv.Value["songId"]),
                    ["songToken"] = (string)kv.Value["songToken"], ["studyMode"] = (int)kv.Value["studyMode"], ["condition"] = (int)kv.Value["condition"],
                    ["conditionNumber"] = (int)kv.Value["conditionNumber"], ["speed"] = (int)kv.Value["speed"],
                    ["isComplete"] = u.HomeworkDone.Contains((string)kv.Value["songToken"]) ? 1 : 2
                }, r);
                return Ok(r);
            };
            user["androidHomework/checkWorkDetail"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                List<Play> plays = Store.Ended(u, "homework").Where(p => p.SongToken == f.S("songToken") && p.ClassNumber == f.S("classNumber")).ToList();
                r["practiceInfo"] = Page(plays, f, 10, p => new JsonObject
                {
                    ["index"] = plays.IndexOf(p).ToString(), ["songName"] = Store.SongName(p.SongId), ["studentName"] = u.Name,
                    ["praticeTime"] = Time(p.Start), ["isComplete"] = p.Met ? 1 : 2, ["speed"] = p.Speed, ["socre"] = p.Score,
                    ["totalSocre"] = p.Total, ["miss"] = p.Miss, ["combo"] = p.Combo
                }, r);
                return Ok(r);
            };
            user["androidHomework/savePratice"] = (f, s, u) =>
            {
                JsonObject h = Homework(u).FirstOrDefault(x => (string)x["classNumber"] == f.S("classNumber"));
                JsonObject song = h == null ? null : h["songs"].AsArray().Select(n => n.AsObject()).FirstOrDefault(x => (string)x["songToken"] == f.S("songToken"));
                if (song == null)
                {
                    return Fail("400", "2");
                }
                if (f.I("type") == 1)
                {
                    if (HomeworkState(u, h) == 3)
                    {
                        return Fail("400", "3");
                    }
                    if (Store.FeeState(u) == 0)
                    {
                        return Fail("400", "1");
                    }
                    Play p = Store.NewPlay("homework", u.Account);
                    p.SongId = (int)song["songId"];
                    p.SongToken = f.S("songToken");
                    p.ClassNumber = f.S("classNumber");
                    p.Paid = !u.Vip;
                    return Ok(new JsonObject { ["recordId"] = p.Id.ToString() });
                }
                Play q = Store.FindPlay(f.S("recordId"), u.Account, "homework");
                if (q == null || q.Ended)
                {
                    return Fail("400", "2");
                }
                q.Ended = true;
                q.End = DateTime.Now;
                q.Speed = f.I("speed");
                q.Score = f.I("songScore");
                q.Miss = f.I("missCount");
                q.Combo = f.I("comboCount");
                q.Total = f.I("totleScore");
                Store.Charge(u, q);
                int n = (int)song["conditionNumber"];
                switch ((int)song["condition"])
                {
                    case 1: q.Met = q.Combo >= n; break;
                    case 2: q.Met = q.Miss <= n; break;
                    default: q.Met = q.Total > 0 && q.Score * 100 >= n * q.Total; break;
                }
                if (q.Met)
                {
                    u.HomeworkDone.Add(q.SongToken);
                }
                return Ok(new JsonObject
                {
                    ["praticeResultInfo"] = new JsonObject
                    {
                        ["state"] = q.Met ? 1 : 2, ["isComplete"] = HomeworkState(u, h) == 1 ? 1 : 2, ["gameCoin"] = u.GameCoins, ["sum"] = u.Coins
                    }
                });
            };
        }

        // ---- video lessons ----
        static void Videos()
        {
            open["androidVideo/getVideoType"] = f => Ok(new JsonObject
            {
                ["videoTypeInfo"] = new JsonArray(Rows("videoTypes").Select(t => (JsonNode)new JsonObject
                {
                    ["videoTypeId"] = (int)t["videoTypeId"], ["videoTypeState"] = (int)t["videoTypeState"], ["videoTypeName"] = (string)t["videoTypeName"],
                    ["videoTypeCover"] = Store.Url((string)t["cover"])
                }).ToArray())
            });
            user["androidVideo/getVideoClass"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                JsonObject type = Rows("videoTypes").FirstOrDefault(t => (int)t["videoTypeId"] == f.I("videoTypeId"));
                r["videoClassInfo"] = Page(Rows("videoClasses").Where(c => (int)c["videoTypeId"] == f.I("videoTypeId")), f, 10, c => new JsonObject
                {
                    ["videoClassId"] = (int)c["videoClassId"], ["videoClassState"] = (int)c["videoClassState"], ["videoClassName"] = (string)c["videoClassName"],
                    ["teacher"] = (string)c["teacher"], ["typeName"] = type == null ? "" : (string)type["videoTypeName"],
                    ["videoClassCover"] = Store.Url((string)c["cover"])
                }, r);
                return Ok(r);
            };
            user["androidVideo/getVideoInfo"] = (f, s, u) =>
            {
                JsonObject r = new JsonObject();
                r["videoInfo"] = Page(Rows("videos").Where(v => (int)v["videoClassId"] == f.I("videoClassId")), f, 10, v => new JsonObject
                {
                    ["videoId"] = (int)v["videoId"], ["videoState"] = (int)v["videoState"], ["videoName"] = (string)v["videoName"],
                    ["videoCover"] = Store.Url("video/" + (int)v["videoId"] + ".mp4")
                }, r);
                return Ok(r);
            };
        }
    }
}
