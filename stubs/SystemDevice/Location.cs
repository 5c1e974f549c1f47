// Stand-in for System.Device.Location of the .NET Framework (System.Device.dll), which Mono lacks.
// Only the members the engine uses (RestAPI, AccessMgr). There is no location sensor here: a
// watcher reports an unknown position.
namespace System.Device.Location
{
    public class GeoCoordinate
    {
        public static readonly GeoCoordinate Unknown = new GeoCoordinate();

        public double Latitude { get; set; } = double.NaN;

        public double Longitude { get; set; } = double.NaN;

        public bool IsUnknown
        {
            get { return double.IsNaN(Latitude) || double.IsNaN(Longitude); }
        }
    }

    public class GeoPosition<T>
    {
        public GeoPosition(DateTimeOffset timestamp, T position)
        {
            Timestamp = timestamp;
            Location = position;
        }

        public T Location { get; set; }

        public DateTimeOffset Timestamp { get; set; }
    }

    public class GeoCoordinateWatcher
    {
        public GeoPosition<GeoCoordinate> Position { get; } = new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, GeoCoordinate.Unknown);
    }
}
