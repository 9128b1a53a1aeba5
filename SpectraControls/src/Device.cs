/*
 * Holds a communication interface type and a connection state that starts as Disconnected, and
 * Copy returns a new Device with both values.
 */
namespace SpectraControls
{
    using NetInterfaces;

    public class Device
	{
		public CommunInerfaceType _symbol { get; set; }
		public CommunInerfaceType symbol
		{
			get { return _symbol; }
		}
		public ComInterfaceState state
		{
			get { return this._state; }
		}
		public ComInterfaceState _state { get; set; } = ComInterfaceState.Disconnected;
		
		public Device Copy()
		{
			return new Device
			{
				_symbol = this.symbol,
				_state = this.state
			};
		}
	}
}
