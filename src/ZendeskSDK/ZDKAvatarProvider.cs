/*
 * Fetches an avatar image through the iOS side of the base Zendesk component. GetAvatar sends the
 * URL and a bytes-or-error callback as a "getAvatar" call under the "_zendeskAvatarProvider"
 * prefix, using one lazily created shared instance. No Android class name is supplied.
 */
using System;

namespace ZendeskSDK
{
    public class ZDKAvatarProvider : ZDKBaseComponent
    {
        private static ZDKAvatarProvider _instance = null;

        private static ZDKAvatarProvider instance()
        {
            if (_instance != null)
                return _instance;

            _instance = new ZDKAvatarProvider();

            return _instance;
        }

        protected override string GetAndroidClass()
        {
            return null;
        }

        protected override string GetIOsMethodPrefix()
        {
            return "_zendeskAvatarProvider";
        }

        public static void GetAvatar(string avatarUrl, Action<byte[], ZDKError> callback)
        {
            instance().CallIOS("getAvatar", callback, avatarUrl);
        }
    }
}
