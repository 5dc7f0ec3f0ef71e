// Stand-in for the game server's storage (the game's back end): clients, profiles, saves and social links in a folder.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace GameServer
{
    /// <summary>
    /// Everything the server keeps, in "server.json" in its folder, with each profile's save in
    /// "saves/{profileId}.sav". Read once at start, written after every change.
    /// </summary>
    public class Store
    {
        /// <summary>
        /// A device install, by client ID: the profile it plays and, per social network, the user
        /// ID it last signed in with there.
        /// </summary>
        public class Client
        {
            public string profileId;
            public Dictionary<string, string> accounts = new Dictionary<string, string>();
        }

        /// <summary>
        /// A player's profile: the client holding it (the only one allowed to upload), the client
        /// that uploaded the save last, what that upload said, and the last scores posted.
        /// </summary>
        public class Profile
        {
            public string activeClientId;
            public string lastClientId;
            public bool hasSave;
            public int level;
            public int experience;
            public DateTime clientTime;
            public DateTime savedTime;
            public Score score;
        }

        public class Score
        {
            public string name;
            public int characterLevel;
            public int profileLevel;
            public int popularity;
        }

        /// <summary>
        /// A social account, by "network:userId": its name, e-mail, friends' user IDs on the same
        /// network, and the profile it is linked to (null: none yet).
        /// </summary>
        public class Account
        {
            public string network;
            public string userId;
            public string name;
            public string email;
            public string profileId;
            public List<string> friends = new List<string>();
        }

        class Data
        {
            public Dictionary<string, Client> clients = new Dictionary<string, Client>();
            public Dictionary<string, Profile> profiles = new Dictionary<string, Profile>();
            public Dictionary<string, Account> accounts = new Dictionary<string, Account>();
            public List<string> transactions = new List<string>();
        }

        static readonly JsonSerializerSettings fileSettings = new JsonSerializerSettings
        {
            Formatting = Formatting.Indented,
            DateTimeZoneHandling = DateTimeZoneHandling.Utc
        };

        readonly string folder;
        readonly Data data;

        public Store(string folder)
        {
            this.folder = folder;
            Directory.CreateDirectory(Path.Combine(folder, "saves"));
            var path = DataPath();
            data = File.Exists(path) ? JsonConvert.DeserializeObject<Data>(File.ReadAllText(path), fileSettings) : new Data();
        }

        public Client FindClient(string clientId)
        {
            Client client;
            return data.clients.TryGetValue(clientId, out client) ? client : null;
        }

        public Profile FindProfile(string profileId)
        {
            Profile profile;
            return profileId != null && data.profiles.TryGetValue(profileId, out profile) ? profile : null;
        }

        public Account FindAccount(string network, string userId)
        {
            Account account;
            return data.accounts.TryGetValue(AccountKey(network, userId), out account) ? account : null;
        }

        public IEnumerable<KeyValuePair<string, Profile>> profiles
        {
            get { return data.profiles; }
        }

        public IEnumerable<Account> accounts
        {
            get { return data.accounts.Values; }
        }

        /// <summary>
        /// Registers a client with a new profile of its own, held by it.
        /// </summary>
        public Client AddClient(string clientId)
        {
            var profileId = Guid.NewGuid().ToString("N");
            data.profiles[profileId] = new Profile { activeClientId = clientId };
            var client = new Client { profileId = profileId };
            data.clients[clientId] = client;
            return client;
        }

        public Account AddAccount(string network, string userId)
        {
            var account = new Account { network = network, userId = userId };
            data.accounts[AccountKey(network, userId)] = account;
            return account;
        }

        /// <summary>
        /// Records a transaction ID; false when it was recorded before.
        /// </summary>
        public bool AddTransaction(string transactionId)
        {
            if (data.transactions.Contains(transactionId))
                return false;
            data.transactions.Add(transactionId);
            return true;
        }

        public byte[] ReadSave(string profileId)
        {
            return File.ReadAllBytes(SavePath(profileId));
        }

        public void WriteSave(string profileId, byte[] save)
        {
            WriteAtomically(SavePath(profileId), save);
        }

        public void Commit()
        {
            WriteAtomically(DataPath(), System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(data, fileSettings)));
        }

        string DataPath()
        {
            return Path.Combine(folder, "server.json");
        }

        string SavePath(string profileId)
        {
            return Path.Combine(folder, "saves", profileId + ".sav");
        }

        static string AccountKey(string network, string userId)
        {
            return network + ":" + userId;
        }

        static void WriteAtomically(string path, byte[] bytes)
        {
            var temp = path + ".tmp";
            File.WriteAllBytes(temp, bytes);
            File.Move(temp, path, true);
        }
    }
}
