/*
 * A ControlBase subclass that adds a settable Mask string.
 */
using Controllers;

namespace ParametersBuilder
{
	public class MaskedControlBase : ControlBase
	{
		public string Mask { get; set; }
	}
}
