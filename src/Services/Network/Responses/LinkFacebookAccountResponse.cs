/*
 * The payload pairs a publicId string with an fb_id string, both named as plain fields.
 */
namespace Services.Network.Responses
{
    [System.Serializable]
    public sealed class LinkFacebookAccountResponse : AServerResponse<LinkFacebookAccountResponse.LinkFacebookAccountData>
    {
        [System.Serializable]
        public sealed class LinkFacebookAccountData
        {
            public string publicId;
            public string fb_id;
        }
    }
}
