using NorvelixLibrary.EnumList;
using UnityEngine;

namespace NorvelixLibrary
{
    /// <summary>
    /// Every object that takes events through M_EventManager handles them in this one method.
    /// </summary>
    public interface IEventListener
    {
        void OnEvent(EVENT_TYPE eventType, Component sender, object param = null);
    }
}

namespace NorvelixLibrary.EventManager
{
    /// <summary>
    /// The form of a listener that M_EventManager keeps, the same as IEventListener.OnEvent.
    /// </summary>
    public delegate void OnEventHandler(EVENT_TYPE eventType, Component sender, object param = null);
}
