// Stand-in for Xtreme Joyride's game server, the one gxWeb talks to. It listens on 127.0.0.1 only, keeps
// the users, scores, records and cloud saves it is sent (in memory, and in a JSON file when one is named),
// and answers from them: check-in, leaderboards, messages and their images, cloud saves, the upgrade link.
// Start: dotnet run --project stubs/GameServer -- [port] [data.json]   (port: argument, else XJ_PORT, else 8642)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Web;

namespace GameServer
{
    public class GameServer
    {
        public const int DefaultPort = 8642;

        private static readonly Dictionary<string, Func<Score, int>> _singleRunFields = new Dictionary<string, Func<Score, int>>
        {
            { "distance", s => s.Distance }, { "cash_earned", s => s.CashEarned },
            { "num_flips", s => s.MostFlips }, { "longest_jump", s => s.LongestJump },
        };
        private static readonly Dictionary<string, Func<User, int>> _overallFields = new Dictionary<string, Func<User, int>>
        {
            { "total_distance", u => u.TotalDistance }, { "total_cash", u => u.TotalCashEarned }, { "num_cars", u => u.NumCars },
        };

        private HttpListener _listener = new HttpListener();
        private ServerState _state = new ServerState();
        private string _dataFile;
        private string _nation;
        private byte[] _image;

        public int Port { get; private set; }

        public GameServer(int port, string dataFile)
        {
            Port = port;
            _dataFile = dataFile;
            _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");

            if (_dataFile != null && File.Exists(_dataFile))
            {
                using (FileStream file = File.OpenRead(_dataFile))
                {
                    _state = (ServerState)new DataContractJsonSerializer(typeof(ServerState)).ReadObject(file);
                }
            }
            // Players on loopback are where the server is; "null" is the game's own code for no flag.
            _nation = RegionInfo.CurrentRegion.TwoLetterISORegionName;
            if (_nation == "IV") { _nation = "null"; }

            _image = MakeImage(600, 300);
            if (_state.Messages.Count == 0)
            {
                _state.Messages.Add(new Message { MessageID = 1, Type = 0, UriAddress = "/images/1.png", TimeCreated = DateTime.UtcNow });
            }
        }

        public static void Main(string[] args)
        {
            string port = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("XJ_PORT");
            GameServer server = new GameServer(string.IsNullOrEmpty(port) ? DefaultPort : int.Parse(port), args.Length > 1 ? args[1] : null);
            server.Start();
            Console.WriteLine("Stand-in game server on http://127.0.0.1:" + server.Port + "/ (point the game at it with XJ_SERVER)");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Start()
        {
            _listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            _listener.Close();
        }

        private void serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try { context = _listener.GetContext(); }
                catch (Exception) { return; }

                try { answer(context.Request, context.Response); }
                catch (Exception e) { Console.WriteLine(e.Message); context.Response.StatusCode = 400; }
                Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + context.Response.StatusCode);
                context.Response.Close();
            }
        }

        private void answer(HttpListenerRequest request, HttpListenerResponse response)
        {
            var query = request.QueryString;
            if (request.HttpMethod == "POST")
            {
                using (StreamReader reader = new StreamReader(request.InputStream))
                {
                    query = HttpUtility.ParseQueryString(reader.ReadToEnd());
                }
            }
            string path = request.Url.AbsolutePath;

            if (path == "/user")
            {
                User user = getUser(query);
                save();
                write(response, new SendUserData { Nation = user.Nation, AdUnit = user.AdUnit });
            }
            else if (path == "/records")
            {
                User user = getUser(query);
                Metrics metrics = readMetrics(query["metrics"]);
                user.TotalDistance = metrics.TotalDistance;
                user.TotalCashEarned = metrics.TotalCashEarned;
                user.NumCars = int.Parse(query["cars"]);
                user.HasRecords = true;
                save();
                write(response, new RecordData { RecordID = _state.Users.IndexOf(user) + 1 });
            }
            else if (path == "/score")
            {
                User user = getUser(query);
                Metrics metrics = readMetrics(query["metrics"]);
                Score score = new Score
                {
                    Nickname = user.Nickname, NationCode = user.Nation, VehicleData = query["vehicle"],
                    Distance = metrics.TotalDistance, CashEarned = metrics.TotalCashEarned,
                    MostFlips = metrics.MostFlips, LongestJump = metrics.LongestJump,
                };
                _state.Scores.Add(score);
                save();
                write(response, new RecordData { RecordID = _state.Scores.Count });
            }
            else if (path == "/scores")
            {
                string field = query["field"];
                int count = int.Parse(query["count"]);
                if (_singleRunFields.ContainsKey(field))
                {
                    Score[] best = _state.Scores.OrderByDescending(_singleRunFields[field]).Take(count).ToArray();
                    write(response, new SingleRunHighscoreData { Field = field, Highscores = best });
                }
                else
                {
                    OverallHighscore[] best = _state.Users.Where(u => u.HasRecords).OrderByDescending(_overallFields[field]).Take(count)
                        .Select(u => new OverallHighscore { Nickname = u.Nickname, NationCode = u.Nation, TotalDistance = u.TotalDistance, TotalCashEarned = u.TotalCashEarned, NumCars = u.NumCars })
                        .ToArray();
                    write(response, new OverallHighscoreData { Field = field, Highscores = best });
                }
            }
            else if (path == "/messages")
            {
                string server = "http://" + request.Url.Authority;
                Message[] messages = _state.Messages.Select(m => new Message { MessageID = m.MessageID, Type = m.Type, UriAddress = server + m.UriAddress, ClickAddress = m.ClickAddress, TimeCreated = m.TimeCreated }).ToArray();
                write(response, new MessagesData { Messages = messages });
            }
            else if (path.StartsWith("/images/") && _state.Messages.Any(m => m.UriAddress == path))
            {
                response.ContentType = "image/png";
                response.OutputStream.Write(_image, 0, _image.Length);
            }
            else if (path == "/cloudsave")
            {
                CloudSave cloudSave = new CloudSave { RecordID = _state.CloudSaves.Count + 1, UserID = query["userid"], SaveData = query["data"] };
                if (string.IsNullOrEmpty(cloudSave.SaveData)) { throw new InvalidDataException("no save data"); }
                _state.CloudSaves.Add(cloudSave);
                save();
                write(response, new RecordData { RecordID = cloudSave.RecordID });
            }
            else if (path == "/upgradelink")
            {
                write(response, new UpgradeLinkData { AppID = Environment.GetEnvironmentVariable("XJ_FULL_APP_ID") ?? "com.example.xj" });
            }
            else
            {
                response.StatusCode = 404;
            }
        }

        // The user a request names, made on first sight; the nickname is kept as sent (URI-escaped).
        private User getUser(System.Collections.Specialized.NameValueCollection query)
        {
            string id = query["userid"] ?? string.Empty;
            User user = _state.Users.FirstOrDefault(u => u.UserID == id);
            if (user == null)
            {
                user = new User { UserID = id, Nation = _nation, AdUnit = 0 };
                _state.Users.Add(user);
            }
            if (query["nickname"] != null) { user.Nickname = query["nickname"]; }
            return user;
        }

        private static Metrics readMetrics(string escapedJson)
        {
            byte[] json = Encoding.UTF8.GetBytes(Uri.UnescapeDataString(escapedJson));
            return (Metrics)new DataContractJsonSerializer(typeof(Metrics)).ReadObject(new MemoryStream(json));
        }

        private static void write(HttpListenerResponse response, object data)
        {
            response.ContentType = "application/json";
            new DataContractJsonSerializer(data.GetType()).WriteObject(response.OutputStream, data);
        }

        private void save()
        {
            if (_dataFile == null) { return; }
            using (FileStream file = File.Create(_dataFile))
            {
                new DataContractJsonSerializer(typeof(ServerState)).WriteObject(file, _state);
            }
        }

        // The messages' picture: a PNG of a sunset over a hill, made at start.
        public static byte[] MakeImage(int width, int height)
        {
            MemoryStream pixels = new MemoryStream();
            using (ZLibStream zlib = new ZLibStream(pixels, CompressionLevel.Optimal, true))
            {
                for (int y = 0; y < height; y++)
                {
                    zlib.WriteByte(0);
                    for (int x = 0; x < width; x++)
                    {
                        bool hill = y > height * 0.7 - Math.Sin(x * 0.02) * height * 0.15;
                        zlib.WriteByte(hill ? (byte)60 : (byte)(255 - y / 3));
                        zlib.WriteByte(hill ? (byte)140 : (byte)(120 + y / 3));
                        zlib.WriteByte(hill ? (byte)50 : (byte)(60 + y / 2));
                    }
                }
            }
            MemoryStream png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            byte[] header = new byte[13];
            writeInt(header, 0, width);
            writeInt(header, 4, height);
            header[8] = 8;
            header[9] = 2;
            writeChunk(png, "IHDR", header);
            writeChunk(png, "IDAT", pixels.ToArray());
            writeChunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        private static void writeChunk(Stream png, string type, byte[] data)
        {
            byte[] chunk = new byte[data.Length + 12];
            writeInt(chunk, 0, data.Length);
            Encoding.ASCII.GetBytes(type, 0, 4, chunk, 4);
            data.CopyTo(chunk, 8);
            uint crc = 0xFFFFFFFF;
            for (int i = 4; i < data.Length + 8; i++)
            {
                crc ^= chunk[i];
                for (int k = 0; k < 8; k++) { crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1; }
            }
            writeInt(chunk, data.Length + 8, (int)~crc);
            png.Write(chunk, 0, chunk.Length);
        }

        private static void writeInt(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 24);
            buffer[offset + 1] = (byte)(value >> 16);
            buffer[offset + 2] = (byte)(value >> 8);
            buffer[offset + 3] = (byte)value;
        }
    }

    // What the server keeps.
    [DataContract]
    public class ServerState
    {
        [DataMember] public List<User> Users = new List<User>();
        [DataMember] public List<Score> Scores = new List<Score>();
        [DataMember] public List<CloudSave> CloudSaves = new List<CloudSave>();
        [DataMember] public List<Message> Messages = new List<Message>();
    }

    [DataContract]
    public class User
    {
        [DataMember] public string UserID;
        [DataMember] public string Nickname;
        [DataMember] public string Nation;
        [DataMember] public int AdUnit;
        [DataMember] public bool HasRecords;
        [DataMember] public int TotalDistance;
        [DataMember] public int TotalCashEarned;
        [DataMember] public int NumCars;
    }

    [DataContract]
    public class CloudSave
    {
        [DataMember] public int RecordID;
        [DataMember] public string UserID;
        [DataMember] public string SaveData;
    }

    // The game's gxTotalMetrics, as far as the leaderboards read it.
    [DataContract]
    public class Metrics
    {
        [DataMember] public int TotalDistance;
        [DataMember] public int TotalCashEarned;
        [DataMember] public int MostFlips;
        [DataMember] public int LongestJump;
    }

    // The answers, shaped as the game's contracts the callbacks read.
    [DataContract]
    public class SendUserData
    {
        [DataMember] public string Nation;
        [DataMember] public int AdUnit;
    }

    [DataContract]
    public class RecordData
    {
        [DataMember] public int RecordID;
    }

    [DataContract]
    public class UpgradeLinkData
    {
        [DataMember] public string AppID;
    }

    [DataContract]
    public class Score
    {
        [DataMember] public string Nickname;
        [DataMember] public string NationCode;
        [DataMember] public string VehicleData;
        [DataMember] public int Distance;
        [DataMember] public int CashEarned;
        [DataMember] public int MostFlips;
        [DataMember] public int LongestJump;
    }

    [DataContract]
    public class SingleRunHighscoreData
    {
        [DataMember] public string Field;
        [DataMember] public Score[] Highscores;
    }

    [DataContract]
    public class OverallHighscore
    {
        [DataMember] public string Nickname;
        [DataMember] public string NationCode;
        [DataMember] public int TotalDistance;
        [DataMember] public int TotalCashEarned;
        [DataMember] public int NumCars;
    }

    [DataContract]
    public class OverallHighscoreData
    {
        [DataMember] public string Field;
        [DataMember] public OverallHighscore[] Highscores;
    }

    // The game's gxSingleMessageData, all of it: the game saves the messages as they come (unset times in UTC).
    [DataContract]
    public class Message
    {
        [DataMember] public int MessageID;
        [DataMember] public int ShowAttempts;
        [DataMember] public int Type;
        [DataMember] public bool HasBeenShown;
        [DataMember] public string UriAddress;
        [DataMember] public string ClickAddress;
        [DataMember] public DateTime TimeCreated;
        [DataMember] public DateTime TimeReceived = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
        [DataMember] public DateTime TimeLastShown = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
    }

    [DataContract]
    public class MessagesData
    {
        [DataMember] public Message[] Messages;
    }
}
