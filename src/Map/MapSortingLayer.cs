namespace Map
{
    /// <summary>
    /// The renderer sorting layers of the map, from the ground up; Name is the layer's name in the
    /// project settings.
    /// </summary>
    public sealed class MapSortingLayer
    {
        public static readonly MapSortingLayer Floor = new MapSortingLayer("Floor");
        public static readonly MapSortingLayer Cover = new MapSortingLayer("Cover");
        public static readonly MapSortingLayer Wall = new MapSortingLayer("Wall");
        public static readonly MapSortingLayer WallObject = new MapSortingLayer("WallObject");
        public static readonly MapSortingLayer Isometric = new MapSortingLayer("Isometric");

        private MapSortingLayer(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
