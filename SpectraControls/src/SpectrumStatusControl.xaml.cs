namespace SpectraControls
{
	#region Using directives

	using System;
	using System.Globalization;
	using System.Windows.Controls;

	#endregion

	/// <summary>
	/// The date, conditions and devices of a spectrum capture, in one line above the plots.
	/// </summary>
	public partial class SpectrumStatusControl : UserControl
	{
		public SpectrumStatusControl()
		{
			InitializeComponent();
		}

		public void SetDate(DateTime date)
		{
			this.date.Text = date.ToString("yyyy.MM.dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
