namespace Gnss.Messages
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Text.RegularExpressions;

	using DorvoTor;

	public class OutMsg
	{
		#region Public Properties

		/// <summary>
		/// Gets or sets typeid of the message
		/// </summary>
		public MessageType Type { get; set; }

		/// <summary>
		/// Gets or sets unique message id
		/// </summary>
		public string MsgID { get; set; }

		/// <summary>
		/// Gets or sets flip state of the message
		/// </summary>
		public virtual string Flag { get; set; } = string.Empty;

		/// <summary>
		/// Gets or sets message rate
		/// </summary>
		public virtual string Rate { get; set; } = "1";

		/// <summary>
		/// Gets or sets is it standard rate?
		/// </summary>
		public bool IsDefaultRate { get; set; }

		/// <summary>
		/// Gets or sets standard rate of the message
		/// </summary>
		public string DefaultRate { get; set; }

		/// <summary>
		/// Gets or sets message phase
		/// </summary>
		public virtual float Phase { get; set; }

		/// <summary>
		/// Gets or sets message count
		/// </summary>
		public virtual int Count { get; set; }

		/// <summary>
		/// Gets or sets message description
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets runtime rate
		/// </summary>
		public double RateDub
		{
			get
			{
				// NumberStyles.Any with the invariant culture takes "0.5" with a dot whatever the
				// system locale; text that does not parse counts as rate 1.
				if (double.TryParse(this.Rate, NumberStyles.Any, CultureInfo.InvariantCulture, out var dub))
				{
					return dub;
				}

				return 1;
			}
		}

		/// <summary>
		/// Gets message length
		/// </summary>
		public int Length
		{
			get
			{
				// Result is in bits: each formula gives bytes, then multiplies by 8. For example
				// 1074 with 12 satellites and 2 signals is (169 + 12 * 116) * 8 = 12488.
				switch (this.MsgID)
				{
					case "1003":
						return (int)((8 + 12.625 * Constants.MaxGps) * 8);
					case "1004":
						return (int)((8 + 15.625 * Constants.MaxGps) * 8);
					case "1005":
						return Constants.RTCM31005 * 8;
					case "1006":
						return Constants.RTCM31006 * 8;
					case "1007":
						return Constants.RTCM31007 * 8;
					case "1008":
						return Constants.RTCM31008 * 8;
					case "1009":
						break;
					case "1010":
						break;
					case "1011":
						return (int)((7.625 + 13.375 * Constants.MaxGlo) * 8);
					case "1012":
						return (int)((7.625 + 16.25 * Constants.MaxGlo) * 8);
					case "1013":
						return (int)((8.75 + 3.625 * Constants.SystemParameters) * 8);
					case "1019":
						return Constants.GpsEph * 8;
					case "1020":
						return Constants.GloEph * 8;
					case "1033":
						return (9 + Constants.RTCM31008 + Constants.StringPar
						+ Constants.StringPar + Constants.StringPar) * 8;
					case "1074":
						return (169 + Constants.MaxGps * (18 + 49 * Constants.GpsSig)) * 8;
					case "1075":
						break;
					case "1076":
						break;
					case "1077":
						break;
					case "1084":
						return (169 + Constants.MaxGlo * (18 + 49 * Constants.GloSig)) * 8;
					case "1085":
						break;
					case "1086":
						break;
					case "1087":
						break;
					case "1094":
						return (169 + Constants.MaxGal * (18 + 49 * Constants.GalSig)) * 8;
					case "1095":
						break;
					case "1096":
						break;
					case "1097":
						break;
					case "1104":
						return (169 + Constants.MaxQzss * (18 + 49 * Constants.QzssSig)) * 8;
					case "1105":
						break;
					case "1106":
						break;
					case "1107":
						break;
					case "1114":
						return (169 + Constants.MaxBeidou * (18 + 49 * Constants.BeidouSig)) * 8;
					case "1115":
						break;
					case "1116":
						break;
					case "1117":
						break;
					case "1124":
						return (169 + Constants.MaxSbas * (18 + 49 * Constants.SbasSig)) * 8;
					case "1125":
						break;
					case "1126":
						break;
					case "1127":
						break;
				}

				// Identifiers with no formula here, including those that break out of the switch,
				// report a length of 0.
				return 0;
			}
		}

		/// <summary>
		/// Gets message header
		/// </summary>
		public string Header => this.Type.ToString();

		#endregion

		#region Public Methods and Operators

		public static string GetMpFormatDetails(string value)
		{
			return JoinMpFormatDetails(ParseOutput(value));
		}

		/// <summary>
		/// Parses every "TYPE/ID={rate,x}" entry in order; text with no match yields an empty list,
		/// never null. A null value is not accepted by Regex.Match.
		/// </summary>
		public static IEnumerable<OutMsg> ParseOutput(string value)
		{
			// Lazy quantifiers stop each group at the first '/', '=' or ',' so one entry never
			// swallows the next; "{5,0}" gives rate "5".
			var regex = new Regex("([A-Za-z0-9]+?)/([A-Za-z0-9]+?)={(.+?),(.+?)}");
			var m = regex.Match(value);
			var ret = new List<OutMsg>();

			while (m.Success)
			{
				// An unknown type name leaves Type at the default MessageType value instead of
				// failing, so the entry is still kept.
				Enum.TryParse<MessageType>(m.Groups[1].Value, out var t);
				var i = m.Groups[2].Value;
				// Only the first value inside the braces becomes the rate; the second captured
				// group is read by the pattern but not stored.
				var r = m.Groups[3].Value;

				ret.Add(new OutMsg
				{
					Type = t,
					MsgID = i,
					Rate = r,
					IsDefaultRate = false,
				});

				m = m.NextMatch();
			}

			return ret;
		}

		#endregion

		#region Methods

		/// <summary>
		/// Produces "1004(1),1012(0.5)"; the rate comes from RateDub, so invalid rate text shows as
		/// 1 and an empty input gives an empty string.
		/// </summary>
		private static string JoinMpFormatDetails(IEnumerable<OutMsg> msgs)
		{
			return string.Join(",", msgs.Select(msg => string.Format(CultureInfo.InvariantCulture, "{0}({1})", msg.MsgID, msg.RateDub)));
		}

		#endregion
	}
}
