namespace Common.UI.MVVM
{
    /// <summary>
    /// Receives the messages it registered for with the Messenger. A non-null reply ends the send
    /// and is given to the sender.
    /// </summary>
    public interface IListener
    {
        object ReceiveMessage(Message message, object param);
    }
}
