/*
 * Identifies a sensor by type character and byte Id, which MeteoData filters on.
 */
namespace Gnss.Nmea {
    public struct Sensor {
        internal char Type { get; set; }
        internal byte Id { get; set; }
    }
}
