/*
 * Adds status reporting to the dynamic spectrum base class. Load, save, plot and clear operations
 * run the base work and post messages or event codes to Status, and each status method does
 * nothing while Status is null. SetMessage(string) and SetStatus both write Info, so when both run
 * the later call wins. For example, LoadFromFile ends showing the SpectraLoading code rather than
 * the loading message.
 */
namespace SpectraControls
{
	#region Using directives

	using System;
	using System.IO;
	using System.Threading.Tasks;

	using GnssSpectraControls;

	using LocalResources.Properties;

	using SpectraInterfaces;

	using Utilities;

	using NetInterfaces;

	#endregion

	#region --- class DynSpectraViewModelStatusable ---

	public class DynSpectraViewModelStatusable : DynSpectraViewModelBase, IDynSpectraInterface, IStatusable
	{
        #region IStatusable

        /// <summary>
        /// Gets or sets Status.
        /// </summary>
        public IActivityState Status { get; set; }

        /// <summary>
        /// Ends the current activity as an error, using the exception text.
        /// </summary>
        public void SetMessage(Exception ex)
        {
            if (Status != null)
            {
                Status.FinishError(ex.Message);
            }
        }

        public void SetMessage(string message)
        {
            if (Status != null)
            {
                Status.Info = message;
            }
        }

        public void SetStatus(string status)
        {
            if (Status != null)
            {
                Status.Info = status;
            }
        }

        public void ClearStatuses()
        {
            if (Status != null)
            {
                Status.ClearAction();
                Status.Info = string.Empty;
            }
        }

        #endregion

        /// <summary>
        /// An exception from the base load is reported to Status instead of reaching the caller.
        /// </summary>
        public override void LoadFromFile(string filePath)
        {
            SetMessage(Resources.LoadingFromCashString);
            SetStatus(EventCode.SpectraLoading.ToString());

            try
            {
                base.LoadFromFile(filePath);
            }
            catch(Exception e)
            {
                SetMessage(e);
            }
        }
		
        /// <summary>
        /// Any failure is swallowed and shows only as a null result, with no status message.
        /// </summary>
        protected override IReceiverSpectrumInfo DeserializeReceiverInfoJson(string filePath)
        {
            try
            {
                return ConvertUtils.JsonDeserializeFromFile(typeof(ReceiverSpectrumInfo), filePath) as IReceiverSpectrumInfo;
            }
            catch(Exception)
            {
                return null;
            }
        }

        public override void SaveToFile()
        {
            base.SaveToFile();
            SetStatus(EventCode.SpectraSaving.ToString());
        }

        public override string GetPdfReportPath()
        {
            SetMessage(Resources.Saving);
            return base.GetPdfReportPath();
        }

        public override void SaveToAll()
        {
            SetMessage(Resources.Saving);
            
            base.SaveToAll();
            SetStatus(EventCode.SpectraSaving.ToString());
        }

        public override void SavePlots(string path, string header)
        {
            SetMessage(Resources.SavingPlots);
            base.SavePlots(path, header);
            SetStatus(EventCode.SpectraSaving.ToString());
        }

        /// <summary>
        /// The given control saves the plots, not the base class; once that finishes, the directory
        /// of path becomes the shared last folder.
        /// </summary>
        public override async Task SavePlotsAsync(string path, ISpectrumControl control, string header)
        {
            SetMessage(Resources.SavingPlots);

            await control.SavePlotsAsync(path, header);
            
            SpectraViewModelBase.LastPathFolder = Path.GetDirectoryName(path);
            
            SetStatus(EventCode.SpectraSaving.ToString());
        }

        /// <summary>
        /// Statuses are cleared only after the base reset has finished.
        /// </summary>
        public override void ClearAll()
        {
            base.ClearAll();
            ClearStatuses();
        }

        public override void UnloadAll()
        {
            base.UnloadAll();
            ClearStatuses();
        }
	}
	#endregion
}
