/*
 * Serializable holder of a pattern id plus primary and secondary color strings.
 */
using System;

namespace Services.Network.Responses
{
    [Serializable]
    public class ColorBaseData
    {
        public string pattern_id;
        public string primary;
        public string secondary;
    }
}
