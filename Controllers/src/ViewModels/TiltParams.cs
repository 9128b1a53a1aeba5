namespace Controllers.ViewModels
{
    /// <summary>
    /// The pole the receiver stands on.
    /// </summary>
    public class TiltParams
    {
        /// <summary>
        /// Height of the antenna above the pole tip, m.
        /// </summary>
        public double PoleHeight { get; set; }
    }
}
