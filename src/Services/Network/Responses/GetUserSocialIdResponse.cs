/*
 * The payload holds three plain fields, uid, mob_id and current_cid, with no renaming attributes.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public class GetUserSocialIdResponse: AServerResponse<GetUserSocialIdResponse.GetUserSocialIdResponseResult>
    {
        [System.Serializable]
        public class GetUserSocialIdResponseResult
        {
            public int uid;
            public string mob_id;
            public int current_cid;
        }
    }
}
