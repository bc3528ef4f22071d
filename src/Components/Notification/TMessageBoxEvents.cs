/*
 * Event raised by MessageHintBox with the box, its notification type and the pressed button.
 */
#region

using System;
using UnityEngine.Events;

#endregion

namespace Components.Notification
{
    [Serializable]
    public class TMessageBoxEvents : UnityEvent<MessageHintBox, TNotificationType, TMessageBoxResult>
    {
    }
}
