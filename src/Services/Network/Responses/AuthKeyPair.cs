/*
 * Serializable pair of an integer public id and a token string, used as the result of
 * CreateKeyPairResponse.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class AuthKeyPair
    {
        public int publicId;
        public string token;
    }
}
