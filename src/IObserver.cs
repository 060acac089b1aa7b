using System.Collections.Generic;

/// <summary>
/// A MessageCenter listener: the ids it listens to, its handler, and calls on register and remove.
/// </summary>
public interface IObserver
{
    List<uint> NotificationRegister();

    void NotificationHandle(uint msgID, params object[] content);

    void OnRegister();

    void OnRemove();
}
