// Stand-in for the PlayFab client SDK: the local server replacement (accounts in the data folder, title settings shipped with the start).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using PlayFab.ClientModels;

namespace PlayFab
{
    internal static class LocalServer
    {
        internal class Failure : Exception
        {
            public readonly int HttpCode;
            public Failure(int httpCode, string message) : base(message) { HttpCode = httpCode; }
        }

        class Account
        {
            public string PlayFabId, Username, PasswordHash, Email, CustomId;
            public Dictionary<string, int> Statistics = new Dictionary<string, int>();
            public Dictionary<string, string> Data = new Dictionary<string, string>();
            public Dictionary<string, int> Currency = new Dictionary<string, int>();
        }

        class Store { public Dictionary<string, Account> Accounts = new Dictionary<string, Account>(); }

        // playfab-title.json beside the program: {"TitleData": {key: string}, "InitialCurrency": {code: amount}}.
        class Title
        {
            public Dictionary<string, string> TitleData = new Dictionary<string, string>();
            public Dictionary<string, int> InitialCurrency = new Dictionary<string, int>();
        }

        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        // The logged-in player, valid only for the accounts file it logged in to.
        static string sessionId, sessionFile;

        static string StorePath { get { return Path.Combine(UnityEngine.Engine.DataFolder, "playfab.json"); } }

        static T Read<T>(string path) where T : new()
        {
            return File.Exists(path) ? JsonSerializer.Deserialize<T>(File.ReadAllText(path), json) : new T();
        }

        static Store Load() { return Read<Store>(StorePath); }

        static Title LoadTitle() { return Read<Title>(Path.Combine(AppContext.BaseDirectory, "playfab-title.json")); }

        static void Save(Store s)
        {
            Directory.CreateDirectory(UnityEngine.Engine.DataFolder);
            File.WriteAllText(StorePath, JsonSerializer.Serialize(s, json));
        }

        internal static string Hash(string text)
        {
            return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text ?? "")));
        }

        static Account Current(Store s)
        {
            Account a;
            if (sessionFile != StorePath || sessionId == null || !s.Accounts.TryGetValue(sessionId, out a))
                throw new Failure(401, "Must be logged in to call this method");
            return a;
        }

        static Account Create(Store s)
        {
            var a = new Account { PlayFabId = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)) };
            a.Currency = new Dictionary<string, int>(LoadTitle().InitialCurrency);
            s.Accounts[a.PlayFabId] = a;
            return a;
        }

        static string Begin(Account a)
        {
            sessionId = a.PlayFabId;
            sessionFile = StorePath;
            return a.PlayFabId;
        }


        public static LoginResult LoginWithCustomID(LoginWithCustomIDRequest r)
        {
            Store s = Load();
            Account a = s.Accounts.Values.FirstOrDefault(x => x.CustomId != null && x.CustomId == r.CustomId);
            if (a == null && !r.CreateAccount)
                throw new Failure(400, "User not found");
            if (a == null)
            {
                a = Create(s);
                a.CustomId = r.CustomId;
                Save(s);
            }
            return new LoginResult { PlayFabId = Begin(a) };
        }

        // An account holds one custom id; linking a new one replaces it.
        public static LinkCustomIDResult LinkCustomID(LinkCustomIDRequest r)
        {
            // No check is made that another account holds the same custom id; PlayFab refuses such
            // a link unless ForceLink is set.
            Store s = Load();
            Current(s).CustomId = r.CustomId;
            Save(s);
            return new LinkCustomIDResult();
        }

        static Account FindUser(Store s, string username)
        {
            return s.Accounts.Values.FirstOrDefault(x => x.Username != null && string.Equals(x.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        public static LoginResult LoginWithPlayFab(LoginWithPlayFabRequest r)
        {
            Account a = FindUser(Load(), r.Username);
            if (a == null || a.PasswordHash != Hash(r.Password))
                throw new Failure(401, "Invalid username or password");
            return new LoginResult { PlayFabId = Begin(a) };
        }

        public static RegisterPlayFabUserResult RegisterPlayFabUser(RegisterPlayFabUserRequest r)
        {
            var details = new List<string>();
            if (r.Username == null || r.Username.Length < 3 || r.Username.Length > 20)
                details.Add("Username must be between 3 and 20 characters.");
            if (r.Password == null || r.Password.Length < 6 || r.Password.Length > 100)
                details.Add("Password must be between 6 and 100 characters.");
            if (!string.IsNullOrEmpty(r.Email) && r.Email.IndexOf('@') < 1)
                details.Add("Email address is not valid.");
            if (details.Count > 0)
                throw new Failure(400, "Invalid input parameters: " + string.Join(" ", details));
            Store s = Load();
            if (FindUser(s, r.Username) != null)
                throw new Failure(409, "Username not available");
            if (!string.IsNullOrEmpty(r.Email) && s.Accounts.Values.Any(x => string.Equals(x.Email, r.Email, StringComparison.OrdinalIgnoreCase)))
                throw new Failure(409, "Email address not available");
            Account a = Create(s);
            a.Username = r.Username;
            a.PasswordHash = Hash(r.Password);
            a.Email = r.Email;
            Save(s);
            return new RegisterPlayFabUserResult { PlayFabId = Begin(a) };
        }

        public static GetAccountInfoResult GetAccountInfo(GetAccountInfoRequest r)
        {
            // The request is ignored and the logged-in account is always returned, unlike PlayFab,
            // which looks up the player named by PlayFabId when one is given.
            Account a = Current(Load());
            return new GetAccountInfoResult { AccountInfo = new UserAccountInfo { PlayFabId = a.PlayFabId, Username = a.Username } };
        }

        public static GetTitleDataResult GetTitleData(GetTitleDataRequest r)
        {
            Current(Load());
            // Keys must be set here; PlayFab returns all title data when Keys is null.
            return new GetTitleDataResult { Data = LoadTitle().TitleData.Where(kv => r.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => kv.Value) };
        }

        public static GetPlayerStatisticsResult GetPlayerStatistics(GetPlayerStatisticsRequest r)
        {
            // A null StatisticNames fails here, where PlayFab returns all of the player's
            // statistics.
            Account a = Current(Load());
            return new GetPlayerStatisticsResult
            {
                Statistics = a.Statistics.Where(kv => r.StatisticNames.Contains(kv.Key))
                    .Select(kv => new StatisticValue { StatisticName = kv.Key, Value = kv.Value }).ToList()
            };
        }

        public static UpdatePlayerStatisticsResult UpdatePlayerStatistics(UpdatePlayerStatisticsRequest r)
        {
            Store s = Load();
            Account a = Current(s);
            foreach (StatisticUpdate u in r.Statistics)
                a.Statistics[u.StatisticName] = u.Value;
            Save(s);
            return new UpdatePlayerStatisticsResult();
        }

        public static GetUserDataResult GetUserData(GetUserDataRequest r)
        {
            Account a = Current(Load());
            // Null Keys fails here, where PlayFab returns all of the player's data.
            return new GetUserDataResult { Data = a.Data.Where(kv => r.Keys.Contains(kv.Key)).ToDictionary(kv => kv.Key, kv => new UserDataRecord { Value = kv.Value }) };
        }

        public static UpdateUserDataResult UpdateUserData(UpdateUserDataRequest r)
        {
            Store s = Load();
            Account a = Current(s);
            // Permission is ignored here, while PlayFab stores it with each key.
            foreach (KeyValuePair<string, string> kv in r.Data)
                a.Data[kv.Key] = kv.Value;
            Save(s);
            return new UpdateUserDataResult();
        }

        public static GetUserInventoryResult GetUserInventory(GetUserInventoryRequest r)
        {
            Account a = Current(Load());
            return new GetUserInventoryResult { VirtualCurrency = LoadTitle().InitialCurrency.Keys.ToDictionary(c => c, c => a.Currency.GetValueOrDefault(c)) };
        }

        // A balance never goes below zero.
        public static ModifyUserVirtualCurrencyResult ChangeCurrency(string code, int amount, bool subtract)
        {
            Store s = Load();
            Account a = Current(s);
            if (code == null || !LoadTitle().InitialCurrency.ContainsKey(code))
                throw new Failure(400, "Invalid input parameters: unknown virtual currency " + code + ".");
            if (amount < 0)
                throw new Failure(400, "Invalid input parameters: Amount must not be negative.");
            int change = subtract ? -amount : amount;
            int balance = a.Currency.GetValueOrDefault(code);
            if (balance + change < 0)
                throw new Failure(409, "Insufficient funds");
            a.Currency[code] = balance + change;
            Save(s);
            return new ModifyUserVirtualCurrencyResult { Balance = balance + change };
        }
    }
}
