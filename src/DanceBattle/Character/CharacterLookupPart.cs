/*
 * Resolves an item received from the network into a skin part definition and its pattern, so the
 * skin service can use it as an ILookupPart.
 */
using System;
using Services;
using Services.Definitions;
using Services.Network;
using Services.Skinning;
using Skinning;
using Skinning.BodyParts;
using Zenject;

namespace DanceBattle.Character
{
    public class CharacterLookupPart : ILookupPart
    {
        public CharacterLookupPart(DefinitionService definitionService, ItemReceivedResponse.ItemId itemId)
        {
            // Body parts and clothing come from different definition lookups; any other item type
            // throws, which aborts creating the part.
            switch (itemId.ItemType)
            {
                case global::Services.StuffObtainigService.ItemType.Bodypart:
                    Definition = definitionService.GetBodyPart(itemId.ItemDefId);
                    break;
                case global::Services.StuffObtainigService.ItemType.Subject:
                    Definition = definitionService.GetCloth(itemId.ItemDefId);
                    break;
                default:
                    throw new Exception("Unsupported lookup part type");
            }

            Pattern = itemId.Pattern;
        }

        public string Pattern { get; private set; }
        public ISkinPartDefinition Definition { get; private set; }

        /// <summary>
        /// Zenject factory that builds a part from an item id, with the definition service resolved
        /// by the container.
        /// </summary>
        public class Factory : PlaceholderFactory<ItemReceivedResponse.ItemId, CharacterLookupPart>
        {
            
        }
    }
}
