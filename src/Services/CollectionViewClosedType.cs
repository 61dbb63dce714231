/*
 * How a collection view was closed: with Close or with Back.
 */
namespace Services
{
    public enum CollectionViewClosedType
    {
        Close,
        Back
    }
}
