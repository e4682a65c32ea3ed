/*
 * Lets the user pick one or more images with the system content picker and reports them as
 * file-path Uris. OnLoadImages stores the callbacks and a TaskCompletionSource and then starts an
 * ACTION_GET_CONTENT intent. The MvvmCross result hook sends the matching request code to
 * ProcessPictures. That method turns each returned content Uri into a file path through MediaStore
 * queries. It then either hands the list to the callback and task, or calls AssumeCancelled and
 * cancels the task. Only one request may be pending, because currentRequestParameters is cleared
 * only after a result has been handled.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Provider;
using MvvmCross.Exceptions;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Android.Database;
using MvvmCross;
using Android.Graphics;
using Bitmap = Android.Graphics.Bitmap;
using Android.Media;


namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies
{
    public class DroidImagesLoader : MvxAndroidTask, IImagesLoader
    {
        /// <summary>
        /// Request code passed to StartActivityForResult and matched again in
        /// ProcessMvxIntentResult.
        /// </summary>
        public const int PICK_IMAGE_MULTIPLE = 1;

        /// <summary>
        /// Holds the pending request's callbacks and sizing values from the OnLoadImages call until
        /// the result arrives.
        /// </summary>
        class RequestParameters
        {
            public RequestParameters(int maxPixelDimension, int percentQuality, Action<List<Uri>> pictureAvailable, Action assumeCancelled)
            {
                PercentQuality = percentQuality;
                MaxPixelDimension = maxPixelDimension;
                AssumeCancelled = assumeCancelled;
                PictureAvailable = pictureAvailable;
            }

            public Action<List<Uri>> PictureAvailable { get; private set; }

            public Action AssumeCancelled { get; private set; }

            public int MaxPixelDimension { get; private set; }

            public int PercentQuality { get; private set; }
        }

        private RequestParameters currentRequestParameters;
        private System.Threading.Tasks.TaskCompletionSource<List<Uri>> currentTaskCompletion;

        public System.Threading.Tasks.Task<List<Uri>> OnLoadImages(int maxPixelDimension, int percentQuality, Action<List<Uri>> picturesAvailable, Action assumeCancelled)
        {
            // The task completes with the picked images as the callbacks are called, or is cancelled.
            var tcs = new System.Threading.Tasks.TaskCompletionSource<List<Uri>>();
            // A non-null value means a picker result is still outstanding, so a second call is
            // refused.
            if (currentRequestParameters != null)
            {
                throw new MvxException("Cannot request a second picture while the first request is still pending");
            }

            currentRequestParameters = new RequestParameters(maxPixelDimension, percentQuality, picturesAvailable, assumeCancelled);
            currentTaskCompletion = tcs;

            var imageIntent = new Intent();
            imageIntent.SetType("image/*");
            // Lets the picker return several items, which then arrive in ClipData instead of
            // DataString.
            imageIntent.PutExtra(Intent.ExtraAllowMultiple, true);

            imageIntent.SetAction(Intent.ActionGetContent);

            // Returns right away; the selection comes back later through ProcessMvxIntentResult.
            StartActivityForResult(PICK_IMAGE_MULTIPLE, imageIntent);
            return tcs.Task;
        }

        /// <summary>
        /// Any exception from handling the result is caught and dropped here. ProcessPictures'
        /// finally block has already cancelled the task and called AssumeCancelled by then.
        /// </summary>
        protected override void ProcessMvxIntentResult(MvxIntentResultEventArgs result)
        {
            
            try
            {
                var requestCode = result.RequestCode;
                switch (requestCode)
                {
                    case PICK_IMAGE_MULTIPLE:
                        ProcessPictures(result);
                        break;
                }

            }
            catch (Exception)
            {
            }
        }

        private void ProcessPictures(MvxIntentResultEventArgs result)
        {
            // A result with no pending request is ignored.
            if (currentRequestParameters == null)
            {
                return;
            }

            var wasFinished = false;
            try
            {
                // If the user backs out of the picker, this returns early and the finally block
                // reports a cancellation.
                if (result.ResultCode != Android.App.Result.Ok) // compare the resultCode to the expected value:
                    return;

                var namesList = new List<Uri>();

                // A single pick comes back in DataString. A multiple pick leaves it empty and
                // fills ClipData; for example, three chosen images give ItemCount 3 and three
                // paths.
                if (!string.IsNullOrWhiteSpace(result.Data.DataString))
                {
                    namesList.Add(new Uri(GetRealPathFromURI(Android.Net.Uri.Parse(result.Data.DataString))));
                }
                else
                {
                    for (int i = 0; i < result.Data.ClipData.ItemCount; ++i)
                    {
                        namesList.Add(new Uri(GetRealPathFromURI(result.Data.ClipData.GetItemAt(i).Uri)));
                    }
                }

                currentRequestParameters.PictureAvailable(namesList);
                // TrySetResult does not throw if the task was already completed.
                currentTaskCompletion.TrySetResult(namesList);
                // Set only after both the callback and the task got the list, so the finally block
                // knows not to cancel.
                wasFinished = true;
            }
            finally
            {
                // AssumeCancelled runs only when no pictures were handed on.
                if (!wasFinished)
                {
                    currentRequestParameters.AssumeCancelled();
                    currentTaskCompletion.TrySetCanceled();
                }
                
                // Clearing this allows the next OnLoadImages call. currentTaskCompletion is simply
                // replaced by that call.
                currentRequestParameters = null;
            }
        }

        /// <summary>
        /// Resolves a file path by querying the content Uri for a "_data" column. If that column is
        /// missing, it treats the part after ':' in the document id as a MediaStore image _id. For
        /// example, id "image:42" leads to a query for _id=42, first in internal and then in
        /// external images.
        /// </summary>
        public string GetRealPathFromURI(Android.Net.Uri contentURI)
        {
            ICursor cursor = null;
            String thePath = "";
            // The current top activity supplies the ContentResolver for both queries.
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            cursor = activity.ContentResolver.Query(contentURI, null, null, null, null);
            // Only the first row is read.
            cursor.MoveToFirst();
            int column_index = cursor.GetColumnIndex("_data");
            if (column_index != -1)
            {
                thePath = cursor.GetString(column_index);
            }
            else
            {
                ICursor cursorId = null;
                String id = DocumentsContract.GetDocumentId(contentURI);
                String[] idSplit = id.Split(':');
                String trueId = idSplit[1];

                String whereque = "_id=?";
                var filePathColumn = new String[] { "_data" };

                cursorId = activity.ContentResolver.Query(MediaStore.Images.Media.InternalContentUri, filePathColumn, whereque,
                        new string[]{ trueId }, null);
                // The external store is tried only when the internal store returns no rows.
                if(cursorId.Count==0)
                    cursorId = activity.ContentResolver.Query(MediaStore.Images.Media.ExternalContentUri, filePathColumn, whereque,
                        new string[]{ trueId }, null);

                // Throws if the column is missing. ProcessMvxIntentResult swallows that, and the
                // request ends as cancelled.
                int column_indexdata = cursorId.GetColumnIndexOrThrow("_data");
                cursorId.MoveToFirst();
                thePath = cursorId.GetString(column_indexdata);

                return thePath;
            }

            return thePath;
        }


    }
}
