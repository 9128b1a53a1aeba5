namespace Controllers.Receiver
{
    /// <summary>
    /// Outcome of loading option lines into the receiver: how many were sent, how many the
    /// receiver accepted, and the names of those it refused.
    /// </summary>
    public class OptionLoadingResult
    {
        public int Loaded { get; set; }

        public int Count { get; set; }

        public string[] Errors { get; set; } = new string[0];
    }
}
