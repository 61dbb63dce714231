/*
 * Describes what a map bubble shows: an icon, a title, a message with its object array, a masked
 * flag and a color set, plus an Avoided event and Clear.
 */
using System;
using static Common.ResourceProvider;
using UnityEngine;

namespace Ui.MetaMap.Bubble
{
    public interface IBubbleData
    {
        Sprite Icon { get; }
        string Title { get; }
        string Message { get; }
        object[] MessageObjects { get; }
        bool IsMasked { get; }
        BubbleViewColorSet ColorSet { get; }

        event Action Avoided;

        void Clear();
    }
}
