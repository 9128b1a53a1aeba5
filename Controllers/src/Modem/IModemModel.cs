using System;
using System.Threading.Tasks;
using Communication;
using Communication.Radio;
using NetInterfaces;
using Utilities;

namespace Controllers.Modem
{
	using C = Controllers;

	/// <summary>
	/// A modem session that is closed through IClosableSession.
	/// </summary>
	public interface IModemModel : IClosableSession
	{
		string ChannelInfo { get; }

		IModem ModemInfo { get; }

		/// <summary>
		/// Получает информацию о модеме через AF 03
		/// </summary>
		/// <returns></returns>
		Task<bool> GetSessionInfo();

		/// <summary>
		/// Обновляет прошивку MCU (внешнего модема)
		/// </summary>
		/// <param name="path"></param>
		/// <param name="observer"></param>
		/// <returns></returns>
		Task<bool> McuUpdate(string path, IObserver<IFwUploadStatus> observer);

		/// <summary>
		/// Обновляет прошивку радио(внешнего модема)
		/// </summary>
		/// <param name="path"></param>
		/// <param name="observer"></param>
		/// <returns></returns>
		Task<bool> RadioUpdate(string path, IObserver<IFwUploadStatus> observer);

		/// <summary>
		/// Dispose the returned token to stop getting the commands that are sent.
		/// </summary>
		IDisposable SubscribeCommandObserver(IObserver<string> observer);

		IDisposable LinkReplyConsumer(IChunkConsumer<string> consumer);

		Task<bool> McuRadioUpdate(string path, IObserver<IFwUploadStatus> observer);
		
		IModemSession Session { get; }

		/// <summary>
		/// The returned tasks run for the life of the session, and callers await them all.
		/// </summary>
		Task[] StartAsync();

		/// <summary>
		/// Returns true only when the device answered as a modem.
		/// </summary>
		Task<bool> OpenSession();
	}
}
