/*
 * Extension that swaps Left and Right animation directions, and throws on any other value instead
 * of returning something unchanged.
 */
using System;

namespace Services.Animations
{
    public static class AnimationDirectionUtil
	{
		public static AnimationDirection Flip( this AnimationDirection direction )
		{
			switch ( direction )
			{
			case AnimationDirection.Left:
				return AnimationDirection.Right;
			case AnimationDirection.Right:
				return AnimationDirection.Left;
			default:
				throw new Exception( $"Unknown animation direction '{direction}'" );
			}
		}
	}
}
