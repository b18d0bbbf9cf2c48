/*
 * Implements the core device-platform interface on Android. It reads the app's version name, opens
 * external apps through view intents (a messaging web link, a file chooser, a URL) and shows a
 * one-time licence dialog. The intent and dialog methods resolve the current top activity from the
 * MvvmCross IoC container, so they expect an activity to be in the foreground. ShowEULA stores
 * acceptance in the default shared preferences under a key built from a prefix and the version, so
 * passing a new version string shows the dialog again.
 */
using Android.Content.PM;
using Android.Net;
using Java.IO;
using MvvmCross;
using MvvmCross.Platforms.Android;
using System;
using Uri = Android.Net.Uri;

namespace SyraDor.MVVM.Droid.Platforms
{
    public class DevicePlatform : SyraDor.MVVM.Core.Platforms.IDevicePlatform
    {
        #region Realize Interface
        public string GetVersion()
        {
            var context = Android.App.Application.Context;
            // Looks up this app's own package; VersionName is the version string declared in its
            // manifest.
            PackageInfo info = context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.MetaData);
            return info.VersionName;
        }

        public void OpenWhatsApp(string PhoneNumber, string message = null)
        {
            var context = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
            intent.SetFlags(Android.Content.ActivityFlags.NewTask);
            // The phone number is inserted as given, while the message is URI-encoded so spaces
            // and ampersands do not break the query string.
            intent.SetData(Uri.Parse("https://api.whatsapp.com/send?phone="+ PhoneNumber + "&text="+Uri.Encode(message)));
            context.StartActivity(intent);
        }

        public void OpenFile(string path)
        {
            File file = new File(path);
            // Marks the file readable so the app chosen to view it can open it.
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

            var context = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.N)
            {
                fileUri = Android.Support.V4.Content.FileProvider.GetUriForFile(context, context.PackageName + ".fileprovider", file);
                intent.SetDataAndType(fileUri, mimeType);
                // SetFlags replaces any earlier flags and grants the receiving app read access to
                // the content URI; AddFlags then adds NoHistory on top.
                intent.SetFlags(Android.Content.ActivityFlags.GrantReadUriPermission);
                intent.AddFlags(Android.Content.ActivityFlags.NoHistory);
            }
            else
            {
                intent.SetDataAndType(fileUri, mimeType);
                intent.SetFlags(Android.Content.ActivityFlags.NewTask | Android.Content.ActivityFlags.NewDocument);
            }

            // Wrapping the intent in a chooser lets the user pick the viewer app.
            var chooser = Android.Content.Intent.CreateChooser(intent, "Open file with: ");
            context.StartActivity(chooser);
        }

        /// <summary>
        /// Keys are the prefix plus the version passed in; for example, version "2" gives
        /// "appeula2".
        /// </summary>
        readonly string EULA_PREFIX = "appeula";
        public void ShowEULA(string title, string message, string EulaVersion)
        {
            var context = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            string eulaKey = EULA_PREFIX + EulaVersion;
            var prefs = Android.Preferences.PreferenceManager.GetDefaultSharedPreferences(context);
            bool hasBeenShown = prefs.GetBoolean(eulaKey, false);
            // Does nothing once the key is true, so accepting hides the dialog for that version
            // only.
            if (hasBeenShown == false)
            {
                // Orientation is locked to portrait while the dialog is up; each button sets it
                // back to sensor.
                context.RequestedOrientation = ScreenOrientation.Portrait;

                // Show the Eula
                Android.App.AlertDialog.Builder builder = new Android.App.AlertDialog.Builder(context)
                        .SetTitle(title)
                        .SetMessage(message)
                        .SetCancelable(false)
                        .SetPositiveButton("Aceitar", (senderAlert, args) =>
                        {

                            //Put Prefs to Dialog
                            var edit = prefs.Edit();
                            edit.PutBoolean(eulaKey, true);
                            // Commit writes the preference synchronously, so the acceptance is
                            // stored before the dialog is dismissed.
                            edit.Commit();
                            ((Android.App.AlertDialog)senderAlert).Dismiss();
                            context.RequestedOrientation = ScreenOrientation.Sensor;
                        }).SetNegativeButton(Android.Resource.String.Cancel, (senderAlert, args) =>
                        {
                            //Close System
                            context.Finish();
                            context.RequestedOrientation = ScreenOrientation.Sensor;
                        });
                builder.Create().Show();
            }
        }

        public void OpenURL(string url)
        {
            var context = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            Android.Content.Intent intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
            intent.SetFlags(Android.Content.ActivityFlags.NewTask);
            intent.SetData(Uri.Parse(url));
            context.StartActivity(intent);
        }

        #endregion
    }
}
