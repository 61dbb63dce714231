/*
 * Server response whose payload is a list of DanceTestActionResult entries.
 */
using System;
using System.Collections.Generic;
using Services.Network.Responses;

namespace DanceBattle.Test
{
    [Serializable]
    public class GetTestActionsResponse : AServerResponse<List<DanceTestActionResult>>
    {
    }
}
