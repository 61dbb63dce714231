/*
 * Sends player feedback as support requests through ZendeskSDK. Init configures the SDK on this
 * game object and registers an anonymous identity keyed by the injected character id. SendFeedback
 * builds a description from the rating, the feedback text and device details, submits it, and logs
 * the outcome. MakeResultString flattens the callback result into text for that log.
 */
using System.Collections;
using Services;
using UnityEngine;
using Zenject;

namespace Zendesk
{
    public class ZendeskManager : MonoBehaviour
    {
        [Inject] private CharacterStateService _characterStateService;
        [Inject] private CharacterStatsService _characterStatsService;
        
        private const string ZENDESK_URL = "https://support.example";
        private const string APPLICATION_ID = "YOUR_ZENDESK_APPLICATION_ID";
        private const string OAUTH_CLIENT_ID = "YOUR_ZENDESK_OAUTH_CLIENT_ID";
        private const string EMAIL = "feedback@support.example";
        private const string SUBJECT = "Game Rate";

        /// <summary>
        /// Initializes ZDKConfig with this game object and the connection constants, then
        /// authenticates an anonymous identity that uses the character id as its name.
        /// </summary>
        public void Init()
        {
            ZendeskSDK.ZDKConfig.Initialize(gameObject, ZENDESK_URL, APPLICATION_ID, OAUTH_CLIENT_ID);
            ZendeskSDK.ZDKConfig.AuthenticateAnonymousIdentity(_characterStateService.CharacterId.ToString(), "UserMail@example.com");
        }

        private void OnZendeskCallback(string results)
        {
            ZendeskSDK.ZDKConfig.CallbackResponse(results);
        }

        /// <summary>
        /// Returns nothing; success or failure only reaches the debug log through the request
        /// callback.
        /// </summary>
        public void SendFeedback(int gameRate, string feedback = "")
        {
            // Verbatim interpolated string: it starts with a newline and keeps each line's leading
            // indentation. An empty feedback leaves the Description line blank, and the date is
            // local time.
            string description =
                $@"
            Sanded Date: {System.DateTime.Now}
            Description: {feedback}
            Game Rate: {gameRate}
            User Id: {_characterStateService.CharacterId}
            Application Version: {Application.version}
            Device Model: {SystemInfo.deviceModel}
            Device RAM Amount: {SystemInfo.systemMemorySize}
            Device Resolution: {Screen.currentResolution}
            Device OS Version: {SystemInfo.operatingSystem}";
            
            ZendeskSDK.ZDKCreateRequest createRequest = new ZendeskSDK.ZDKCreateRequest(EMAIL, SUBJECT, description);
            ZendeskSDK.ZDKRequestProvider.CreateRequest(createRequest, (Hashtable result, ZendeskSDK.ZDKError error) => {
                if (error != null) {
                    Debug.Log("ERROR: ZDKRequestProvider.CreateRequest - " + error.Description);
                } else {
                    Debug.Log("ZDKRequestProvider.CreateRequest Successful Callback - " +  MakeResultString(result));
                }
            });
        }
        
        /// <summary>
        /// Recursively renders a value: null becomes "null", Hashtables become {key: value, } and
        /// ArrayLists become [item, ], anything else uses its default string form. Example: a
        /// Hashtable with id 5 and tags [a] gives "{id: 5, tags: [a, ], }". Types are matched by
        /// exact name, so subclasses fall through to the default form.
        /// </summary>
        private string MakeResultString(System.Object obj)
        {
            if (obj == null)
            {
                return "null";
            }

            if (obj.GetType().Name == "Hashtable") {

                Hashtable hashtable = (Hashtable)obj;
                string description = "{";
                // The foreach casts each key to string, so every key must be a string; entry order
                // follows the Hashtable and is not fixed.
                foreach(string key in hashtable.Keys) {
                    description += $"{key}: {MakeResultString(hashtable[key])}, ";
                }
                description += "}";

                return description;
            }

            if (obj.GetType().Name == "ArrayList") {

                ArrayList arrayList = (ArrayList)obj;
                string description = "[";
                foreach(System.Object o in arrayList) {
                    description += $"{MakeResultString(o)}, ";
                }
                description += "]";

                return description;
            }

            return $"{obj}";
        }
    }
}
