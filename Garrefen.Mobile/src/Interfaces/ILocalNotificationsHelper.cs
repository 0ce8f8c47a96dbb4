/*
 * Local notifications keyed by an integer id: send now, schedule at a given time with optional
 * daily repeat, or cancel.
 */
using System;

namespace Garrefen.Mobile.Interfaces
{
    public interface ILocalNotificationsHelper
    {
        void Send(int id, string title, string message);
        void SendOnTime(int id, string title, string message, DateTime time, bool repeatDaily = false);
        void Cancel(int id);
    }
}
