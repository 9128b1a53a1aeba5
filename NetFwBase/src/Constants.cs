/*
 * Holds NotSortParams, a fixed list of names. Readonly fixes only the array reference, so its
 * elements can still be reassigned.
 */
namespace NetFwBase
{
  public static class Constants
  {
    public static readonly string[] NotSortParams = { "inf", "ppp", "link", "raw", "scan", "dev", "ctrl", "band",
            "bme280", "str", "jppp", "ntrip", "state", "pole", "ins", "rot", "ptp", "nmea", "frac", "edisk", "rf", "notify" };
  }
}
