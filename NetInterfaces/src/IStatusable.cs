using System;

namespace NetInterfaces
{
    /// <summary>
    /// An object that reports what it is doing through an activity state.
    /// </summary>
    public interface IStatusable
    {
        IActivityState Status { get; set; }

        void SetMessage(Exception ex);

        void SetMessage(string message);

        void SetStatus(string status);

        void ClearStatuses();
    }
}
