/*
 * Supplies two static helpers for a WPF form. One fills named ContentPresenter placeholders in a
 * visual tree with controls taken from a control container. The other turns a constant CR-LF
 * separated list of datum identifiers into a list of strings. The two methods share no state and
 * may be called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AuxControls;

namespace ParametersBuilder
{
	/// <summary>
	/// Static-only utility class; it holds no instance state.
	/// </summary>
	public class Helper
	{
		/// <summary>
		/// The identifiers are joined with CR-LF. The final entry has no trailing separator, and
		/// "USER" comes first, so it is index 0 of the split result.
		/// </summary>
		private const string Datums = "USER\x000D\n" +
			"P90\x000D\n" +
			"W84\x000D\n" +
			"W72\x000D\n" +
			"ADI-M\x000D\n" +
			"ADI-E\x000D\n" +
			"ADI-F\x000D\n" +
			"ADI-A\x000D\n" +
			"ADI-C\x000D\n" +
			"ADI-D\x000D\n" +
			"ADI-B\x000D\n" +
			"AFG\x000D\n" +
			"ARF-M\x000D\n" +
			"ARF-A\x000D\n" +
			"ARF-H\x000D\n" +
			"ARF-B\x000D\n" +
			"ARF-C\x000D\n" +
			"ARF-D\x000D\n" +
			"ARF-E\x000D\n" +
			"ARF-F\x000D\n" +
			"ARF-G\x000D\n" +
			"ARS-M\x000D\n" +
			"ARS-A\x000D\n" +
			"ARS-B\x000D\n" +
			"PHA\x000D\n" +
			"BID\x000D\n" +
			"CAP\x000D\n" +
			"CGE\x000D\n" +
			"DAL\x000D\n" +
			"EUR_F\x000D\n" +
			"EUR_T\x000D\n" +
			"LEH\x000D\n" +
			"LIB\x000D\n" +
			"MAS\x000D\n" +
			"MER\x000D\n" +
			"MIN-A\x000D\n" +
			"MIN-B\x000D\n" +
			"MPO\x000D\n" +
			"NSD\x000D\n" +
			"OEG\x000D\n" +
			"PTB\x000D\n" +
			"PTN\x000D\n" +
			"SCK\x000D\n" +
			"SRL\x000D\n" +
			"VOR\x000D\n" +
			"AIN-A\x000D\n" +
			"AIN-B\x000D\n" +
			"BAT\x000D\n" +
			"EUR-H\x000D\n" +
			"HKD\x000D\n" +
			"HTN\x000D\n" +
			"IND-B\x000D\n" +
			"IND-I\x000D\n" +
			"INF-A\x000D\n" +
			"ING-A\x000D\n" +
			"ING-B\x000D\n" +
			"INH-A\x000D\n" +
			"IDN\x000D\n" +
			"KAN\x000D\n" +
			"KEA\x000D\n" +
			"NAH-A\x000D\n" +
			"NAH-B\x000D\n" +
			"NAH-C\x000D\n" +
			"FAH\x000D\n" +
			"QAT\x000D\n" +
			"SOA\x000D\n" +
			"TIL\x000D\n" +
			"TOY-M\x000D\n" +
			"TOY-A\x000D\n" +
			"TOY-B\x000D\n" +
			"TOY-C\x000D\n" +
			"AUA\x000D\n" +
			"AUG\x000D\n" +
			"EST\x000D\n" +
			"EUR-M\x000D\n" +
			"EUR-A\x000D\n" +
			"EUR-E\x000D\n" +
			"EUR-G\x000D\n" +
			"EUR-K\x000D\n" +
			"EUR-B\x000D\n" +
			"EUR-I\x000D\n" +
			"EUR-J\x000D\n" +
			"EUR-L\x000D\n" +
			"EUR-C\x000D\n" +
			"EUR-D\x000D\n" +
			"EUS\x000D\n" +
			"HJO\x000D\n" +
			"IRL\x000D\n" +
			"OGB-M\x000D\n" +
			"OGB-A\x000D\n" +
			"OGB-B\x000D\n" +
			"OGB-C\x000D\n" +
			"OGB-D\x000D\n" +
			"MOD\x000D\n" +
			"SPK-A\x000D\n" +
			"SPK-B\x000D\n" +
			"SPK-C\x000D\n" +
			"SPK-D\x000D\n" +
			"SPK-E\x000D\n" +
			"SPK-F\x000D\n" +
			"SPK-G\x000D\n" +
			"SPK-0\x000D\n" +
			"CCD\x000D\n" +
			"CAC\x000D\n" +
			"NAS-C\x000D\n" +
			"NAS-B\x000D\n" +
			"NAS-A\x000D\n" +
			"NAS-D\x000D\n" +
			"NAS-V\x000D\n" +
			"NAS-W\x000D\n" +
			"NAS-Q\x000D\n" +
			"NAS-R\x000D\n" +
			"NAS-E\x000D\n" +
			"NAS-F\x000D\n" +
			"NAS-G\x000D\n" +
			"NAS-H\x000D\n" +
			"NAS-I\x000D\n" +
			"NAS-J\x000D\n" +
			"NAS-O\x000D\n" +
			"NAS-P\x000D\n" +
			"NAS-N\x000D\n" +
			"NAS-T\x000D\n" +
			"NAS-U\x000D\n" +
			"NAS-L\x000D\n" +
			"NAR-A\x000D\n" +
			"NAR-E\x000D\n" +
			"NAR-B\x000D\n" +
			"NAR-C\x000D\n" +
			"NAR-H\x000D\n" +
			"NAR-D\x000D\n" +
			"BOO\x000D\n" +
			"CAI\x000D\n" +
			"CHU\x000D\n" +
			"COA\x000D\n" +
			"PRP-M\x000D\n" +
			"PRP-A\x000D\n" +
			"PRP-B\x000D\n" +
			"PRP-C\x000D\n" +
			"PRP-D\x000D\n" +
			"PRP-E\x000D\n" +
			"PRP-F\x000D\n" +
			"PRP-G\x000D\n" +
			"PRP-H\x000D\n" +
			"HIT\x000D\n" +
			"SAN-M\x000D\n" +
			"SAN-A\x000D\n" +
			"SAN-B\x000D\n" +
			"SAN-C\x000D\n" +
			"SAN-D\x000D\n" +
			"SAN-E\x000D\n" +
			"SAN-F\x000D\n" +
			"SAN-J\x000D\n" +
			"SAN-G\x000D\n" +
			"SAN-H\x000D\n" +
			"SAN-I\x000D\n" +
			"SAN-K\x000D\n" +
			"SAN-L\x000D\n" +
			"ZAN\x000D\n" +
			"AIA\x000D\n" +
			"ASC\x000D\n" +
			"SHB\x000D\n" +
			"BER\x000D\n" +
			"DID\x000D\n" +
			"FOT\x000D\n" +
			"GRA\x000D\n" +
			"ISG\x000D\n" +
			"LCF\x000D\n" +
			"ASM\x000D\n" +
			"NAP\x000D\n" +
			"FLO\x000D\n" +
			"PLN\x000D\n" +
			"POS\x000D\n" +
			"PUR\x000D\n" +
			"QUO\x000D\n" +
			"SAO\x000D\n" +
			"SAP\x000D\n" +
			"SGM\x000D\n" +
			"TDC\x000D\n" +
			"ANO\x000D\n" +
			"GAA\x000D\n" +
			"IST\x000D\n" +
			"KEG\x000D\n" +
			"MIK\x000D\n" +
			"REU\x000D\n" +
			"AMA\x000D\n" +
			"ATF\x000D\n" +
			"TRN\x000D\n" +
			"ASQ\x000D\n" +
			"IBE\x000D\n" +
			"CAO\x000D\n" +
			"CHI\x000D\n" +
			"GIZ\x000D\n" +
			"EAS\x000D\n" +
			"GEO\x000D\n" +
			"GUA\x000D\n" +
			"DOB\x000D\n" +
			"JOH\x000D\n" +
			"KUS\x000D\n" +
			"LUZ-A\x000D\n" +
			"LUZ-B\x000D\n" +
			"MID\x000D\n" +
			"OHA-M\x000D\n" +
			"OHA-A\x000D\n" +
			"OHA-B\x000D\n" +
			"OHA-C\x000D\n" +
			"OHA-D\x000D\n" +
			"PIT\x000D\n" +
			"SAE\x000D\n" +
			"MVS\x000D\n" +
			"ENW\x000D\n" +
			"WAK\x000D\n" +
			"BUR\x000D\n" +
			"CAZ\x000D\n" +
			"EUR-S\x000D\n" +
			"GSE\x000D\n" +
			"HEN\x000D\n" +
			"HER\x000D\n" +
			"IND-P\x000D\n" +
			"PUK\x000D\n" +
			"TAN\x000D\n" +
			"VOI\x000D\n" +
			"YAC";

		/// <summary>
		/// Sets each matching ContentPresenter's Content to the control from the dictionary that
		/// ControlContainer.ReplaceControls builds from the container's controls and the two
		/// strings. It returns only the controls that were actually placed, in dictionary
		/// enumeration order. An empty dictionary yields an empty list.
		/// </summary>
		public static List<object> ParSearchControls(FrameworkElement root, IControlContainer container,
			string s, string s1)
		{
			List<object> list = new List<object>(); ;
			Dictionary<string, ControlBase> rep_control =
				ControlContainer.ReplaceControls(container.GetControls(), s, s1);
			foreach (KeyValuePair<string, ControlBase> item in rep_control)
			{
				// XAML element names cannot contain '/' or '&', so both become '_' to match the
				// placeholder names. For example, "A/B&C" is looked up as "A_B_C". Two keys that
				// differ only in these characters map to the same element, and the later one
				// overwrites the earlier content.
				string key = item.Key.Replace("/", "_");
				key = key.Replace("&", "_");
				// FindName returns null when no element has this name. A null result, like any
				// element that is not a ContentPresenter, fails the type test, so that control is
				// skipped and is not added to the result.
				object o = root.FindName(key);
				if (o is ContentPresenter)
				{
					ContentPresenter op = (ContentPresenter)o;
					// Assigning a control as Content puts it into this presenter in the visual
					// tree.
					op.Content = item.Value;
					list.Add(item.Value);
				}
			}
			return list;
		}
		
		/// <summary>
		/// Each call builds a new list, so callers may modify it without affecting the constant.
		/// RemoveEmptyEntries drops any empty piece, and because the last identifier has no
		/// trailing CR-LF, "YAC" comes back intact as the final element.
		/// </summary>
		public static List<string> GetDatumIds()
		{
			return Datums.Split(new[] {"\x000D\n"}, System.StringSplitOptions.RemoveEmptyEntries).ToList();
		}
	}
}
