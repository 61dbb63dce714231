/*
 * Holds the type keys of known locations as instance fields; LocationService compares specifier
 * types against them, treating "home" as the character's own home when switched to by type.
 */
namespace Services.Location
{
    public class LocationsList
    {
        public readonly string Home = "home";
        public readonly string Beauty = "beauty_saloon";
        public readonly string Club = "club";
        public readonly string Office = "business_center";
        public readonly string Shop = "shop";
        public readonly string Residential = "residential";
        public readonly string Entertainment = "entertainment";
        public readonly string Gambling = "gambling";
        public readonly string Vip = "vip";
        public readonly string Garage = "garage";
    }
}
