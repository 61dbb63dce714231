/*
 * Returns up to three wished items as the fixed fields slot_1 to slot_3 rather than as a list, so
 * a slot missing from the payload stays null.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public class GetWishedItemsResponse: AServerResponse<GetWishedItemsResponse.WishedItemsData> 
    {
        [Serializable]
        public sealed class WishedItemsData
        {
            public WishedItem slot_1;
            public WishedItem slot_2;
            public WishedItem slot_3;
        }

        [Serializable]
        public sealed class WishedItem
        {
            public Subject subject;
            public double locked_ts;
        }
        
        /// <summary>
        /// Holds a subject's sid with its limit, received and remaining counts as separate ints;
        /// none of them is derived from the others here.
        /// </summary>
        [Serializable]
        public sealed class Subject
        {
            public string sid;
            public int limit_count;
            public int receive_count;
            public int remain;
        }
 
    }
}
