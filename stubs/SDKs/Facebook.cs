// Stand-in for the Facebook SDK (Facebook.Unity): sign-in is not rebuilt. Init calls back
// initialized, nobody is logged in, a log-in attempt answers cancelled, and app events and
// purchases are written to the log.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public interface IResult
    {
        string Error { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
        AccessToken AccessToken { get; }
    }

    public class AccessToken
    {
        /// <summary>
        /// This stub never sets it, so it stays null; the SDK fills it in after a log-in.
        /// </summary>
        public static AccessToken CurrentAccessToken { get; private set; }
        public string UserId { get; private set; }
    }

    internal class CancelledLogin : ILoginResult
    {
        public string Error => null;
        public bool Cancelled => true;
        public AccessToken AccessToken => null;
    }

    public sealed class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => false;

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            IsInitialized = true;
            // onHideUnity is never called in this stub, whereas the SDK calls it when its dialogs
            // hide or show the game.
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Debug.Log("[FB] ActivateApp");

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Debug.Log("[FB] LogInWithReadPermissions: cancelled");
            callback?.Invoke(new CancelledLogin());
        }

        public static void LogOut() => Debug.Log("[FB] LogOut");

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null) =>
            Debug.Log($"[FB] LogAppEvent {logEvent}");

        public static void LogPurchase(float logPurchase, string currency = null, Dictionary<string, object> parameters = null) =>
            Debug.Log($"[FB] LogPurchase {logPurchase} {currency}");
    }
}
