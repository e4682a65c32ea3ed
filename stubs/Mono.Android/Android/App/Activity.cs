// Stands in for Android.App.Activity of Mono.Android: a screen whose lifecycle the host's activity manager drives, with its window, content view, results and permission requests.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidHost.Ui;

namespace Android.App
{
    public partial class Activity : ContextThemeWrapper
    {
        private Window window;

        public Activity()
        {
        }

        public virtual Intent Intent { get; set; }

        public Window Window => window ??= new Window(this);

        public virtual ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;

        public string Title { get; set; }

        public Application Application => Application.Context as Application;

        public virtual LayoutInflater LayoutInflater => LayoutInflater.From(this);

        public bool IsFinishing { get; internal set; }

        public bool IsDestroyed => State == LifeState.Destroyed;

        internal LifeState State { get; private set; }

        /// <summary>
        /// The activity that started this one for a result, with its request code.
        /// </summary>
        internal Activity ResultTo { get; set; }

        internal int RequestCode { get; set; } = -1;

        internal Result ResultCode { get; private set; } = Result.Canceled;

        internal Intent ResultData { get; private set; }

        public virtual void SetContentView(int layoutResID)
        {
            Window.SetContentView(layoutResID);
        }

        public virtual void SetContentView(View view)
        {
            Window.SetContentView(view);
        }

        public virtual View FindViewById(int id)
        {
            return Window.FindViewById(id);
        }

        public T FindViewById<T>(int id)
            where T : View
        {
            return (T)FindViewById(id);
        }

        /// <summary>
        /// On the UI thread the action runs at once, else it is posted to it.
        /// </summary>
        public void RunOnUiThread(Action action)
        {
            if (Looper.IsMainThread)
            {
                action();
            }
            else
            {
                Looper.PostToMain(action);
            }
        }

        public bool RequestWindowFeature(WindowFeatures featureId)
        {
            return Window.RequestFeature(featureId);
        }

        public override void StartActivity(Intent intent)
        {
            ActivityManager.StartActivity(this, intent, -1);
        }

        public virtual void StartActivityForResult(Intent intent, int requestCode)
        {
            ActivityManager.StartActivity(this, intent, requestCode);
        }

        /// <summary>
        /// The activity goes once the current message is done: paused, the one below resumed, then stopped and destroyed.
        /// </summary>
        public virtual void Finish()
        {
            IsFinishing = true;
            ActivityManager.Finish(this);
        }

        public void RequestPermissions(string[] permissions, int requestCode)
        {
            ActivityManager.RequestPermissions(this, permissions, requestCode);
        }

        public virtual bool ShouldShowRequestPermissionRationale(string permission)
        {
            return ActivityManager.ShouldShowRationale(permission);
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>
        /// Finishes the activity.
        /// </summary>
        public virtual void OnBackPressed()
        {
            Finish();
        }

        /// <summary>
        /// In this stub the base does nothing, so an override that skips base.OnCreate goes
        /// unnoticed; Android throws SuperNotCalledException when a subclass does not call through
        /// to super.onCreate. Here the lifecycle callbacks are dispatched by PerformCreate either
        /// way.
        /// </summary>
        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
        }

        /// <summary>
        /// The base saves nothing here, unlike Android, whose default saves the window's view
        /// hierarchy state into the bundle so that views with ids get their state back after
        /// recreation.
        /// </summary>
        protected virtual void OnSaveInstanceState(Bundle outState)
        {
        }

        internal void PerformCreate(Bundle savedInstanceState)
        {
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PreCreated, savedInstanceState);
            OnCreate(savedInstanceState);
            State = LifeState.Created;
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.Created, savedInstanceState);
            DispatchFragmentState(LifeState.Created);
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PostCreated, savedInstanceState);
        }

        internal void PerformRestart()
        {
            OnRestart();
        }

        internal void PerformStart()
        {
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PreStarted, null);
            OnStart();
            State = LifeState.Started;
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.Started, null);
            DispatchFragmentState(LifeState.Started);
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PostStarted, null);
        }

        internal void PerformResume()
        {
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PreResumed, null);
            OnResume();
            State = LifeState.Resumed;
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.Resumed, null);
            DispatchFragmentState(LifeState.Resumed);
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PostResumed, null);
        }

        internal void PerformPause()
        {
            DispatchFragmentState(LifeState.Started);
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PrePaused, null);
            OnPause();
            State = LifeState.Started;
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.Paused, null);
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PostPaused, null);
        }

        internal void PerformStop()
        {
            DispatchFragmentState(LifeState.Created);
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PreStopped, null);
            OnStop();
            State = LifeState.Created;
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.Stopped, null);
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PostStopped, null);
        }

        internal void PerformSaveInstanceState(Bundle outState)
        {
            OnSaveInstanceState(outState);
        }

        /// <summary>
        /// A recreated activity (a configuration change) is destroyed without finishing.
        /// </summary>
        internal void PerformDestroy(bool finishing = true)
        {
            IsFinishing = finishing;
            DispatchFragmentState(LifeState.Destroyed);
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PreDestroyed, null);
            OnDestroy();
            State = LifeState.Destroyed;
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.Destroyed, null);
            ActivityManager.DispatchLifecycle(this, LifecycleEvent.PostDestroyed, null);
        }

        internal void PerformNewIntent(Intent intent)
        {
            OnNewIntent(intent);
        }

        internal void PerformActivityResult(int requestCode, Result resultCode, Intent data)
        {
            OnActivityResult(requestCode, resultCode, data);
        }

        /// <summary>
        /// Moves the activity's fragments along with it (FragmentActivity).
        /// </summary>
        internal virtual void DispatchFragmentState(LifeState state)
        {
        }

        internal enum LifeState
        {
            Initialized,
            Created,
            Started,
            Resumed,
            Destroyed
        }

        internal enum LifecycleEvent
        {
            PreCreated,
            Created,
            PostCreated,
            PreStarted,
            Started,
            PostStarted,
            PreResumed,
            Resumed,
            PostResumed,
            PrePaused,
            Paused,
            PostPaused,
            PreStopped,
            Stopped,
            PostStopped,
            PreDestroyed,
            Destroyed,
            PostDestroyed
        }
    }
}
