/// <summary>
/// Base for senders: SendNotification forwards the id and arguments to
/// Singleton&lt;MessageCenter&gt;.Instance, which is fetched on first use and then cached.
/// </summary>
public class Notifier
{
    private MessageCenter _msgCenter;
    protected MessageCenter MsgCenter
    {
        get
        {
            if (_msgCenter == null)
                _msgCenter = Singleton<MessageCenter>.Instance;
            return _msgCenter;
        }
    }

    protected void SendNotification(uint msgID, params object[] data)
    {
        MsgCenter.SendNotification(msgID, data);
    }
}
