// Stand-in for the on-screen notifications: each notification sent is recorded in Sent.
using System.Collections.Generic;
using UnityEngine;

namespace Il2CppScheduleOne.UI
{
    public partial class NotificationsManager
    {
        public sealed record Notification(string Title, string Subtitle, Sprite Icon, float Duration, bool PlaySound);

        public List<Notification> Sent = new();

        public void SendNotification(string title, string subtitle, Sprite icon, float duration, bool playSound) =>
            Sent.Add(new Notification(title, subtitle, icon, duration, playSound));
    }
}
