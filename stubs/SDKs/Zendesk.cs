// Stand-in for the Zendesk SDK (ZendeskSDK; src holds parts of it that derive from
// ZDKBaseComponent): support requests are not sent anywhere. A created request is logged, kept,
// and answered as created; the native calls answer that no native SDK is present.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace ZendeskSDK
{
    public class ZDKError
    {
        public ZDKError(string description) { Description = description; }
        public string Description { get; }
    }

    public abstract class ZDKBaseComponent
    {
        protected virtual string GetAndroidClass() => null;
        protected virtual string GetIOsMethodPrefix() => null;

        protected T Get<T>(string method, params object[] args) => default;

        protected void CallIOS(string method, Action<byte[], ZDKError> callback, params object[] args) =>
            callback?.Invoke(null, new ZDKError($"{GetIOsMethodPrefix()}.{method}: no native SDK on this platform"));
    }

    public class ZDKConfig
    {
        public static void Initialize(GameObject gameObject, string zendeskUrl, string applicationId, string oauthClientId) =>
            Debug.Log($"[Zendesk] Initialize {zendeskUrl}");

        public static void AuthenticateAnonymousIdentity(string name, string email) => Debug.Log($"[Zendesk] identity {name}");

        public static void CallbackResponse(string results) => Debug.Log($"[Zendesk] callback {results}");
    }

    public class ZDKCreateRequest
    {
        public ZDKCreateRequest(string email, string subject, string description)
        {
            Email = email;
            Subject = subject;
            Description = description;
        }

        public string Email { get; }
        public string Subject { get; }
        public string Description { get; }
    }

    public class ZDKRequestProvider
    {
        /// <summary>The requests the game created, in order.</summary>
        public static List<ZDKCreateRequest> CreatedRequests { get; } = new List<ZDKCreateRequest>();

        public static void CreateRequest(ZDKCreateRequest request, Action<Hashtable, ZDKError> callback)
        {
            CreatedRequests.Add(request);
            Debug.Log($"[Zendesk] request created: {request.Subject}\n{request.Description}");
            callback?.Invoke(new Hashtable { { "id", CreatedRequests.Count.ToString() }, { "subject", request.Subject } }, null);
        }
    }
}
