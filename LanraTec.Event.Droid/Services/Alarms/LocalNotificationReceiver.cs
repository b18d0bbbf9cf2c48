/*
 * Runs when the scheduled alarm broadcast arrives and posts a notification asking the user to sync
 * their pedometer. Tapping the notification opens MainActivity with the extra "GetDataFromDevice"
 * set to "true".
 */
using Android.App;
using Android.Content;
using Plugin.CurrentActivity;
using Plugin.LocalNotifications;
using LanraTec.Event.Droid.Views;
using Android.Support.V4.App;
using LanraTec.Core.Configurations;

namespace LanraTec.Event.Droid.Services.Alarms
{
    [BroadcastReceiver]
    public class LocalNotificationReceiver : BroadcastReceiver
    {
        /// <summary>
        /// This request code, together with the intent, identifies the PendingIntent; repeated
        /// alarms reuse the same one.
        /// </summary>
        const int NotificationIntentCode = 404;

        public override void OnReceive(Context context, Intent intent)
        {
            // Sets the icon on the local-notifications plugin's static property as well, so the
            // plugin and this receiver use the same icon.
            LocalNotificationsImplementation.NotificationIconId = Resource.Drawable.icon_notification;

            var notificationIntent = new Intent(context, typeof(MainActivity));
            notificationIntent = notificationIntent.PutExtra("GetDataFromDevice", "true");

            // UpdateCurrent keeps the existing PendingIntent for this code and intent and replaces
            // its extras with the new ones.
            var pendingIntent = PendingIntent.GetActivity(context, NotificationIntentCode, notificationIntent,
                PendingIntentFlags.UpdateCurrent);

            NotificationCompat.Builder builder = new NotificationCompat.Builder(context, GlobalConfiguration.NotificationChannelId)
                .SetContentIntent(pendingIntent)
                .SetContentTitle("Sincronizar")
                .SetContentText("Por favor, sincronize os dados do seu pedômetro!")
                .SetSmallIcon(Resource.Drawable.icon_notification)
                .SetPriority(NotificationCompat.PriorityDefault)
                .SetVibrate(new long[] {})
                .SetAutoCancel(true);

            var notification = builder.Build();
            var notificationManager = context.GetSystemService(Context.NotificationService) as NotificationManager;
            // Every broadcast posts under the same fixed id, so repeated alarms replace the one
            // notification instead of adding more.
            notificationManager.Notify(1616, notification);
        }
    }
}
