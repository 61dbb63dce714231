/*
 * Bundles all the parts of one static object together with the flip flag that RenderDataFactory
 * passes through.
 */
using System.Collections.Generic;

namespace Map.Objects.Static
{
    public class RenderData
    {
        public RenderData(IEnumerable<PartRenderData> parts, bool flip)
        {
            Parts = parts;
            Flip = flip;
        }

        public IEnumerable<PartRenderData> Parts { get; private set; }

        public bool Flip { get; private set; }
    }
}
