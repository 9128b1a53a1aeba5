// A stand-in for the GNSS receiver device: the spectrum sweeps and the radio scan it streams.
using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ReceiverStandIn
{
    /// <summary>
    /// A sweep runs while "/par/spectr/start" is on (setting it starts a new one) and lasts
    /// "/sim/spectr/steps" messages; its last message switches start off. The old spectrum ("sP")
    /// sends one frequency number a message (0 up to steps - 1), each with one spectrum of four
    /// points; the new one ("Sp") sends the whole band "/par/spectr/band" of "/par/spectr/nout"
    /// points in every message, all with the sweep's time tag, log point "/par/spectr/log" and
    /// antenna a. The radio scan ("ms") sends the frequency:power pairs of "/sim/radio/scan" in
    /// turn.
    /// </summary>
    public partial class Receiver
    {
        private int _spectrumStep;
        private int _timeTag;
        private int _radioStep;

        /// <summary>
        /// Point i of frequency number frq: a level around -1000 that differs by number and point.
        /// </summary>
        public static short SpectrumPoint(int frq, int i)
        {
            return (short)(-1000 + 10 * frq + i);
        }

        internal byte[] OldSpectrumMessage()
        {
            var step = NextSpectrumStep(out var steps);
            if (step < 0) return null;
            const int n = 4;
            var points = Enumerable.Range(0, n).ToArray();
            return GreisFrames.Message("sP",
                BitConverter.GetBytes((short)step), BitConverter.GetBytes((short)(steps - 1)), new[] { (byte)n, (byte)1 },
                points.SelectMany(i => BitConverter.GetBytes(SpectrumPoint(step, i))).ToArray(),
                points.Select(i => (byte)30).ToArray(), points.Select(i => (byte)40).ToArray());
        }

        internal byte[] NewSpectrumMessage()
        {
            if (NextSpectrumStep(out _) < 0) return null;
            int band, nOut;
            string name, log;
            float minFrq, step;
            lock (_params)
            {
                band = Int(_params["/par/spectr/band"]);
                nOut = Int(_params["/par/spectr/nout"]);
                name = Item("/par/spectr/bands", band);
                float.TryParse(Item("/par/spectr/minfrq", band), NumberStyles.Float, CultureInfo.InvariantCulture, out minFrq);
                float.TryParse(_params["/par/spectr/frqstep"], NumberStyles.Float, CultureInfo.InvariantCulture, out step);
                log = _params["/par/spectr/log"];
            }
            return GreisFrames.Message("Sp",
                BitConverter.GetBytes(0), new[] { (byte)band, (byte)Math.Min(nOut, 255) }, BitConverter.GetBytes((short)nOut),
                Enumerable.Range(0, nOut).SelectMany(i => BitConverter.GetBytes(SpectrumPoint(band, i))).ToArray(),
                BitConverter.GetBytes(minFrq), BitConverter.GetBytes(step), BitConverter.GetBytes(nOut),
                Field(name), BitConverter.GetBytes(_timeTag), Field(log), new[] { (byte)'a' });
        }

        internal byte[] RadioScanMessage()
        {
            string[] pairs;
            lock (_params)
                pairs = (_params.TryGetValue("/sim/radio/scan", out var scan) ? scan : string.Empty).Trim('{', '}').Split(',');
            var pair = pairs[_radioStep++ % pairs.Length].Split(':');
            if (pair.Length < 2) return null;
            return GreisFrames.Message("ms", BitConverter.GetBytes(int.Parse(pair[0], CultureInfo.InvariantCulture)),
                BitConverter.GetBytes(int.Parse(pair[1], CultureInfo.InvariantCulture)));
        }

        /// <summary>
        /// Step of the running sweep (-1 when none runs); the last one switches start off.
        /// </summary>
        private int NextSpectrumStep(out int steps)
        {
            lock (_params)
            {
                steps = Int(_params["/sim/spectr/steps"]);
                if (_params["/par/spectr/start"] != "on")
                {
                    _spectrumStep = 0;
                    return -1;
                }
                if (_spectrumStep == 0) _timeTag = Environment.TickCount;
                var step = _spectrumStep++;
                if (_spectrumStep >= steps)
                {
                    _params["/par/spectr/start"] = "off";
                    _spectrumStep = 0;
                }
                return step;
            }
        }

        private string Item(string path, int index)
        {
            var items = _params[path].Trim('{', '}').Split(',');
            return index < items.Length ? items[index].Trim() : string.Empty;
        }

        /// <summary>
        /// A text in a fixed 8-byte field, ended by a zero byte.
        /// </summary>
        private static byte[] Field(string text)
        {
            var bytes = new byte[8];
            var ascii = Encoding.ASCII.GetBytes(text ?? string.Empty);
            Array.Copy(ascii, bytes, Math.Min(ascii.Length, 7));
            return bytes;
        }
    }
}
