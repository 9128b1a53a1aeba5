namespace NetInterfaces
{
    /// <summary>
    /// Kind of a communication interface of the receiver.
    /// </summary>
    public enum CommunInerfaceType
    {
        Blt,
        Ser
    }
}
