/*
 * Copies one server gift record into read-only properties: id, UI keys, sort order and the content
 * it grants.
 */
using Services.Network.Responses;

namespace Gifts.Defs
{
    public class GiftDefinition
    {
        public GiftDefinition(GiftDefinitionsResponse.GiftDefinitions.GiftDefinition rawDef)
        {
            Id = rawDef.gift_id;
            ButtonKey = rawDef.button_key;
            NotificationKey = rawDef.notification_key;
            Order = rawDef.order;

            // The nested content record becomes its own object, holding the bundle id and the
            // amount granted.
            Content = new ContentDefinition(rawDef.content);
        }

        public string Id { get; private set; }
        public string ButtonKey { get; private set; }
        public string NotificationKey { get; private set; }
        public int Order { get; private set; }

        public ContentDefinition Content { get; private set; }

        /// <summary>
        /// Holds the bundle a gift grants and how many of it, read from the raw content record.
        /// </summary>
        public class ContentDefinition
        {
            public ContentDefinition(GiftDefinitionsResponse.GiftDefinitions.GiftDefinition.GiftContentDefinition rawDef)
            {
                BundleId = rawDef.bundle_id;
                Amount = rawDef.amount;
            }

            public string BundleId { get; private set; }
            public int Amount { get; private set; }
        }
    }
}
