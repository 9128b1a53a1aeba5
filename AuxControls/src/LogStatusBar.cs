using System.Windows.Controls.Primitives;

namespace AuxControls
{
	/// <summary>
	/// Status bar at the bottom of the terminal log.
	/// </summary>
	public class LogStatusBar : StatusBar
	{
	}
}
