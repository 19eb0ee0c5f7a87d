// Stand-in for the Facebook SDK sign-in: Init completes at once, login signs in the local user (no friends), logout signs out.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result);

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        public string UserId { get; private set; }

        internal AccessToken(string userId)
        {
            UserId = userId;
        }
    }

    public interface ILoginResult
    {
        bool Cancelled { get; }

        string Error { get; }

        AccessToken AccessToken { get; }
    }

    public static class FB
    {
        // The user id the stand-in signs in as.
        const string LocalUserId = "local";

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get
            {
                return AccessToken.CurrentAccessToken != null;
            }
        }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>Signs in as the local user (user id "local", no friends) and answers not cancelled, no error.</summary>
        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null,
            FacebookDelegate<ILoginResult> callback = null)
        {
            AccessToken.CurrentAccessToken = new AccessToken(LocalUserId);
            if (callback != null)
            {
                callback(new LoginResult(AccessToken.CurrentAccessToken));
            }
        }

        public static void LogOut()
        {
            AccessToken.CurrentAccessToken = null;
        }

        class LoginResult : ILoginResult
        {
            public bool Cancelled { get { return false; } }

            public string Error { get { return null; } }

            public AccessToken AccessToken { get; private set; }

            public LoginResult(AccessToken token)
            {
                AccessToken = token;
            }
        }
    }
}
