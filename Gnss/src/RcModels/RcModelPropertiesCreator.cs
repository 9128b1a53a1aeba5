/*
 * Maps a model name to its RcModelProperties. The first group of names gets the two /dev/blt ports
 * and true. SIGMA and ALPHA get /dev/ser/e, ALPHA2 gets /dev/ser/b, and each of these three gets
 * false.
 */
using System.Collections.Generic;

namespace Gnss.RcModels
{
	public static class RcModelPropertiesCreator
	{
		public static RcModelProperties Create(string model)
		{
			switch (model)
			{
				case "TRIUMPH1":
				case "TRIUMPH2":
				case "TRIUMPH3":
				case "TRIUMPH4":
				case "TRIUMPH_1M":
				case "OMEGA":
				case "OMEGA2":
				case "OMEGA3":
				case "GISMORE":
				case "DELTA_S":
				case "DELTA_3S":
				case "DELTA_SM":
				case "TRIUMPH_3NR":
				case "TRIUMPH_1MP":
				case "PULSER_ONE":
				case "SIGMA_S":
				case "SIGMA_DMI":
					return new RcModelProperties(model, new List<string> { "/dev/blt/a", "/dev/blt/b" }, true);
				case "SIGMA":
				case "ALPHA":
					return new RcModelProperties(model, new List<string> { "/dev/ser/e" }, false);
				case "ALPHA2":
					return new RcModelProperties(model, new List<string> { "/dev/ser/b" }, false);
				// Any other name, including null or a different letter case, lands here; for
				// example "triumph1" gives an empty port list and false.
				default:
					return new RcModelProperties(model, new List<string>(), false);
			}
		}
	}
}
