namespace Controllers.Receiver
{
    /// <summary>
    /// A receiver port and the messages it outputs (the text of "print,/par/out/PORT:on").
    /// </summary>
    public class PortOut
    {
        public string Port { get; set; }

        public string Output { get; set; }
    }
}
