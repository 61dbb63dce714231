/*
 * Wraps the static Facebook SDK API with methods for checking login state, logging in with the
 * public_profile read permission, logging app events and purchases, and logging out. Login reports
 * its outcome through a bool callback. Calls assume the SDK has been initialized, which
 * InitFacebookTask arranges.
 */
using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;

namespace Services.Social.Facebook
{
    public class FacebookService 
    {
        public FacebookService()
        {
        }


        public bool IsLogedIn()
        {
            return FB.IsLoggedIn;
        }

        public void Login(Action<bool> result)
        {
            List<string> readPermissions = new List<string>() {"public_profile"};
            // The SDK invokes the lambda asynchronously after the login flow ends, and the
            // caller's callback is forwarded along with it.
            FB.LogInWithReadPermissions(readPermissions, x => AuthCallback(x, result));
        }

        private void AuthCallback(ILoginResult result, Action<bool> resultCallback)
        {
            // The login result object is ignored, and success is judged only by FB.IsLoggedIn. Any
            // failure, not just a cancel, reports false.
            if (FB.IsLoggedIn)
            {
                var aToken = AccessToken.CurrentAccessToken;
                Debug.LogFormat("User loged in with token {0}", aToken.UserId);
                resultCallback.Invoke(true);
            }
            else
            {
                Debug.Log("User cancelled login");
                resultCallback.Invoke(false);
            }
        }

        public void LogSimpleEvent(string eventName)
        {
            FB.LogAppEvent(eventName);
        }

        public void LogPurchaise(float amount, string currency, string pid)
        {
            // The product id travels as the "pid" parameter alongside the amount and currency.
            FB.LogPurchase(amount, currency, new Dictionary<string, object>()
            {
                ["pid"] = pid,
            });
        }

        public void Logout()
        {
            FB.LogOut();
        }
    }
}
