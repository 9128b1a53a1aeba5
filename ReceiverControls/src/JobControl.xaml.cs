/*
 * Code-behind for a form that edits a ScheduleJob held as the control's DataContext. The job
 * starts with default values and the last used output folder from Config. The wrapper properties
 * OutputPath, Period and PeriodWpfWrap push edits into the job and raise PropertyChanged so
 * bindings refresh. OutputPath also writes the folder back to Config. Picking a named period
 * preset sets Period from it, while Custom leaves Period unchanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using AuxControls;
using Controllers;
using NetInterfaces;
using Utilities;
using MessageBox = System.Windows.MessageBox;
using UserControl = System.Windows.Controls.UserControl;
using TextBox = System.Windows.Controls.TextBox;

namespace ReceiverControls
{

  public partial class JobControl : INotifyPropertyChanged
  {
    /// <summary>
    /// Localized descriptions of every Periods value in enum order, filled before
    /// InitializeComponent runs; AvailablePeriods returns a fresh array copy of this list.
    /// </summary>
    private readonly List<string> _periods = new List<string>();
    public JobControl()
    {
      // Any failure during setup, including one inside InitializeComponent, is shown in an error
      // box instead of escaping the constructor.
      try
      {
        foreach (Periods p in Enum.GetValues(typeof(Periods)))
        {
          _periods.Add(p.GetLocalizedDescription());
        }
        InitializeComponent();
        DataContext = new ScheduleJob()
        {
          Path = Config.Instance.LastRtFolder,
          Period = 900,
          Interval = 1,
          FileCount = 0,
          Prefics = "log",
          Messages = OutputMessages.None,
          MessagesTimeout = 30,
          Rinex = false,
          RinexSettings = new Telneren2RinSettings()
        };
      }
      catch (Exception ex)
      {
        UIUtilities.ShowErrorMessageBox(ex.Message);
      }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }

    public bool BrowseAvailable { get; private set; }
    public Array AvailableMessages { get { return Enum.GetValues(typeof(OutputMessages)); } }
    
    public string[] AvailablePeriods{get{return _periods.ToArray();}}

    public string OutputPath
    {
      get
      {
        var sj = DataContext as ScheduleJob;
        if (sj == null) return null;
        return sj.Path;
      }
      set
      {
        var sj = DataContext as ScheduleJob;
        if (sj != null)
        {
          sj.Path = value;
        }
        // The folder is saved to Config even when no ScheduleJob is bound, so the browse dialog
        // and the next new job start from it.
        Config.Instance.LastRtFolder = value;
        RaisePropertyChanged("OutputPath");
      }
    }

    bool _isUnlimited;
    public bool IsUnlimited
    {
      get { return _isUnlimited; }
      set
      {
        _isUnlimited = value;
        RaisePropertyChanged("IsUnlimited");
      }
    }

    /// <summary>
    /// Kept apart from the job and never read back from it, so it starts at 0 even though the job's
    /// default period is 900.
    /// </summary>
    int _period;
    public int Period
    {
      get { return _period; }
      set
      {
        _period = value;
        var sj = DataContext as ScheduleJob;
        if (sj != null)
        {
          sj.Period = value;
        }
        RaisePropertyChanged("Period");
      }
    }
    private Periods _periodWpfWrap;

    public Periods PeriodWpfWrap
    {
      get { return _periodWpfWrap; }
      set
      {
        _periodWpfWrap = value;
        // Custom keeps whatever Period holds; any other preset is converted by
        // ScheduleJob.PeriodFromPeriodWrap and routed through Period, which also updates the job.
        if (_periodWpfWrap != Periods.Custom)
        {
          Period = ScheduleJob.PeriodFromPeriodWrap(_periodWpfWrap);
        }
        RaisePropertyChanged("PeriodWpfWrap");
      }
    }


    private void BrowseClick(object sender, RoutedEventArgs e)
    {
      var dlg = new FolderBrowserDialog
      {
        SelectedPath = Config.Instance.LastRtFolder
      };
      var res = dlg.ShowDialog();
      if (res != DialogResult.OK) return;
      OutputPath = dlg.SelectedPath;
    }

    private void CountChanged(object sender, TextChangedEventArgs e)
    {
      var tb = sender as TextBox;
      if (tb != null)
      {
        // Plain string comparison with 0 formatted in the current culture, so text such as "00" or
        // " 0" does not count as unlimited.
        IsUnlimited = tb.Text == 0.ToString();
      }
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
      popup1.IsOpen = true;
    }
  }
}
