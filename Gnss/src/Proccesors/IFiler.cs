namespace Gnss.Proccesors
    {
    /// <summary>
    /// Interface for file-system operations
    /// </summary>
    public interface IFiler
        {
        /// <summary>
        /// True, if File System is Initialized
        /// </summary>
        bool InitFs { get; set; }


        /// <summary>
        /// True, if File System is uploading firmware bundle through upg command now 
        /// </summary>
        bool IsFwUploading { get; set; }
        }
    }
