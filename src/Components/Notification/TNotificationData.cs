/*
 * Plain data for one notification: its type, whether it is forced, a value, display text and a
 * link.
 */
#region

using System.Reflection;
using GameBase;

#endregion

namespace Components.Notification
{
    [Obfuscation(Exclude = true, Feature = "all", ApplyToMembers = true)]
    public class TNotificationData
    {
        public TNotificationType type;
        public bool force = false;
        public string value = string.Empty;
        public string info = string.Empty;
        public string url = string.Empty;
    }
}
