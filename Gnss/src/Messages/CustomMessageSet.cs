namespace Gnss.Messages
{
    /// <summary>
    /// A message set the user keeps in the settings (serialised as XML), not on the receiver.
    /// </summary>
    public class CustomMessageSet : EditableMsgSet
    {
    }
}
