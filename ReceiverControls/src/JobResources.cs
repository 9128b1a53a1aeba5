using System.Windows.Input;

namespace ReceiverControls
{
    /// <summary>
    /// Commands of the real-time logger. RTLoggerControl dispatches on their names
    /// (nameof(JobResources.cmdStart)), which equal the keys of its RoutedCommand resources.
    /// </summary>
    public static class JobResources
    {
        public static readonly RoutedCommand cmdStart = new RoutedCommand(nameof(cmdStart), typeof(JobResources));

        public static readonly RoutedCommand cmdStop = new RoutedCommand(nameof(cmdStop), typeof(JobResources));
    }
}
