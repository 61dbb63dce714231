/*
 * Pairs a Spine skin with a set of attachment keys; CharacterDisplayDataFuture creates one for
 * each skeleton from a SkinFuture result and its matching toggles.
 */
using System.Collections.Generic;
using Spine;

namespace Services.Skinning
{
    public class SkeletonDisplayData
    {
        public Skin Skin { get; private set; }
        public IEnumerable<AttachmentKey> Toggles { get; private set; }

        public SkeletonDisplayData(Skin skin, IEnumerable<AttachmentKey> toggles)
        {
            Skin = skin;
            Toggles = toggles;
        }
    }
}
