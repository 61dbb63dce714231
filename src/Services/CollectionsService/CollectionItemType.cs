/*
 * Kinds of collection item: subject, object, body part, interaction or a whole collection.
 */
namespace Services.CollectionsService
{
    public enum CollectionItemType
    {
        Subject,
        Object,
        BodyPart,
        Interaction,
        Collection
    }
}
