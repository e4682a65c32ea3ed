/*
 * Emails an exported file, but only while the current view is MainView; otherwise it does nothing.
 * It copies the file from the app's Personal folder to a temp file in the external cache. That
 * temp file is exposed through the "<package>.fileprovider" FileProvider, and a chooser opens for
 * an ACTION_SEND intent of type message/rfc822.
 */
using Android.Content;
using Android.Net;
using Android.OS;
using Valrenia.LannoRel.HmiXamarinApp.Core.Helpers;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Views;
using System;
using System.IO;
using System.Linq;
using MvvmCross;
using Environment = Android.OS.Environment;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Services
{
	public class DroidEmailSender : AbsEmailSender
	{
		public override void SendByEmail(string fileName, string wishListName)
		{
			var currentView = Mvx.IoCProvider.Resolve<ICurrentObjectsService>().CurrentView;
			if (currentView is MainView mView)
			{
				var exportDirRootPath = IOHelper.GetFilePath(fileName, "");
				// The file is read from the Personal folder plus fileName, so it must already
				// exist there.
				string stringPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal), fileName);

				// Makes sure the source's parent directory exists before the copy.
				if (!Directory.Exists(Path.GetDirectoryName(stringPath)))
				{
					Directory.CreateDirectory(Path.GetDirectoryName(stringPath));
				}

                //Copy to cache
				var newFile = Java.IO.File.CreateTempFile(fileName.Split('.', StringSplitOptions.None).First(),
						'.' + fileName.Split('.', StringSplitOptions.None).Last(),
						Android.App.Application.Context.ApplicationContext.ExternalCacheDir);
				
				// The temp file's prefix is the text before the first '.' and its suffix the text
				// after the last one. For "list.v2.csv" that is "list" and ".csv". Java requires a
				// prefix of at least three characters.
				newFile.SetWritable(true);
				// Overwrites the empty temp file with the source content.
				System.IO.File.Copy(stringPath, newFile.Path, true);


				Intent emailIntent = new Intent(Intent.ActionSend);
				// A content Uri lets the mail app read the cached file without a raw file path;
				// the authority must match the provider declared for the package.
				Android.Net.Uri path = AndroidX.Core.Content.FileProvider.GetUriForFile(Android.App.Application.Context,
						Android.App.Application.Context.PackageName + ".fileprovider", newFile);
				// Without this grant the receiving app could not open the attached content Uri.
				emailIntent.AddFlags(ActivityFlags.GrantReadUriPermission);
				emailIntent.PutExtra(Intent.ExtraSubject, "Marking App: export of the wishlist '" + wishListName + "'");
				emailIntent.PutExtra(Intent.ExtraStream, path);
				emailIntent.SetType("message/rfc822");

				// Request code 1; the result of the chooser is not handled here.
				mView.StartActivityForResult(Intent.CreateChooser(emailIntent, "Send mail..."), 1);
			}
		}
	}
}
