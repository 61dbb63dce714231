/*
 * Plain data holder for startup results: initial character state, a dropped-dance-session flag and
 * a rating reduction.
 */
using Network.Responses;
using static Services.Network.ItemReceivedResponse;

namespace Installers
{
    public class ZeroSceneInitQueueData
    {
        public GetMyCharacterStateResponse.MyCharacterState CharacterInitialState;
        public bool DanceSessionDropped;
        public int RatingReduced;
    }
}
