/*
 * Reads the animations JSON from Resources once, in the constructor, and builds a lookup by
 * gender, animation name and left/right side, where each entry holds start, main and end clip
 * names. GetAnimation maps an eight-way character direction onto a side. It then returns that
 * side's animation, or the opposite side's when that one is missing. Unknown genders, names or
 * directions throw, and so do names with neither side set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Map.Objects.Characters;
using Map.Objects.Characters.Directions;
using Newtonsoft.Json;
using UnityEngine;

namespace Services.Animations
{
	public class AnimationService
	{
		/// <summary>
		/// A three-level map: gender, then animation name, then side. A side's value is null when
		/// the config leaves it out.
		/// </summary>
		private readonly Dictionary<CharacterGender, Dictionary<string, Dictionary<AnimationDirection, ComplexAnimation>>> _map;

		public AnimationService()
		{
			// If the asset is missing, or the male or female section is absent, construction
			// throws.
			var text = Resources.Load<TextAsset>( "Configs/animations" ).text;
			var config = JsonConvert.DeserializeObject<AnimationsConfig>( text );
			// Both genders use the same projection. A side missing from the JSON is stored as a
			// null value rather than dropped, and GetAnimation treats a null value the same as a
			// missing key.
			_map = new Dictionary<CharacterGender, Dictionary<string, Dictionary<AnimationDirection, ComplexAnimation>>>
			{
				[CharacterGender.Male] = config.Male.ToDictionary(
					p => p.Key,
					p => new Dictionary<AnimationDirection, ComplexAnimation>
					{
						[AnimationDirection.Left] = p.Value.Left != null ? new ComplexAnimation( p.Value.Left.Start, p.Value.Left.Main, p.Value.Left.End ) : null,
						[AnimationDirection.Right] = p.Value.Right != null ? new ComplexAnimation( p.Value.Right.Start, p.Value.Right.Main, p.Value.Right.End ) : null
					} ),
				[CharacterGender.Female] = config.Female.ToDictionary(
					p => p.Key,
					p => new Dictionary<AnimationDirection, ComplexAnimation>
					{
						[AnimationDirection.Left] = p.Value.Left != null ? new ComplexAnimation( p.Value.Left.Start, p.Value.Left.Main, p.Value.Left.End ) : null,
						[AnimationDirection.Right] = p.Value.Right != null ? new ComplexAnimation( p.Value.Right.Start, p.Value.Right.Main, p.Value.Right.End ) : null
					} )
			};
		}

		public ComplexAnimation GetAnimation( CharacterGender gender, string name, CharacterDirection direction )
		{
			var dir = GetAnimationDirection( direction );
			if ( _map.TryGetValue( gender, out Dictionary<string,Dictionary<AnimationDirection,ComplexAnimation>> gendered ) == false )
			{
				throw new Exception( $"Unknown gender '{gender}'" );
			}
			if ( gendered.TryGetValue( name, out Dictionary<AnimationDirection, ComplexAnimation> animations ) == false )
			{
				throw new Exception( $"Unknown animation '{name}' for gender '{gender}'" );
			}
			// Example: SW maps to Left. If only right is configured, the Left value is null here,
			// so the Right animation is returned by the next check.
			if ( animations.TryGetValue( dir, out ComplexAnimation animation ) && animation != null )
			{
				return animation;
			}
			if ( animations.TryGetValue( dir.Flip(), out animation ) && animation != null )
			{
				return animation;
			}
			throw new Exception( $"Animation '{name}' for gender '{gender}' has neither left nor right direction configured" );
		}

		/// <summary>
		/// N, NE, E and SE count as Right; S, SW, W and NW count as Left.
		/// </summary>
		private AnimationDirection GetAnimationDirection( CharacterDirection direction )
		{
			switch ( direction )
			{
			case CharacterDirection.N:
			case CharacterDirection.NE:
			case CharacterDirection.E:
			case CharacterDirection.SE:
				return AnimationDirection.Right;
			case CharacterDirection.S:
			case CharacterDirection.SW:
			case CharacterDirection.W:
			case CharacterDirection.NW:
				return AnimationDirection.Left;
			default:
				throw new Exception( $"Unknown character direction '{direction}'" );
			}
		}

		public class ComplexAnimation
		{
			public ComplexAnimation( string start, string main, string end )
			{
				Start = start;
				Main = main;
				End = end;
			}

			public string Start { get; private set; }

			public string Main { get; private set; }

			public string End { get; private set; }
		}
	}
}
