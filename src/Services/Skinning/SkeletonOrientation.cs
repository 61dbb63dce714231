/*
 * Two orientation values by declaration order: Nw is 0 and Sw is 1.
 */
namespace Services.Skinning
{
    public enum SkeletonOrientation
    {
        Nw,
        Sw
    }
}
