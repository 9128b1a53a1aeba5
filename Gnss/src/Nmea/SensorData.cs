/*
 * One reading: its source sensor, numeric value and units character.
 */
namespace Gnss.Nmea {
    public class SensorData
    {
        internal Sensor Sensor { get; set; }
        internal double Value { get; set; }
        internal char Units { get; set; }
    }
}
