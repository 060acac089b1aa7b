/*
 * Routes numeric messages to observers. RegisterObserver files an observer under every id its
 * NotificationRegister returns, SendNotification calls NotificationHandle on each observer filed
 * under that id in registration order, and RemoveObserver takes the observer back out. Initialize
 * must run before any of these, since the dictionary is null until then. The class is reached
 * through Singleton<MessageCenter>.Instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MessageCenter : Singleton<MessageCenter>
{
    #region 1. field
    public Dictionary<uint, List<IObserver>> _observers;
    #endregion

    #region 2. unity method

    #endregion

    #region 3. private method
    public MessageCenter()
    {
    }
    #endregion

    #region 4. public method
    public void Initialize()
    {
        _observers = new Dictionary<uint, List<IObserver>>();
    }

    public void RegisterObserver(IObserver observer)
    {
        List<uint> notifications = observer.NotificationRegister();
        // An observer that returns null is neither filed nor told OnRegister.
        if (notifications == null)
        {
            return;
        }

        for (int i = 0; i < notifications.Count; ++i)
        {
            if (_observers.ContainsKey(notifications[i]))
            {
                // A list can hold the same observer more than once: registering twice, or listing
                // an id twice, files the observer twice, and it then hears that message twice.
                _observers[notifications[i]].Add(observer);
            }
            else
            {
                List<IObserver> cObsList = new List<IObserver>();
                cObsList.Add(observer);
                _observers.Add(notifications[i], cObsList);
            }
        }

        observer.OnRegister();
    }

    public void RemoveObserver(IObserver observer)
    {
        List<uint> notifications = observer.NotificationRegister();
        if (notifications == null)
        {
            return;
        }

        for (int i = 0; i < notifications.Count; ++i)
        {
            if (_observers.ContainsKey(notifications[i]))
            {
                List<IObserver> cObsList = _observers[notifications[i]];
                for (int index = 0; index < cObsList.Count; ++index)
                {
                    // Only the first matching entry is removed per id, which undoes one
                    // registration.
                    if (cObsList[index].Equals(observer))
                    {
                        cObsList.RemoveAt(index);
                        break;
                    }
                }

                // Empty lists are dropped, so the dictionary holds only ids that have listeners.
                if (cObsList.Count == 0)
                {
                    _observers.Remove(notifications[i]);
                }
            }
        }

        observer.OnRemove();
    }

    private void NotifyObserver(uint msgID, params object[] content)
    {
        // Ids with no observers are ignored without notice.
        if (_observers.ContainsKey(msgID))
        {
            List<IObserver> cObsList = _observers[msgID];
            if (cObsList != null)
            {
                for (int i = 0; i < cObsList.Count; ++i)
                {
                    cObsList[i].NotificationHandle(msgID, content);
                }
            }
        }
    }

    public void SendNotification(uint msgID, params object[] content)
    {
        NotifyObserver(msgID, content);
    }
    #endregion


}
