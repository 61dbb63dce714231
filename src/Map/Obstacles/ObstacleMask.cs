/*
 * Wraps an int bit set describing which obstacle layers a cell or object uses. Named masks, some
 * combining several bits, are built from private bit constants. Operators combine, toggle and
 * compare masks, and a lookup maps type strings to masks.
 */
namespace Map.Obstacles
{
	public struct ObstacleMask
	{
		private const int NONE_BIT = 0;
		private const int FLOOR_BIT = 1 << 0;
		private const int COVER_BIT = 1 << 1;
		private const int MAP_OBJECT_BIT = 1 << 2;
		private const int WALL_BIT = 1 << 3;
		private const int WALL_OBJECT_BIT = 1 << 4;

		public int Value { get; private set; }

		private ObstacleMask(int value)
		{
			// Before C# 11 a struct constructor must assign the whole value before it may call the
			// auto-property setter; this line does that.
			this = new ObstacleMask();
			Value = value;
		}

		public static readonly ObstacleMask None = new ObstacleMask(NONE_BIT);
		public static readonly ObstacleMask Floor = new ObstacleMask(FLOOR_BIT);
		public static readonly ObstacleMask Cover = new ObstacleMask(COVER_BIT);
		public static readonly ObstacleMask MapObject = new ObstacleMask(MAP_OBJECT_BIT);
		/// <summary>
		/// Wall also carries the map-object bit, so it intersects MapObject.
		/// </summary>
		public static readonly ObstacleMask Wall = new ObstacleMask(WALL_BIT | MAP_OBJECT_BIT);
		public static readonly ObstacleMask WallObject = new ObstacleMask(WALL_OBJECT_BIT);

		/// <summary>
		/// Combines the MapObject and Wall bits: the layers that block a path step.
		/// </summary>
		public static readonly ObstacleMask AwatarPath = new ObstacleMask(MapObject.Value | Wall.Value);

		/// <summary>
		/// Bitwise OR. Overlapping inputs, such as Wall plus MapObject sharing the map-object bit,
		/// are logged as an error but still merged.
		/// </summary>
		public static ObstacleMask operator +(ObstacleMask a, ObstacleMask b)
		{
			if((a.Value & b.Value) != NONE_BIT)
			{
				string aStr = System.Convert.ToString(a.Value, 2);
				string bStr = System.Convert.ToString(b.Value, 2);

				string msg = string.Format("ObstacleMask intersection: {0} {1}",
					aStr,
					bStr);

				UnityEngine.Debug.LogError(msg);
			}

			return new ObstacleMask(a.Value | b.Value);
		}

		/// <summary>
		/// Bitwise XOR. When b's bits are all set in a this removes them; any bit of b missing from
		/// a gets set instead.
		/// </summary>
		public static ObstacleMask operator -(ObstacleMask a, ObstacleMask b)
		{
			return new ObstacleMask(a.Value ^ b.Value);
		}

		public static bool operator ==(ObstacleMask a, ObstacleMask b)
		{
			return a.Value == b.Value;
		}

		public static bool operator !=(ObstacleMask a, ObstacleMask b)
		{
			return a.Value != b.Value;
		}

		public bool Intersects(ObstacleMask other)
		{
			return (Value & other.Value) != NONE_BIT;
		}

		public override bool Equals(object obj)
		{
			if(!(obj is ObstacleMask))
				return false;

			ObstacleMask other = (ObstacleMask)obj;

			return other.Value == Value;
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		/// <summary>
		/// Maps a lowercase type string to its mask and throws on any other string.
		/// </summary>
		public static ObstacleMask GetObstacleMask(string obstacleType)
		{
			switch(obstacleType)
			{
				case "floor":
					return global::Map.Obstacles.ObstacleMask.Floor;

				case "cover":
					return global::Map.Obstacles.ObstacleMask.Cover;

				case "map_object":
					return global::Map.Obstacles.ObstacleMask.MapObject;

				case "wall":
					return global::Map.Obstacles.ObstacleMask.Wall;

				case "wall_object":
					return global::Map.Obstacles.ObstacleMask.WallObject;

				case "none":
					return global::Map.Obstacles.ObstacleMask.None;

				default:
					string msg = "unsupported obstacle_type: " + obstacleType;
					throw new System.ArgumentOutOfRangeException(msg);
			}
		}
	}
}
