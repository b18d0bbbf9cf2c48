/*
 * Shows a download's progress as one updatable system notification per instance. The constructor
 * raises a static counter shared by all instances, so each instance gets its own notification id
 * (the first is 1001), and every Show call reuses that id to replace the previous notification.
 * The intended order is ShowStarted, then ShowProgress any number of times, then ShowCompleted.
 * After completion, progress calls are ignored, and the final notification opens the file through
 * an app chooser when tapped.
 */
using SyraDor.MVVM.Core.Platforms;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;

namespace SyraDor.MVVM.Droid.Platforms
{
    public class NotificationPlatform : INotificationPlatform
    {
        Android.App.NotificationManager _notificationManager;
        /// <summary>
        /// Used both as the notification id and as the pending-intent request code.
        /// </summary>
        int id = 0; //NotificationID
        /// <summary>
        /// Set by ShowCompleted so that a late ShowProgress cannot overwrite the finished
        /// notification.
        /// </summary>
        bool isCompleted = false;
        static int globalId = 1000;

        public NotificationPlatform()
        {
            var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            // Fetched once and reused for every update of this instance's notification.
            _notificationManager = (Android.App.NotificationManager)context.GetSystemService(Android.Content.Context.NotificationService);
            
            globalId++;
            id = globalId;
        }

        public void ShowStarted(string title, string message)
        {
            //Updatable Notification
            var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            Android.App.Notification.Builder builder = new Android.App.Notification.Builder(context);
            builder.SetContentTitle(title);
            builder.SetContentText(message);

            builder.SetSmallIcon(Resource.Drawable.downloadWhite);
            _notificationManager.Notify(id, builder.Build());
        }

        public void ShowProgress(string title, string message, int current, int max)
        {
            if(!isCompleted)
            {
                var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                Android.App.Notification.Builder builder = new Android.App.Notification.Builder(context);
                // Scales to a 0–100 percentage, using long arithmetic so that current times 100
                // does not overflow int; for example, 250 of 1000 gives 25.
                builder.SetProgress(100, (int)((100L * current) / max), false);
                builder.SetContentTitle(title);
                builder.SetContentText(message);          
                builder.SetSmallIcon(Resource.Drawable.downloadWhite);
            _notificationManager.Notify(id, builder.Build());
            }

        }

        public void ShowCompleted(string title, string message, string filePath)
        {
            isCompleted = true;
            //Updatable Notification
            var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            Android.App.Notification.Builder builder = new Android.App.Notification.Builder(context);
            builder.SetContentTitle(title);
            builder.SetContentText(message);
            // A max of 0 removes the progress bar from the final notification.
            builder.SetProgress(0, 0, false);
            builder.SetSmallIcon(Resource.Drawable.downloadWhite);

            //open file
            var intent = Open(filePath);
            if (intent != null)
            {
                // The request code is this instance's id, so different downloads keep separate
                // pending intents; CancelCurrent replaces any existing one for the same id.
                Android.App.PendingIntent pendingIntent = Android.App.PendingIntent.GetActivity(context, id, intent, Android.App.PendingIntentFlags.CancelCurrent);
                builder.SetContentIntent(pendingIntent);
            }

            _notificationManager.Notify(id, builder.Build());
        }

        /// <summary>
        /// Builds the same view intent as DevicePlatform.OpenFile, using the same MIME mapping and
        /// FileProvider rule for Android N and later, but returns the chooser instead of starting
        /// it.
        /// </summary>
        Android.Content.Intent Open(string path)
        {
            var context = Mvx.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            Java.IO.File file = new Java.IO.File(path);
            file.SetReadable(true);

            string mimeType = "";
            var extension = System.IO.Path.GetExtension(path);
            switch (extension.ToLower())
            {
                case ".txt":
                    mimeType = "text/plain";
                    break;
                case ".doc":
                    mimeType = "application/msword";
                    break;
                case ".docx":
                    mimeType = "application/vnd.openxmlformats-officedocument.wordprocessingml.document";
                    break;

                case ".pdf":
                    mimeType = "application/pdf";
                    break;

                case ".xls":
                    mimeType = "application/vnd.ms-excel";
                    break;
                case ".xlsx":
                    mimeType = "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet";
                    break;

                case ".jpg":
                case ".jpeg":
                    mimeType = "image/jpeg";
                    break;
                case ".png":
                    mimeType = "image/png";
                    break;

                default:
                    mimeType = "*/*";
                    break;

            }

            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
            Android.Net.Uri fileUri = Android.Net.Uri.FromFile(file);

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
            {
                fileUri = Android.Support.V4.Content.FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", file);
                intent.SetDataAndType(fileUri, mimeType);
                intent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
                intent.AddFlags(Android.Content.ActivityFlags.NoHistory);
            }
            else
            {
                intent.SetDataAndType(fileUri, mimeType);
                intent.SetFlags(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.NewDocument);
            }

            // The chooser is returned unstarted so the notification can launch it later through a
            // pending intent.
            return Android.Content.Intent.CreateChooser(intent, "Open file with: ");

        }
    }
}
