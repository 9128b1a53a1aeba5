using System.Collections.Generic;
using System.Threading.Tasks;
using Controllers.Modem;
using ModemSpectraData;

namespace Controllers.GnssModem
{
	/// <summary>
	/// Drivers and ports of the modems inside a receiver, each named by a single char.
	/// </summary>
	public interface IGnssModem : IBltPacker
	{
		char PairDriver { get; }

		char DcDriver { get; }

		char SpecDriver { get; }

		char InternalDriver { get; set; }

		ModemDriverState PairDriverState { get; }

		ModemDriverState DcDriverState { get; }

		ModemDriverState SpecDriverState { get; }

		ModemDriverState InternalDriverState { get; }

		bool BltMode { get; }

		bool IsPaired { get; }

		IEnumerable<BltPortState> BltPorts { get; set; }

		string Out { get; set; }

		bool IsInternalModemReady { get; }

		bool IsInternalModemOff { get; }

		/// <summary>
		/// Stores the mode of an modem at specific port
		/// </summary>
		/// <param name="driver">модем</param>
		/// <param name="port">порт</param>
		/// <returns>Успех/неудача</returns>
		Task<bool> ModemModeStoreAsync(char driver, string port);

		/// <summary>
		/// Turns off the mode storing
		/// </summary>
		/// <param name="driver">модем</param>
		/// <returns></returns>
		Task<bool> ModemModeOffAsync(char driver);

		/// <summary>
		/// Восстанавливает режим работы модема
		/// </summary>
		/// <returns></returns>
		Task ModemModeRestoreAsync();

		Task<string[]> GetModemPortModeStateAsync(char driver);

		/// <summary>
		/// Обконовляет порт и состояние пары
		/// </summary>
		/// <returns>Успех/неудача</returns>
		Task<bool> RefreshPairPortAndStateAsync();

		/// <summary>
		/// Обновляет порт и состояние внутреннего модема
		/// </summary>
		/// <returns>Успех/неудача</returns>
		Task<bool> RefreshInternalPortAndStateAsync();

		/// <summary>
		/// Обновляет порт и состояние внешнего модема
		/// </summary>
		/// <returns>Успех/неудача</returns>
		Task<bool> RefreshDcPortAndStateAsync();

		/// <summary>
		///  Обновляет порт и состояние спектр-модема
		/// </summary>
		/// <returns>Успех/неудача</returns>
		Task<bool> RefreshSpecPortAndStateAsync();

		/// <summary>
		/// Обновляет bluetooth портов модемов и их состояния
		/// </summary>
		/// <returns></returns>
		Task RefreshBltPortsAsync();

		/// <summary>
		/// Проверка режима
		/// </summary>
		/// <returns></returns>
		Task<bool> CheckBltModeAsync();

		/// <summary>
		/// Проверка девайсов на паирунг(внешний модем)
		/// </summary>
		/// <returns></returns>
		Task<string> CheckDevicesForPairingAsync();

		/// <summary>
		/// Подготовка к сбору данных
		/// </summary>
		/// <returns></returns>
		Task<string> PrepareSpectrum();

		/// <summary>
		/// Спектр-режим
		/// </summary>
		/// <returns></returns>
		Task<string> SetModeScan();

		/// <summary>
		/// Filled in by GetSpectrumParams.
		/// </summary>
		ModemSpectrumParams SpecParams { get; }

		/// <summary>
		/// Проверка девайсов на анпаирунг(внешний модем)
		/// </summary>
		/// <param name="pairedBlt"></param>
		/// <returns></returns>
		Task<string> CheckDevicesForUnpairingAsync(string pairedBlt);

		/// <summary>
		/// Параметры для спектра
		/// </summary>
		/// <returns></returns>
		Task<string> GetSpectrumParams();

		/// <summary>
		/// Получение адреса канала(внешний модем)
		/// </summary>
		/// <param name="bltPort">Порт внешнего модема</param>
		/// <returns></returns>
		Task<string> GetChanAddrAsync(char bltPort);

		Task<string> GetModemInternalIdAsync();

		/// <summary>
		/// Refreshes the pair, internal, external and spectrum drivers together.
		/// </summary>
		Task RefreshAllDriverPortAndStateAsync();

		PairingWaiting PairingWaiting { get; set; }
		Task CheckPairingWaiting();
	}
}
