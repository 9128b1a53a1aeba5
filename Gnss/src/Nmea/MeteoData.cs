/*
 * Exposes weather readings from an internal list of sensor samples as typed properties. Each value
 * getter scans Sensors for the first entry whose Sensor.Type matches a fixed character, with the
 * rain properties also matching Sensor.Id, and returns NaN when none is found. Unit getters either
 * read that entry's Units or return fixed strings that ignore the data. Only code in the same
 * assembly can fill Sensors, and every read rescans it, so nothing is cached.
 */
using System.Collections.Generic;
using System.Linq;

namespace Gnss.Nmea {
    public class MeteoData {
        public string Id { get; set; }

        public double Temp
        {
            get
            {
                // Only the first 'C' entry counts, so later duplicates are ignored. A missing
                // reading is NaN, not zero, so callers should test with double.IsNaN.
                SensorData data = Sensors.FirstOrDefault(t => t.Sensor.Type == 'C');
                if (data != null) return data.Value;
                return double.NaN;
            }
        }

        public char TempUnits
        {
            get
            {
                SensorData data = Sensors.FirstOrDefault(t => t.Sensor.Type == 'C');
                if (data != null) return data.Units;
                // '\0' stands for no 'C' entry, matching Temp's NaN.
                return '\0';
            }
        }

        public double Press
        {
            get
            {
                SensorData data = Sensors.FirstOrDefault(t => t.Sensor.Type == 'P');
                if (data != null) return data.Value;
                return double.NaN;
            }
        }

        public string PressUnits
        {
            get
            {
                SensorData data = Sensors.FirstOrDefault(t => t.Sensor.Type == 'P');
                if (data != null)
                {
                    // A Units value of 'B' maps to "bar" and 'P' maps to "Pa". Any other character
                    // yields an empty string, the same result as a missing sensor.
                    if (data.Units == 'B') return "bar";
                    if (data.Units == 'P') return "Pa";
                }
                return string.Empty;
            }
        }

        public double Hum
        {
            get
            {
                SensorData data = Sensors.FirstOrDefault(t => t.Sensor.Type == 'H');
                if (data != null) return data.Value;
                return double.NaN;
            }
        }
        public string HumUnits
        {
            // Fixed, so it is returned even when Hum is NaN.
            get { return "%"; }
        }

        public double WindDir
        {
            get
            {
                SensorData data = Sensors.FirstOrDefault(t => t.Sensor.Type == 'A');
                if (data != null) return data.Value;
                return double.NaN;
            }
        }
        public string WindDirUnits
        {
            get { return "deg"; }
        }

        public double WindSpeed
        {
            get
            {
                SensorData data = Sensors.FirstOrDefault(t => t.Sensor.Type == 'S');
                if (data != null) return data.Value;
                return double.NaN;
            }
        }
        public string WindSpeedUnits
        {
            get { return "m/s"; }
        }

        public double Rg
        {
            get
            {
                // Type 'V' entries are told apart by Sensor.Id: Id 0 feeds Rg and Id 1 feeds Rg1.
                // A 'V' entry with any other Id is never exposed.
                SensorData data = Sensors.FirstOrDefault(t => t.Sensor.Type == 'V' && t.Sensor.Id == 0);
                if (data != null) return data.Value;
                return double.NaN;
            }
        }

        public string RgUnits
        {
            get { return "mm"; }
        }

        public double Rg1
        {
            get
            {
                SensorData data = Sensors.FirstOrDefault(t => t.Sensor.Type == 'V' && t.Sensor.Id == 1);
                if (data != null) return data.Value;
                return double.NaN;
            }
        }
        public string Rg1Units
        {
            get { return "hits/cm"; }
        }

        /// <summary>
        /// The property has no setter, but the list stays mutable. The getters above see additions
        /// on their next read.
        /// </summary>
        internal List<SensorData> Sensors { get; } = new List<SensorData>();
    }
}
