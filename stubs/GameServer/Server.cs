// Stand-in for the game's server (the game's back end): answers the REST calls of the game's NetworkCore.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    /// <summary>
    /// HTTP server on 127.0.0.1:{port}, one request at a time. Every response carries a "Date"
    /// header. Routes (clients are named by the client ID in the path; no other authentication):
    /// <code>
    /// GET  {any path}/bootrecord-{version}.json      boot record
    /// POST /api/login/{clientId}                     {"switch":bool}; 201 for a new client
    /// POST /api/profile/{clientId}                   save upload; 404 unknown client, 409 not the profile's holder
    /// GET  /api/profile/{clientId}                   own save (Base-64 in JSON); 404 none
    /// GET  /api/profile/friend/{profileId}           a profile's save, raw; 404 none
    /// GET  /api/friends/{clientId}                   friends who play and linked accounts; 404 unknown client
    /// POST /api/friends/{clientId}/{network}         account and friends; 201 newly linked, 403 linked elsewhere
    /// POST /api/link/{clientId}/{restore|save_current}/{network}   404 unknown client or account
    /// POST /api/verify/{clientId}                    receipt; 200 accepted, 204 refused
    /// POST /api/score/{profileId}                    scores; answers the top ten and the neighbourhood
    /// </code>
    /// </summary>
    public class Server : IDisposable
    {
        const int topScoresCount = 10;
        const int localScoresRange = 2;

        static readonly JsonSerializerSettings jsonSettings = new JsonSerializerSettings
        {
            Converters =
            {
                new IsoDateTimeConverter
                {
                    DateTimeFormat = "yyyy'-'MM'-'dd'T'HH':'mm':'ss.fffffff'Z'",
                    DateTimeStyles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal
                }
            },
            NullValueHandling = NullValueHandling.Ignore,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc,
            Culture = CultureInfo.InvariantCulture
        };

        static readonly Regex bootRecordName = new Regex(@"^bootrecord-(\d+)\.json$");

        readonly HttpListener listener = new HttpListener();
        readonly Store store;
        Thread thread;

        public int port { get; private set; }
        public string dataFolder { get; private set; }
        /// <summary>
        /// The client version the boot record names; other clients are told they are outdated or
        /// too new.
        /// </summary>
        public int clientVersion { get; set; }
        public bool maintenance { get; set; }

        public string baseUrl
        {
            get { return "http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture); }
        }

        public Server(int port, string dataFolder, int clientVersion = 1, bool maintenance = false)
        {
            this.port = port;
            this.dataFolder = Path.GetFullPath(dataFolder);
            this.clientVersion = clientVersion;
            this.maintenance = maintenance;
            store = new Store(this.dataFolder);
            listener.Prefixes.Add(baseUrl + "/");
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true, Name = "GameServer" };
            thread.Start();
        }

        public void Dispose()
        {
            if (listener.IsListening)
                listener.Stop();
            listener.Close();
            if (thread != null)
                thread.Join();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (HttpListenerException)
                {
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    return;
                }

                Handle(context);
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            Reply reply;
            try
            {
                reply = Route(request);
            }
            catch (Exception e) when (e is JsonException || e is FormatException)
            {
                reply = Reply.Status(HttpStatusCode.BadRequest);
            }
            catch (Exception e)
            {
                Console.Error.WriteLine("GameServer: {0} {1} failed: {2}", request.HttpMethod, request.Url.AbsolutePath, e);
                reply = Reply.Status(HttpStatusCode.InternalServerError);
            }

            Console.WriteLine("GameServer: {0} {1} -> {2}", request.HttpMethod, request.Url.AbsolutePath, (int)reply.code);
            var response = context.Response;
            try
            {
                response.StatusCode = (int)reply.code;
                response.Headers.Set("Date", DateTime.UtcNow.ToString("r", CultureInfo.InvariantCulture));
                if (reply.body != null)
                {
                    response.ContentType = reply.contentType;
                    response.ContentLength64 = reply.body.Length;
                    response.OutputStream.Write(reply.body, 0, reply.body.Length);
                }
                else
                {
                    response.ContentLength64 = 0;
                }
                response.Close();
            }
            catch (HttpListenerException)
            {
                // The client went away.
            }
        }

        Reply Route(HttpListenerRequest request)
        {
            var segments = request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString).ToArray();
            var method = request.HttpMethod;

            if (method == "GET" && segments.Length > 0)
            {
                var match = bootRecordName.Match(segments[segments.Length - 1]);
                if (match.Success)
                    return BootRecord(request);
            }

            if (segments.Length < 3 || segments[0] != "api")
                return Reply.Status(HttpStatusCode.NotFound);

            var call = method + " " + segments[1] + "/" + (segments.Length - 2);
            switch (call)
            {
                case "POST login/1":
                    return Login(segments[2], ReadJson(request, false));
                case "POST profile/1":
                    return UploadProfile(segments[2], ReadJson(request, true));
                case "GET profile/1":
                    return GetProfile(segments[2]);
                case "GET profile/2":
                    return segments[2] == "friend" ? GetFriendProfile(segments[3]) : Reply.Status(HttpStatusCode.NotFound);
                case "GET friends/1":
                    return GetFriends(segments[2]);
                case "POST friends/2":
                    return SendFriends(segments[2], segments[3], ReadJson(request, true));
                case "POST link/3":
                    return Link(segments[2], segments[3], segments[4]);
                case "POST verify/1":
                    return Verify(segments[2], ReadText(request));
                case "POST score/1":
                    return PostScore(segments[2], ReadJson(request, true));
                default:
                    return Reply.Status(HttpStatusCode.NotFound);
            }
        }

        /// <summary>
        /// The same record for every client version asked for: it names the one version this
        /// server expects, and the client compares its own with it.
        /// </summary>
        Reply BootRecord(HttpListenerRequest request)
        {
            return Reply.Json(HttpStatusCode.OK, new JObject
            {
                ["clientVersion"] = clientVersion,
                ["serverVersion"] = "1.0",
                ["gameServer"] = "http://" + request.Url.Authority,
                ["maintenance"] = maintenance
            });
        }

        Reply Login(string clientId, JObject body)
        {
            var switchToSelf = body != null && (bool?)body["switch"] == true;
            var client = store.FindClient(clientId);
            var code = HttpStatusCode.OK;
            if (client == null)
            {
                client = store.AddClient(clientId);
                code = HttpStatusCode.Created;
            }

            var profile = store.FindProfile(client.profileId);
            if (switchToSelf)
                profile.activeClientId = clientId;
            store.Commit();

            return Reply.Json(code, new JObject
            {
                ["profile_id"] = client.profileId,
                ["last_client_id"] = profile.lastClientId,
                ["active_client_id"] = profile.activeClientId
            });
        }

        Reply UploadProfile(string clientId, JObject body)
        {
            var client = store.FindClient(clientId);
            if (client == null)
                return Reply.Status(HttpStatusCode.NotFound);
            var profile = store.FindProfile(client.profileId);
            if (profile.activeClientId != clientId)
                return Reply.Status(HttpStatusCode.Conflict);

            var save = Convert.FromBase64String((string)body["save"] ?? string.Empty);
            store.WriteSave(client.profileId, save);
            profile.hasSave = true;
            profile.level = (int?)body["level"] ?? 0;
            profile.experience = (int?)body["experience"] ?? 0;
            var clientTime = (string)body["client_time"];
            profile.clientTime = clientTime != null ? DateTime.Parse(clientTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal) : DateTime.MinValue;
            profile.savedTime = DateTime.UtcNow;
            profile.lastClientId = clientId;
            store.Commit();

            return Reply.Json(HttpStatusCode.OK, new Dictionary<string, object> { { "profile_saved", profile.savedTime } });
        }

        Reply GetProfile(string clientId)
        {
            var client = store.FindClient(clientId);
            var profile = client != null ? store.FindProfile(client.profileId) : null;
            if (profile == null || !profile.hasSave)
                return Reply.Status(HttpStatusCode.NotFound);

            return Reply.Json(HttpStatusCode.OK, new Dictionary<string, object>
            {
                { "save", Convert.ToBase64String(store.ReadSave(client.profileId)) },
                { "client_time", profile.clientTime },
                { "profile_saved", profile.savedTime }
            });
        }

        Reply GetFriendProfile(string profileId)
        {
            var profile = store.FindProfile(profileId);
            if (profile == null || !profile.hasSave)
                return Reply.Status(HttpStatusCode.NotFound);
            return Reply.Bytes(store.ReadSave(profileId));
        }

        /// <summary>
        /// The accounts linked to the client's profile, and every friend of those accounts whose
        /// own account is linked to another profile (once per profile).
        /// </summary>
        Reply GetFriends(string clientId)
        {
            var client = store.FindClient(clientId);
            if (client == null)
                return Reply.Status(HttpStatusCode.NotFound);

            var ownAccounts = store.accounts.Where(a => a.profileId == client.profileId).ToList();
            var friends = new JArray();
            var listedProfiles = new HashSet<string> { client.profileId };
            foreach (var account in ownAccounts)
            {
                foreach (var friendUserId in account.friends)
                {
                    var friendAccount = store.FindAccount(account.network, friendUserId);
                    if (friendAccount == null || friendAccount.profileId == null || !listedProfiles.Add(friendAccount.profileId))
                        continue;
                    var friendProfile = store.FindProfile(friendAccount.profileId);
                    friends.Add(new JObject
                    {
                        ["profile_id"] = friendAccount.profileId,
                        ["network"] = account.network,
                        ["network_user_id"] = friendUserId,
                        ["name"] = friendAccount.name,
                        ["level"] = friendProfile != null ? friendProfile.level : 0
                    });
                }
            }

            var networks = new JArray(ownAccounts.Select(a => new JObject
            {
                ["network"] = a.network,
                ["network_user_id"] = a.userId,
                ["name"] = a.name
            }));

            return Reply.Json(HttpStatusCode.OK, new JObject { ["friends"] = friends, ["networks"] = networks });
        }

        /// <summary>
        /// Records the account the client signed in with on a network. An account not linked yet
        /// is linked to the client's profile (201); one linked to another profile is left as it
        /// is (403) until the client links it with /api/link.
        /// </summary>
        Reply SendFriends(string clientId, string network, JObject body)
        {
            var client = store.FindClient(clientId);
            if (client == null)
                return Reply.Status(HttpStatusCode.NotFound);

            var userId = (string)body["id"];
            if (string.IsNullOrEmpty(userId))
                return Reply.Status(HttpStatusCode.BadRequest);

            client.accounts[network] = userId;
            var account = store.FindAccount(network, userId) ?? store.AddAccount(network, userId);
            var code = HttpStatusCode.OK;
            if (account.profileId == null)
            {
                account.profileId = client.profileId;
                code = HttpStatusCode.Created;
            }
            else if (account.profileId != client.profileId)
            {
                store.Commit();
                return Reply.Status(HttpStatusCode.Forbidden);
            }

            account.name = (string)body["name"] ?? string.Empty;
            account.email = (string)body["email"] ?? string.Empty;
            account.friends = body["friends"] != null ? body["friends"].ToObject<List<string>>() : new List<string>();
            store.Commit();
            return Reply.Status(code);
        }

        /// <summary>
        /// "save_current" links the client's account on the network to the client's profile;
        /// "restore" moves the client onto the profile the account is linked to.
        /// </summary>
        Reply Link(string clientId, string operation, string network)
        {
            var client = store.FindClient(clientId);
            string userId;
            if (client == null || !client.accounts.TryGetValue(network, out userId))
                return Reply.Status(HttpStatusCode.NotFound);
            var account = store.FindAccount(network, userId);
            if (account == null)
                return Reply.Status(HttpStatusCode.NotFound);

            if (operation == "save_current")
            {
                account.profileId = client.profileId;
            }
            else if (operation == "restore")
            {
                if (account.profileId == null)
                    return Reply.Status(HttpStatusCode.NotFound);
                client.profileId = account.profileId;
            }
            else
            {
                return Reply.Status(HttpStatusCode.BadRequest);
            }

            store.Commit();
            return Reply.Status(HttpStatusCode.OK);
        }

        /// <summary>
        /// A receipt is accepted once: it must be JSON with a TransactionID not seen before.
        /// </summary>
        Reply Verify(string clientId, string receipt)
        {
            if (store.FindClient(clientId) == null)
                return Reply.Status(HttpStatusCode.NotFound);

            string transactionId = null;
            try
            {
                transactionId = (string)JObject.Parse(receipt)["TransactionID"];
            }
            catch (JsonException)
            {
            }
            if (string.IsNullOrEmpty(transactionId) || !store.AddTransaction(transactionId))
                return Reply.Status(HttpStatusCode.NoContent);

            store.Commit();
            return Reply.Status(HttpStatusCode.OK);
        }

        /// <summary>
        /// Records the profile's scores and answers the ten best by popularity and the players
        /// ranked up to two places around this one.
        /// </summary>
        Reply PostScore(string profileId, JObject body)
        {
            var profile = store.FindProfile(profileId);
            if (profile == null)
                return Reply.Status(HttpStatusCode.NotFound);

            profile.score = new Store.Score
            {
                name = (string)body["name"] ?? string.Empty,
                characterLevel = (int?)body["character_level"] ?? 0,
                profileLevel = (int?)body["profile_level"] ?? 0,
                popularity = (int?)body["popularity"] ?? 0
            };
            store.Commit();

            var ranking = store.profiles
                .Where(p => p.Value.score != null)
                .OrderByDescending(p => p.Value.score.popularity)
                .ThenByDescending(p => p.Value.score.profileLevel)
                .ThenBy(p => p.Key, StringComparer.Ordinal)
                .Select((p, index) => new JObject
                {
                    ["user_id"] = p.Key,
                    ["name"] = p.Value.score.name,
                    ["profile_level"] = p.Value.score.profileLevel,
                    ["popularity"] = p.Value.score.popularity,
                    ["rank"] = index + 1
                })
                .ToList();
            var own = ranking.FindIndex(r => (string)r["user_id"] == profileId);
            var localFrom = Math.Max(0, own - localScoresRange);
            var localTo = Math.Min(ranking.Count - 1, own + localScoresRange);

            return Reply.Json(HttpStatusCode.OK, new JObject
            {
                ["top"] = new JArray(ranking.Take(topScoresCount)),
                ["local"] = new JArray(ranking.Skip(localFrom).Take(localTo - localFrom + 1))
            });
        }

        static string ReadText(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// The request body as a JSON object; null when the body is empty and not required (a
        /// required one that is missing answers 400).
        /// </summary>
        static JObject ReadJson(HttpListenerRequest request, bool required)
        {
            var text = ReadText(request);
            if (string.IsNullOrWhiteSpace(text))
            {
                if (required)
                    throw new FormatException("empty request body");
                return null;
            }
            using (var reader = new JsonTextReader(new StringReader(text)) { DateParseHandling = DateParseHandling.None })
                return JObject.Load(reader);
        }

        class Reply
        {
            public HttpStatusCode code;
            public byte[] body;
            public string contentType;

            public static Reply Status(HttpStatusCode code)
            {
                return new Reply { code = code };
            }

            public static Reply Json(HttpStatusCode code, object value)
            {
                var text = JsonConvert.SerializeObject(value, jsonSettings);
                return new Reply { code = code, body = Encoding.UTF8.GetBytes(text), contentType = "application/json; charset=utf-8" };
            }

            public static Reply Bytes(byte[] bytes)
            {
                return new Reply { code = HttpStatusCode.OK, body = bytes, contentType = "application/octet-stream" };
            }
        }
    }
}
