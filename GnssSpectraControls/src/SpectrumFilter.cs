using System.Collections.Generic;
using System.Linq;
using SpectraInterfaces;

namespace GnssSpectraControls
{
    /// <summary>
    /// The block filter of the spectrum plots (mean, max or min over a number of points).
    /// </summary>
    public static class SpectrumFilter
    {
        /// <summary>
        /// Splits the points into consecutive blocks of `resolution` points. Each block becomes two
        /// points with the same value, at the block's first and last Number, so the filtered trace
        /// draws as flat steps. Example: resolution 3, Spec 1, 2, 3 in Average mode gives (n0, 2)
        /// and (n2, 2).
        /// </summary>
        public static IEnumerable<SpectrumPoint> ApplayAverage(SpectrumMode mode, int resolution, IEnumerable<SpectrumPoint> spectrumPoints)
        {
            var sppts = new List<SpectrumPoint>();
            var buffer = new List<SpectrumPoint>();
            var points = spectrumPoints.ToList();
            for (int i = 0; i < points.Count; i++)
            {
                buffer.Add(points[i]);
                // The last block may hold fewer points.
                if (buffer.Count == resolution || i == points.Count - 1)
                {
                    var spec = GetSpec(buffer, mode);
                    var aMax = GetAgcMax(buffer, mode);
                    var aMin = GetAgcMin(buffer, mode);
                    sppts.AddRange(new List<SpectrumPoint>
                    {
                        new SpectrumPoint
                        {
                            AgcMax = aMax,
                            AgcMin = aMin,
                            Number = buffer.First().Number,
                            Spec = spec
                        },
                        new SpectrumPoint
                        {
                            AgcMax = aMax,
                            AgcMin = aMin,
                            Number = buffer.Last().Number,
                            Spec = spec
                        },
                    });
                    buffer.Clear();
                }
            }
            return sppts;
        }

        private static double GetSpec(IEnumerable<SpectrumPoint> buf, SpectrumMode mode)
        {
            switch (mode)
            {
                case SpectrumMode.max:
                    return buf.Select(s => s.Spec).Max();
                case SpectrumMode.min:
                    return buf.Select(s => s.Spec).Min();
                default:
                    return buf.Select(s => s.Spec).Average();
            }
        }
        private static double GetAgcMax(IEnumerable<SpectrumPoint> buf, SpectrumMode mode)
        {
            switch (mode)
            {
                case SpectrumMode.max:
                    // NaN AGC samples are left out. DefaultIfEmpty(NaN) keeps Max/Min/Average from
                    // throwing on an all-NaN block, and the resulting NaN shows as a gap because
                    // the series use SeriesDisplay.SkipNaN.
                    return buf.Select(s => s.AgcMax).Where(s => !double.IsNaN(s)).DefaultIfEmpty(double.NaN).Max();
                case SpectrumMode.min:
                    return buf.Select(s => s.AgcMax).Where(s => !double.IsNaN(s)).DefaultIfEmpty(double.NaN).Min();
                default:
                    return buf.Select(s => s.AgcMax).Where(s => !double.IsNaN(s)).DefaultIfEmpty(double.NaN).Average();
            }
        }
        private static double GetAgcMin(IEnumerable<SpectrumPoint> buf, SpectrumMode mode)
        {
            switch (mode)
            {
                case SpectrumMode.max:
                    return buf.Select(s => s.AgcMin).Where(s => !double.IsNaN(s)).DefaultIfEmpty(double.NaN).Max();
                case SpectrumMode.min:
                    return buf.Select(s => s.AgcMin).Where(s => !double.IsNaN(s)).DefaultIfEmpty(double.NaN).Min();
                default:
                    return buf.Select(s => s.AgcMin).Where(s => !double.IsNaN(s)).DefaultIfEmpty(double.NaN).Average();
            }
        }
    }
}
