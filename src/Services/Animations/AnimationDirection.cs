/*
 * Horizontal facing for animations, with Left as zero and Right as one.
 */
namespace Services.Animations
{
    public enum AnimationDirection
    {
        Left,
        Right
    }
}
