/*
 * Shares a stored file by email on Android. SendByEmail copies the named file into a temp file in
 * the external cache directory, exposes it through the app's FileProvider, and opens a chooser for
 * a send intent that carries the file and names the wishlist in the subject. Nothing happens
 * unless the current view is a MainView.
 */
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.ViewModels;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Views;
using MvvmCross;
using System;
using System.IO;
using System.Linq;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Services
{
    public class IOHelperDroid : IOHelper
    {
        public override void SendByEmail(string fileName, string wishListName)
        {
            var activity = Mvx.IoCProvider.Resolve<ICurrentObjectsService>().CurrentView as MainView;
            if (activity != null)
            {
                string filesDir = GetFilePath(fileName);
                var dir = Application.Context.ApplicationContext.ExternalCacheDir;
                // The prefix is the part before the first dot and the suffix the part after the
                // last dot, so "list.v2.csv" gives the prefix "list" and the suffix ".csv".
                var tempFile = Java.IO.File.CreateTempFile(fileName.Split('.').First(), "." + fileName.Split('.').Last(), dir);
                tempFile.SetWritable(true);
                // Overwrite is set because CreateTempFile has already created the destination as
                // an empty file.
                System.IO.File.Copy(filesDir, tempFile.Path, true);
                var email = new Intent(Intent.ActionSend);
                var uri = AndroidX.Core.Content.FileProvider.GetUriForFile(Application.Context, Application.Context.PackageName + ".fileprovider", tempFile);
                // The read grant lets the chosen mail app open the content URI for the attachment.
                email.AddFlags(ActivityFlags.GrantReadUriPermission);

                email.PutExtra(Android.Content.Intent.ExtraSubject,
                    $"Northwind Marking App: export of the wishlist '{wishListName}'");
                email.PutExtra(Intent.ExtraStream, uri);
                email.SetType("message/rfc822");
                activity.StartActivityForResult(Intent.CreateChooser(email, "Send mail..."), 1);
            }
        }
        
    }
}
