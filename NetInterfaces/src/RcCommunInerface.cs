namespace NetInterfaces
{
    /// <summary>
    /// A communication interface of the receiver and its current state.
    /// </summary>
    public class RcCommunInerface
    {
        public CommunInerfaceType Symbol { get; set; }

        public ComInterfaceState State { get; set; }
    }
}
