/*
 * Reply whose result is a list of QuestLockerData.
 */
using System.Collections.Generic;
using Services.Quests.Data;

namespace Services.Network.Responses
{
    public class GetQuestsInfoResponse
        : AServerResponse<List<QuestLockerData>>
    {
        
    }
}
