/*
 * Declares the four named choices of a file action, one of them None.
 */
using System.Windows.Forms;
using System.Windows;

namespace AuxControls
{
	public enum FileAction
	{
		Start,
		Append,
		Owerwrite,
		None
	}
}
