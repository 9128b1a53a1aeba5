/*
 * Read-only description of a connected modem: type, MCU and radio info, addresses, firmware
 * versions and update availability, route and port, radio switching, Bluetooth mode, data
 * interface and default name.
 */
using Communication.Radio;
using NetInterfaces;
using Utilities;

namespace Controllers.Modem
{
	public interface IModem
	{
		ModemType Model { get; }

		ModemStaticInfo McuInfo { get; }

		ModemStaticInfo RadioInfo { get; }

		string OwnAdrress { get; }

		string ModemInfoTitle { get; }

		string McuExt { get; }

		string AwMcuExt { get; }

		bool McuAwUpdateAvailable { get; }

		bool McuUpdateAvailable { get; }

		bool FwUpdateAvailable { get; }

		bool IsMcu { get; }

		string Route { get; }

		string CurPort { get; }

		string Rs { get; }

		string JRadioModemType { get; }

		string McuVer { get; }

		UUID McuUuid { get; }

		bool IsSwitchedRadio { get; }

		string SwitchType { get; }

		bool BltModeOn { get; }

		string DestAddr { get; }

		DataInterface DataInterface { get; }

		string ModemDefaultName { get; }
	}
}
