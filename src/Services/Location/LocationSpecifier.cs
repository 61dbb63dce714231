/*
 * Pairs a location type key with a numeric id that defaults to 0; both are fixed after
 * construction, and ToString gives the form used in the log lines.
 */
namespace Services.Location
{
    public class LocationSpecifier
    {
        public LocationSpecifier(string type, int id = 0)
        {
            Type = type;
            Id = id;
        }

        public string Type { get; private set; }

        public int Id { get; private set; }

        public override string ToString()
        {
            return string.Format("[LocationSpecifier: Type={0}, Id={1}]", Type, Id);
        }
    }
}
