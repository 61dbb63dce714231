/*
 * Gives a sound value identity: two instances are equal when both type and id match, and the hash
 * is built from the same two fields, so instances can serve as dictionary or set keys.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Services.Sound
{
    public class SoundInfo
    {
        /// <summary>
        /// Both public fields feed equality and the hash, so changing them while an instance sits
        /// in a hashed collection breaks lookups.
        /// </summary>
        public SoundType SoundType;
        public string SoundId;

        public override bool Equals(object obj)
        {
            var info = obj as SoundInfo;
            
            if (info == null)
            {
                return false;
            }
            return info.SoundId == this.SoundId && info.SoundType == this.SoundType;
        }

        public override int GetHashCode()
        {
            var hashCode = -1862631307;
            hashCode = hashCode * -1521134295 + this.SoundType.GetHashCode();
            // EqualityComparer handles a null SoundId without throwing, so instances with no id
            // still hash.
            hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(this.SoundId);
            return hashCode;
        }
    }
}
