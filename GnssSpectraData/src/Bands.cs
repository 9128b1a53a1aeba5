/*
 * Lists GNSS signal bands as an enum, with each member except Unknown carrying a
 * DescriptionAttribute display label.
 */
using System.ComponentModel;

namespace GnssSpectraData
{
	public enum Bands
	{
	    [Description("GPS L1")]GpsL1,
	    [Description("GPS L2")]GpsL2,
	    [Description("GPS L5")]GpsL5,
	    [Description("GLO L1")]GlnL1,
	    [Description("GLO L2")]GlnL2,
	    [Description("GAL E5B")]GalE5B,
	    [Description("GAL E5")]GalE5,
	    [Description("GAL E6")]GalE6,
	    [Description("BEI B1")]BeiB1,
	    [Description("BEI B2")]BeiB2,
	    [Description("BEI B3")]BeiB3,
	    [Description("W1")]W1,
	    [Description("W5")]W5,
	    [Description("W6")]W6,
	    [Description("GLO L3")]GloL3,
	    /// <summary>
	    /// Values are implicit and positional, so Unknown is 15, and inserting a member earlier
	    /// renumbers every member after it.
	    /// </summary>
	    Unknown,
	    [Description("GAL 5B")] Gal5B,
	    [Description("W2")]W2,
	    [Description("W3")]W3
	}
}
