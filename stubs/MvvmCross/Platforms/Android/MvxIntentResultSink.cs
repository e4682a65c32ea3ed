// Stands in for MvvmCross.Platforms.Android (IMvxIntentResultSink, IMvxIntentResultSource, MvxIntentResultSink, MvxIntentResultEventArgs) of MvvmCross: activity results handed to whoever asked for them.
using System;
using Android.App;
using Android.Content;

namespace MvvmCross.Platforms.Android
{
    public class MvxIntentResultEventArgs : EventArgs
    {
        public MvxIntentResultEventArgs(int requestCode, Result resultCode, Intent data)
        {
            RequestCode = requestCode;
            ResultCode = resultCode;
            Data = data;
        }

        public int RequestCode { get; }

        public Result ResultCode { get; }

        public Intent Data { get; }
    }

    /// <summary>Where MvxActivity.OnActivityResult puts every result.</summary>
    public interface IMvxIntentResultSink
    {
        void OnResult(MvxIntentResultEventArgs result);
    }

    /// <summary>Where MvxAndroidTask listens for the result of the activity it started.</summary>
    public interface IMvxIntentResultSource
    {
        event EventHandler<MvxIntentResultEventArgs> Result;
    }

    /// <summary>
    /// A result put into the sink is raised at once to the Result listeners.
    /// </summary>
    public class MvxIntentResultSink : IMvxIntentResultSink, IMvxIntentResultSource
    {
        public event EventHandler<MvxIntentResultEventArgs> Result;

        public void OnResult(MvxIntentResultEventArgs result)
        {
            Result?.Invoke(this, result);
        }
    }
}
