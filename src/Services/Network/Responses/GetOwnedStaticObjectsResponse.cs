/*
 * Reply listing owned static objects as object ids with amounts, plus a count for each type.
 */
using System;
using System.Collections.Generic;

namespace Services.Network.Responses
{
    [Serializable]
    public sealed class GetOwnedStaticObjectsResponse : AServerResponse<GetOwnedStaticObjectsResponse.OwnedStaticObjectData>
    {
        [Serializable]
        public sealed class OwnedStaticObjectData
        {
            /// <summary>
            /// Both lists start empty, so an absent key leaves an empty list rather than null.
            /// </summary>
            public List<OidAmount> objects = new List<OidAmount>();
            public List<CountType> objects_type = new List<CountType>();
        }

        [Serializable]
        public sealed class OidAmount
        {
            public string oid;
            public int amount;
        }

        [Serializable]
        public sealed class CountType
        {
            public string type;
            public int count;
        }
    }
}
