/*
 * View models for receiver parameters. String128ArrayPacketViewModel treats the parameters of one
 * packet as a single comma-separated key=value list split across several quoted strings.
 * GetDictFromValues merges them into one dictionary, SetValuesFromDict packs a dictionary back
 * into them, and SetAsync then sends the packet. CartesianPositionViewModel shows a braced
 * position string as a datum plus three editable coordinates: it parses the string when Value is
 * set and rebuilds it when Value is read.
 */
using Gnss;
using Gnss.RcParamModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Utilities;

namespace ReceiverControls.RcParamsViews
{
  public class String128ArrayPacketViewModel
  {
    #region Instances
    public readonly IParamsPacketModel _packet;
    #endregion

    #region Constructors

    public String128ArrayPacketViewModel(IParamsPacketModel packet)
    {
      _packet = packet;
    }
    #endregion

    #region Properties

    public IEnumerable<IParamModel> Params => _packet.Params;

    #endregion

    #region Public methods
    public Dictionary<string, string> GetDictFromValues()
    {
      var res = new Dictionary<string, string>();
      foreach (var param in _packet.Params)
      {
        // For example, "\"a=1,b=2,c\"" loses its quotes and is split on commas; "c" is dropped
        // because it has no '=', and "x=y=z" would be dropped too because it has three parts.
        var pairs = param.Value.Trim('\"').Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).Select(k => k.Split('=')).Where(p => p.Length == 2);
        foreach (var pair in pairs)
        {
          // If the same key appears in several parameters, the first one wins.
          if (!res.ContainsKey(pair[0]))
            res.Add(pair[0], pair[1]);
        }
      }
      return res;
    }


    public void SetValuesFromDict(Dictionary<string, string> dict)
    {
      var sb = new StringBuilder();
      var param = _packet.Params.FirstOrDefault();
      // With no parameters there is nothing to fill, and the packet is left untouched.
      if (param == null)
        return;

      var arrParams = _packet.Params.ToArray();
      int loadedCount = 0;
      // Entries with a null or empty value are left out entirely.
      var pairs = dict.Where((pair) => !string.IsNullOrEmpty(pair.Value)).Select((pair) => pair.Key + "=" + pair.Value);
      foreach (var pair in pairs)
      {
        // Each pair adds its length plus one comma. With 120 characters buffered, a 5-character
        // pair makes 125 < 126 and is appended, while a 6-character pair makes 126, so the buffer
        // is flushed and the pair starts the next parameter. A single pair of 126 or more
        // characters still becomes its own buffer.
        if (sb.Length + pair.Length < 126)
        {
          sb.Append(pair);
          sb.Append(",");
        }
        else
        {
          // The trailing comma is trimmed, and the text is wrapped in quotes as the parameter
          // value.
          param.Value = "\"" + sb.ToString().Trim(new char[]{',', ' '}) + "\"";
          sb = new StringBuilder(pair);
          sb.Append(",");
          loadedCount++;

          // When the parameters run out, the method returns; the pair just buffered and any later
          // pairs are not written, and no blanking is done.
          if (arrParams.Length > loadedCount)
            param = arrParams[loadedCount];
          else
            return;
        }
      }
      if (sb != null)
      {
        // The last buffer goes into the current parameter. For example, a=1 and b=2 with two
        // parameters give "\"a=1,b=2\"" here.
        param.Value = "\"" + sb.ToString().Trim(',',' ') + "\"";
        loadedCount++;
      }

      // Parameters after the filled ones get an empty quoted string, so the second parameter in
      // that example becomes "\"\"".
      for (int i = loadedCount; i < arrParams.Length; i++)
        arrParams[i].Value = "\"\"";
    }
    #endregion

    #region Methods
    public async Task SetAsync(IRcModel rcModel)
    {
      await _packet.SetAsync(rcModel);
    }
    
    #endregion

  }

  public class CartesianPositionViewModel : RcParamViewModel
  {
    #region Instances

    #endregion

    #region Constructors

    public CartesianPositionViewModel(string par)
      : base(par, "")
    { }

    #endregion

    #region Properties
    private ApcMode _mode;

    public ApcMode Mode
    {
      get { return _mode; }
      set
      {
        _mode = value;
        RaisePropertyChanged("Mode");
      }
    }

    private string _datum;
    public string Datum
    {
      get { return _datum; }
      set
      {
        _datum = value; RaisePropertyChanged("Datum");
      }
    }
    /// <summary>
    /// Indexes 0, 1 and 2 hold X, Y and Z; both parsing and formatting rely on this order.
    /// </summary>
    public System.Collections.Generic.List<DoubleChangableValue> XYZ { get; private set; } = new System.Collections.Generic.List<DoubleChangableValue>
    {
      new DoubleChangableValue("Phase Center X"),
      new DoubleChangableValue("Phase Center Y"),
      new DoubleChangableValue("Phase Center Z"),
    };

    /// <summary>
    /// The string is not stored: reads rebuild it from Datum and XYZ, and writes are parsed into
    /// them.
    /// </summary>
    public override string Value
    {
      get
      {
        return GetValueFromCoordinates(); 
      }

      set
      {
        ParseCoordinate(value);
      }
    }

  #endregion

    #region Private methods

    private void ParseCoordinate(string value)
    {
      var ss = Utilities.ParseUtils.ParseCartesian(value);
      // A string with fewer than four parts leaves the datum and all coordinates unchanged.
      if (ss.Length >= 4)
      {
        Datum = ss[0];
        double a;
        // The '+' sign is removed and the number is parsed with the invariant culture. A part that
        // fails to parse keeps its old coordinate, and each parsed one has IsChanged reset so it
        // becomes the unedited baseline.
        if (double.TryParse(ss[1].Replace("+", ""), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out a))
        {
          XYZ[0].Value = a;
          XYZ[0].IsChanged = false;
        }
        double b;
        if (double.TryParse(ss[2].Replace("+", ""), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out b))
        {
          XYZ[1].Value = b;
          XYZ[1].IsChanged = false;
        }
        double c;
        if (double.TryParse(ss[3].Replace("+", ""), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out c))
        {
          XYZ[2].Value = c;
          XYZ[2].IsChanged = false;
        }
      }
    }

    private string GetValueFromCoordinates()
    {
      // The doubled braces are literal. X and Y get eight decimals, Z gets four, and the sign is
      // always written, so datum D with 1.5, 2, -3 gives "{D,+1.50000000,+2.00000000,-3.0000}";
      // the fifth argument adds nothing.
      return string.Format(System.Globalization.CultureInfo.InvariantCulture, "{{{0},{1:+0.00000000;-0.00000000},{2:+0.00000000;-0.00000000},{3:+0.0000;-0.0000}{4}}}", Datum, XYZ[0].Value, XYZ[1].Value, XYZ[2].Value, string.Empty);
    }
    #endregion
  }
}
