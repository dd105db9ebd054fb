// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms.ILocalUser: no game service, sign-in fails.
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly ILocalUser user = new LocalUser();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        private class LocalUser : ILocalUser
        {
            public void Authenticate(Action<bool> callback)
            {
                Debug.Log("Social.localUser.Authenticate: no game service here");
                if (callback != null)
                {
                    callback(false);
                }
            }
        }
    }
}
