// Stand-in for the engine's (UnityEngine) Social API and its local user: signed out until the
// host signs the user in with Social.localUser.Authenticate.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; set; }
            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                callback?.Invoke(true);
            }
        }

        private static readonly LocalUser user = new LocalUser();
        public static ILocalUser localUser => user;
        internal static void SignOut() => user.authenticated = false;
    }
}
