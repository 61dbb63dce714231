/*
 * Two particle render modes: Billboard is 0 and StreachedBillboard is 1.
 */
namespace UiParticles
{
    public enum UiParticleRenderMode
    {
        Billboard,
        StreachedBillboard
    }
}
