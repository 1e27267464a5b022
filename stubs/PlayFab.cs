// Stand-in for the PlayFab client SDK (PlayFab, PlayFab.ClientModels) and the sign-in sample's
// PlayFabAuthService: accounts by email and password, user data per player and title data, kept in
// one JSON file under Application.persistentDataPath. Title data starts from TitleData.json, which
// ships with the game. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab.ClientModels
{
    public class LoginWithEmailAddressRequest { public string Email, Password; }
    public class LoginResult { public string PlayFabId; }
    public class RegisterPlayFabUserRequest { public string Email, Password; }
    public class RegisterPlayFabUserResult { public string PlayFabId; }
    public class SendAccountRecoveryEmailRequest { public string Email; }
    public class SendAccountRecoveryEmailResult { }
    public class GetUserDataRequest { public string PlayFabId; public List<string> Keys; }
    public class GetUserDataResult { public Dictionary<string, UserDataRecord> Data; }
    public class UserDataRecord { public string Value; }
    public class UpdateUserDataRequest { public Dictionary<string, string> Data; }
    public class UpdateUserDataResult { }
    public class GetTitleDataRequest { }
    public class GetTitleDataResult { public Dictionary<string, string> Data; }
}

namespace PlayFab
{
    public class PlayFabError
    {
        public string ApiEndpoint, ErrorMessage;
        public string GenerateErrorReport() => ApiEndpoint + ": " + ErrorMessage;
    }

    public class PlayFabAuthService
    {
        static PlayFabAuthService instance;
        public static PlayFabAuthService Instance => instance ??= new PlayFabAuthService();
    }

    public static class PlayFabAuthenticationAPI
    {
        public static bool IsEntityLoggedIn() => PlayFabClientAPI.session != null;
    }

    public static class PlayFabClientAPI
    {
        class Account { public string Id, Password; public Dictionary<string, string> Data = new Dictionary<string, string>(); }
        class Store { public Dictionary<string, Account> Accounts = new Dictionary<string, Account>(); public Dictionary<string, string> TitleData; }

        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };

        /// <summary>The email of the logged-in account, or null.</summary>
        internal static string session;

        static string StorePath => Path.Combine(Application.persistentDataPath, "playfab.json");

        /// <summary>Runs op on the stored state; op answers a result, or a string that is the error.</summary>
        static void Run<T>(string api, bool needsLogin, Func<Store, object> op, Action<T> resultCallback, Action<PlayFabError> errorCallback)
        {
            var store = File.Exists(StorePath)
                ? JsonSerializer.Deserialize<Store>(File.ReadAllText(StorePath), options)
                : new Store { TitleData = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "TitleData.json"))) };
            var answer = needsLogin && session == null ? "Must be logged in to call this method" : op(store);
            if (answer is string message)
            {
                errorCallback?.Invoke(new PlayFabError { ApiEndpoint = "/Client/" + api, ErrorMessage = message });
                return;
            }
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(StorePath, JsonSerializer.Serialize(store, options));
            resultCallback?.Invoke((T)answer);
        }

        public static void RegisterPlayFabUser(RegisterPlayFabUserRequest request, Action<RegisterPlayFabUserResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run("RegisterPlayFabUser", false, store =>
            {
                // Only empty fields are refused; PlayFab also checks the email's form and the
                // password's length.
                if (string.IsNullOrEmpty(request.Email) || string.IsNullOrEmpty(request.Password)) return "Invalid input parameters";
                if (store.Accounts.ContainsKey(request.Email)) return "Email address not available";
                var account = new Account { Id = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant(), Password = request.Password };
                store.Accounts[request.Email] = account;
                session = request.Email;
                return new RegisterPlayFabUserResult { PlayFabId = account.Id };
            }, resultCallback, errorCallback);

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run("LoginWithEmailAddress", false, store =>
            {
                if (!store.Accounts.TryGetValue(request.Email ?? "", out var account)) return "User not found";
                if (account.Password != request.Password) return "Invalid email address or password";
                session = request.Email;
                return new LoginResult { PlayFabId = account.Id };
            }, resultCallback, errorCallback);

        /// <summary>Nothing is mailed; the answer says whether the address has an account.</summary>
        public static void SendAccountRecoveryEmail(SendAccountRecoveryEmailRequest request, Action<SendAccountRecoveryEmailResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run("SendAccountRecoveryEmail", false, store =>
                string.IsNullOrEmpty(request.Email) ? "Invalid input parameters"
                : store.Accounts.ContainsKey(request.Email) ? new SendAccountRecoveryEmailResult() : (object)"User not found",
                resultCallback, errorCallback);

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run("GetUserData", true, store =>
            {
                // Another player's data comes back whole; PlayFab shows other players only the
                // keys whose permission is Public.
                var account = request.PlayFabId == null ? store.Accounts[session] : store.Accounts.Values.FirstOrDefault(a => a.Id == request.PlayFabId);
                if (account == null) return "User not found";
                return new GetUserDataResult
                {
                    Data = account.Data.Where(d => request.Keys == null || request.Keys.Contains(d.Key))
                        .ToDictionary(d => d.Key, d => new UserDataRecord { Value = d.Value })
                };
            }, resultCallback, errorCallback);

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run("UpdateUserData", true, store =>
            {
                // Each pair is kept as given, with no permission and no check on key names, counts
                // or sizes, which PlayFab applies.
                foreach (var pair in request.Data) store.Accounts[session].Data[pair.Key] = pair.Value;
                return new UpdateUserDataResult();
            }, resultCallback, errorCallback);

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback) =>
            Run("GetTitleData", true, store => new GetTitleDataResult { Data = new Dictionary<string, string>(store.TitleData) },
                resultCallback, errorCallback);
    }
}
