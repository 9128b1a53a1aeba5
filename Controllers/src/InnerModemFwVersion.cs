/*
 * Parses a modem firmware identifier into receiver model, modem ID, a four-part radio version and
 * a two-part MCU version, and compares two parsed results.
 */
using System;
using System.Text.RegularExpressions;

namespace Controllers
{
	public class InnerModemFwVersion
	{
		/// <summary>
		/// Модель приёмника
		/// </summary>
        public String ReceiverModel { get; set; }

		/// <summary>
		/// Идентификатор. Модема
		/// </summary>
        public UInt32 ModemId { get; set; }

		/// <summary>
		/// Модификация базового файла
		/// </summary>
		public String Bf { get; }

		/// <summary>
		/// Версия файла настроек и MCU
		/// </summary>
        public Version RadioVersion { get; set; }
        public Version McuVersion { get; set; }

#region Fw Parsing

        public Boolean IsMcu { get { return McuVersion.Major != 0 || McuVersion.Minor != 0; } }
        public String RadioAndMcuVersion { get { return IsMcu ? string.Format("{0} MCU {1}", RadioVersion, McuVersion) : RadioVersion.ToString(); } }

		static Regex _regEx = new Regex(@"^([A-Za-z0-9]+)_mdm_\d+_\d+_ID(\d+)_BF\d+_(\d+)_(\d+)_(\d+)(_(\d+))?(_MCU_(\d+)_(\d+))?.*");

        public static InnerModemFwVersion Parse(String fw)
		{
			var match = _regEx.Match(fw);
			if (!match.Success || match.Groups.Count < 6)
				return null;

			UInt32 modemId;
			uint.TryParse(match.Groups[2].Value, out modemId);

			int radioMajor;
			int.TryParse(match.Groups[3].Value, out radioMajor);
			int radioMinor;
			int.TryParse(match.Groups[4].Value, out radioMinor);
			int radioBuildNo;
			int.TryParse(match.Groups[5].Value, out radioBuildNo);
			int radioRevision = 0;

			int mcuMajor = 0;
			int mcuMinor = 0;

			if (match.Groups.Count > 7)
			{
				if (match.Groups[6].Value.Contains("_MCU_"))
				{
					int.TryParse(match.Groups[7].Value, out mcuMajor);
					int.TryParse(match.Groups[8].Value, out mcuMinor);
				}
				else
				{
					int.TryParse(match.Groups[7].Value, out radioRevision);
					if (match.Groups.Count > 10)
					{
						int.TryParse(match.Groups[9].Value, out mcuMajor);
						int.TryParse(match.Groups[10].Value, out mcuMinor);
					}
				}
			}

			return new InnerModemFwVersion
			{
				ReceiverModel = match.Groups[1].Value,
				ModemId = modemId,
				RadioVersion = new Version(radioMajor, radioMinor, radioBuildNo, radioRevision),
				McuVersion = new Version(mcuMajor, mcuMinor)
			};
		}

		public Boolean IsComparable(InnerModemFwVersion modemVersion)
		{
			return ReceiverModel.ToLower() == modemVersion.ReceiverModel.ToLower()
			    && ModemId == modemVersion.ModemId;
		}

		public Int32 CompareRadioVersion(InnerModemFwVersion modemVersion)
		{
			// Equals is the reference equality inherited from object, so only the same instance
			// short-circuits to 0; otherwise Version.CompareTo orders by major, minor, build, then
			// revision.
			if (Equals(modemVersion))
				return 0;
			return RadioVersion.CompareTo(modemVersion.RadioVersion);
		}

		public Int32 CompareMcuVersion(InnerModemFwVersion modemVersion)
		{
			if (Equals(modemVersion))
				return 0;
			return McuVersion.CompareTo(modemVersion.McuVersion);

		}
#endregion
	}
}
