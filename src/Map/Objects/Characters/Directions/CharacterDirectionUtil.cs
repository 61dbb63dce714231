/*
 * Decides whether a character's skeleton is mirrored for a given facing. N, NE, E and SE return
 * true, and S, SW, W and NW return false. Any other enum value, such as an integer cast to
 * CharacterDirection, throws.
 */
using System;
using UnityEngine;

namespace Map.Objects.Characters.Directions
{
    public static class CharacterDirectionUtil
    {
        public static bool ShouldFlipSkeleton(this CharacterDirection direction)
        {
            switch (direction)
            {
                case CharacterDirection.N:
                case CharacterDirection.NE:
                case CharacterDirection.E:
                case CharacterDirection.SE:
                    return true;
                
                case CharacterDirection.S:
                case CharacterDirection.SW:
                case CharacterDirection.W:
                case CharacterDirection.NW:
                    return false;    
                
                default:
                    throw new Exception($"Unknown character direction '{direction}'");
            }
        }
    }
}
