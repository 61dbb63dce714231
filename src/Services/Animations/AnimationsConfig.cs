/*
 * The JSON shape of the animations config: male and female maps from animation name to a left and
 * a right variant. Each variant names its start, main and end pieces, and a side left out of the
 * JSON stays null.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Services.Animations
{
	public class AnimationsConfig
	{
		[JsonProperty( "male" )]
		public Dictionary<string, DoubleSideAnimation> Male;

		[JsonProperty( "female" )]
		public Dictionary<string, DoubleSideAnimation> Female;

		public class DoubleSideAnimation
		{
			[JsonProperty( "left" )]
			public SingleSideAnimation Left;

			[JsonProperty( "right" )]
			public SingleSideAnimation Right;

			public class SingleSideAnimation
			{
				[JsonProperty( "start" )]
				public String Start;

				[JsonProperty( "main" )]
				public string Main;

				[JsonProperty( "end" )]
				public string End;
			}
		}
	}
}
