using System;
using System.Threading.Tasks;

namespace Controllers.Modem
{
	using NetInterfaces;

	public enum FwUploadSymbol
	{
		/// <summary>
		/// Signs, that Fw updating process is ok and succesful
		/// </summary>
		Ok,
		/// <summary>
		/// /// Signs, that Fw is bad uploaded or impossible
		/// </summary>
		Error
	}

	/// <summary>
	/// Reports progress to observers while an image is written.
	/// </summary>
	public interface IFwLoadProcessor : IObservable<IFwUploadStatus>
	{
		/// <summary>
		/// Returns false when the upload did not succeed.
		/// </summary>
		Task<bool> FwLoad(byte[] bytes);
	}
}
