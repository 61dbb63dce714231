/*
 * Gift definition that adds a cooldown, copied from the server's free-gift record.
 */
using Services.Network.Responses;

namespace Gifts.Defs
{
    public class FreeGiftDefinition : GiftDefinition
    {
        public FreeGiftDefinition(GiftDefinitionsResponse.GiftDefinitions.FreeGiftDefinition rawDef) : base(rawDef)
        {
            Cooldown = rawDef.cooldown;
        }

        public int Cooldown { get; private set; }
    }
}
