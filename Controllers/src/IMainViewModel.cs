/*
 * Main-window contract the connect strategies use to register terminal, modem and GNSS view
 * models, name and track TCP ports, and remove finished sessions.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Controllers.Modem;
using Controllers.Receiver;
using Controllers.Terminal;
using Utilities;

namespace Controllers
{
	public interface IMainViewModel
	{
		void AddTerminalViewModel(TerminalViewModel terminalModel);

		Task AddModemViewModel(ModemViewModel modemViewModel);

		Task AddGnssViewModel(GnssConnectionModel gnssiewModel);

		void RemoveDevice(IDeviceViewModel model);

		Task<IDeviceViewModel[]> DisconnectAll();

		void ClearAll();

		/// <summary>
		/// The GNSS flow calls this after all of the receiver's tasks have completed.
		/// </summary>
		Task RemoveGnssSession(UUID uuid, IConnectionChannel channel);

		CommunicationViewModel CommunicationViewModel { get; }

		ObservableCollection<IDeviceViewModel> Devices { get; }

		IDeviceViewModel CurrentDevice { get; }

		string GetCustomName(UUID uuid);

		void StopConnecting(string lastDevice);
	}
}
