using System.Collections.Generic;
using System.Linq;
using Gnss.Messages;

namespace ReceiverControls.MsgOut
{
    /// <summary>
    /// Catalogue of the messages that can be added to a custom output set: the TELNEREN messages
    /// this program decodes (DorvoTor GnssMsgDecoder), by group.
    /// </summary>
    public static class MessagesDict
    {
        /// <summary>
        /// Format -> group -> message name -> description. A new dictionary on each read.
        /// </summary>
        public static Dictionary<MessageType, Dictionary<MessageGroup, Dictionary<string, string>>> AllMessages =>
            new Dictionary<MessageType, Dictionary<MessageGroup, Dictionary<string, string>>>
            {
                {
                    MessageType.telneren, new Dictionary<MessageGroup, Dictionary<string, string>>
                    {
                        {
                            MessageGroup.Time, new Dictionary<string, string>
                            {
                                { "RT", "Receiver Time" },
                                { "RD", "Receiver Date" },
                                { "TO", "Reference Time to Receiver Time Offset" },
                                { "DO", "Derivative of Receiver Time Offset" },
                                { "UO", "GPS UTC Time Parameters" },
                                { "ET", "Epoch Time" }
                            }
                        },
                        {
                            MessageGroup.Position_Velocity, new Dictionary<string, string>
                            {
                                { "PO", "Cartesian Position" },
                                { "PG", "Geodetic Position" },
                                { "VG", "Geodetic Velocity" },
                                { "SG", "Position and Velocity RMS Errors" },
                                { "DP", "Dilution of Precision" },
                                { "mp", "Position in Local Plane" },
                                { "pg", "Pole Geodetic Position" },
                                { "Ri", "RAIM Integrity and Monitoring" }
                            }
                        },
                        {
                            MessageGroup.Satellite_Measurements, new Dictionary<string, string>
                            {
                                { "SI", "Satellite Indices" },
                                { "SX", "Extended Satellite Indices" },
                                { "NN", "GLONASS Satellite System Numbers" },
                                { "AN", "Antenna Names" },
                                { "EL", "Satellite Elevations" },
                                { "AZ", "Satellite Azimuths" },
                                { "EC", "SNR (C/A)" },
                                { "E1", "SNR (L1P)" },
                                { "E2", "SNR (L2P)" },
                                { "E3", "SNR (L2C)" },
                                { "E5", "SNR (L5)" },
                                { "DC", "Doppler (C/A)" },
                                { "TC", "Continuous Tracking Time (C/A)" },
                                { "SS", "Satellite Navigation Status" }
                            }
                        },
                        {
                            MessageGroup.Heading_and_Pitch, new Dictionary<string, string>
                            {
                                { "ha", "Heading and Pitch" },
                                { "ar", "Heading, Pitch and Roll" },
                                { "AR", "Rotation Angles between Frames" },
                                { "BL", "Base Line" },
                                { "bL", "Base Lines" },
                                { "MR", "Rotation Matrix" },
                                { "mr", "Rotation Matrix and Vectors" }
                            }
                        },
                        {
                            MessageGroup.Spectrum, new Dictionary<string, string>
                            {
                                { "sP", "Spectrum" },
                                { "Sp", "Spectrum (new format)" },
                                { "ms", "Modem Spectrum" }
                            }
                        },
                        {
                            MessageGroup.Miscellaneous, new Dictionary<string, string>
                            {
                                { "DL", "Data Link Status" },
                                { "SE", "Opaque Element Data" },
                                { "sa", "Spoofing Detection Status per Satellite" },
                                { "sj", "Spoofing Detection Output per Satellite" },
                                { "MA", "Accelerometer and Magnetometer" },
                                { "td", "Weather Readings and Zenith Delays" }
                            }
                        }
                    }
                }
            };

        /// <summary>
        /// The catalogue as one list.
        /// </summary>
        public static List<GreisMessage> GetMessages()
        {
            return AllMessages
                .SelectMany(type => type.Value.SelectMany(group => group.Value.Select(message => new GreisMessage
                {
                    Type = type.Key,
                    Message = message.Key,
                    Description = message.Value
                })))
                .ToList();
        }
    }
}
