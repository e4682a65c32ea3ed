// Stands in for Android's activity manager and window manager: starts activities from intents and drives their lifecycle, keeps the dialogs shown over them, records intents for other apps, and asks the host for permissions and results.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.Content.PM;

namespace AndroidHost.Ui
{
    /// <summary>
    /// One task of activities, bottom first. Explicit intents name an activity class of the app (by .NET type,
    /// or by class name: full .NET name, [Activity(Name)] or [Register] name); the activity is made by
    /// reflection and goes OnCreate, OnStart, OnResume while the one below pauses and then stops. LaunchMode
    /// SingleTask/SingleInstance and ActivityFlags.ReorderToFront/ClearTop reuse a running instance
    /// (OnNewIntent); NoHistory activities finish once another covers them. Any other intent is for another
    /// app: it is recorded, and started for a result it covers the requester until the host answers.
    /// Everything runs on the UI thread; the host's calls are carried there.
    /// </summary>
    public static class ActivityManager
    {
        private static readonly string[] RuntimePermissions =
        {
            Android.Manifest.Permission.AccessCoarseLocation,
            Android.Manifest.Permission.AccessFineLocation,
            Android.Manifest.Permission.BluetoothConnect,
            Android.Manifest.Permission.BluetoothScan,
            "android.permission.BLUETOOTH_ADVERTISE",
            Android.Manifest.Permission.Camera,
            Android.Manifest.Permission.ReadExternalStorage,
            Android.Manifest.Permission.WriteExternalStorage,
            Android.Manifest.Permission.ReadMediaImages,
            "android.permission.READ_MEDIA_VIDEO",
            "android.permission.RECORD_AUDIO",
            "android.permission.POST_NOTIFICATIONS"
        };

        private static readonly object sync = new object();
        private static readonly List<Activity> stack = new List<Activity>();
        private static readonly List<Dialog> windows = new List<Dialog>();
        private static readonly List<ExternalActivity> externals = new List<ExternalActivity>();
        private static readonly List<PermissionRequest> permissionRequests = new List<PermissionRequest>();
        private static readonly HashSet<string> granted = new HashSet<string>();
        private static readonly HashSet<string> denied = new HashSet<string>();
        private static readonly List<IComponentCallbacks> componentCallbacks = new List<IComponentCallbacks>();
        private static readonly List<Application.IActivityLifecycleCallbacks> lifecycleCallbacks = new List<Application.IActivityLifecycleCallbacks>();

        /// <summary>
        /// The running activities, bottom first.
        /// </summary>
        public static IReadOnlyList<Activity> Activities
        {
            get
            {
                lock (sync)
                {
                    return stack.ToList();
                }
            }
        }

        public static Activity TopActivity
        {
            get
            {
                lock (sync)
                {
                    return stack.LastOrDefault();
                }
            }
        }

        /// <summary>
        /// The app is in the background (Home) until Return.
        /// </summary>
        public static bool InBackground { get; private set; }

        /// <summary>
        /// Every intent that went to another app, oldest first.
        /// </summary>
        public static IReadOnlyList<ExternalActivity> ExternalIntents
        {
            get
            {
                lock (sync)
                {
                    return externals.ToList();
                }
            }
        }

        /// <summary>
        /// Intents for another app started for a result that the host has not answered yet.
        /// </summary>
        public static IReadOnlyList<ExternalActivity> PendingResults
        {
            get
            {
                lock (sync)
                {
                    return externals.Where(e => e.Pending).ToList();
                }
            }
        }

        public static IReadOnlyList<PermissionRequest> PendingPermissionRequests
        {
            get
            {
                lock (sync)
                {
                    return permissionRequests.ToList();
                }
            }
        }

        /// <summary>
        /// Makes the process's Application (the given subclass, else a plain one), sets Application.Context and
        /// calls its OnCreate on the UI thread.
        /// </summary>
        public static Application CreateApplication(Type applicationType = null)
        {
            return Looper.OnMain(() =>
            {
                var application = applicationType == null ? new Application() : (Application)Activator.CreateInstance(applicationType);
                Application.Context = application;
                application.OnCreate();
                return application;
            });
        }

        /// <summary>
        /// The app's activity marked [Activity(MainLauncher = true)].
        /// </summary>
        public static Type FindMainLauncher(Assembly appAssembly)
        {
            return appAssembly.GetTypes().FirstOrDefault(t => !t.IsAbstract && typeof(Activity).IsAssignableFrom(t)
                && t.GetCustomAttribute<ActivityAttribute>(false)?.MainLauncher == true);
        }

        /// <summary>
        /// Starts the main launcher activity of the assembly with the intent (a MAIN/LAUNCHER one when null, or
        /// e.g. a VIEW intent with a content: URI of a file) and returns the top activity once its start ran.
        /// </summary>
        public static Activity LaunchMain(Assembly appAssembly, Intent intent = null)
        {
            var type = FindMainLauncher(appAssembly) ?? throw new InvalidOperationException("No activity of " + appAssembly.GetName().Name + " is marked MainLauncher");
            intent ??= new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
            intent.SetClass(Application.Context, type);
            return Launch(intent);
        }

        /// <summary>
        /// Starts the activity the intent names, as the launcher does (FLAG_ACTIVITY_NEW_TASK).
        /// </summary>
        public static Activity Launch(Intent intent)
        {
            return Looper.OnMain(() =>
            {
                intent.AddFlags(ActivityFlags.NewTask);
                RealStart(Application.Context, intent, -1);
                return TopActivity;
            });
        }

        /// <summary>
        /// The back key: the top dialog first (its key listener, else cancel when cancelable), then a screen of
        /// another app over the app (answered Canceled), a permission dialog (denied), else the top activity's
        /// OnBackPressed.
        /// </summary>
        public static void Back()
        {
            Looper.OnMain(() =>
            {
                if (InBackground)
                {
                    return;
                }
                var top = TopActivity;
                var dialog = TopDialog(top);
                if (dialog != null)
                {
                    dialog.DispatchBack();
                    return;
                }
                if (PendingResults.Any(p => p.Requester == top))
                {
                    AnswerPendingResult(Result.Canceled, null);
                    return;
                }
                if (PendingPermissionRequests.Any(p => p.Activity == top))
                {
                    AnswerPermissionRequest(false);
                    return;
                }
                top?.OnBackPressed();
            });
        }

        /// <summary>
        /// The home key: the top activity pauses and stops (a NoHistory one finishes) and the app's component
        /// callbacks get OnTrimMemory(UiHidden).
        /// </summary>
        public static void Home()
        {
            Looper.OnMain(() =>
            {
                if (InBackground)
                {
                    return;
                }
                InBackground = true;
                var top = TopActivity;
                if (top != null)
                {
                    Cover(top);
                    if (IsNoHistory(top))
                    {
                        Remove(top);
                    }
                }
                DispatchTrimMemory(TrimMemory.UiHidden);
            });
        }

        /// <summary>
        /// Back to the app from the launcher's recent apps: the top activity restarts, starts and resumes.
        /// </summary>
        public static void Return()
        {
            Looper.OnMain(() =>
            {
                if (!InBackground)
                {
                    return;
                }
                InBackground = false;
                var top = TopActivity;
                if (top != null)
                {
                    Uncover(top);
                }
            });
        }

        /// <summary>
        /// A configuration change the top activity does not handle itself (e.g. the system language): it pauses,
        /// stops, saves its state and is destroyed without finishing (its dialogs go with it); a new instance of its
        /// class with the same intent is created from the saved state, started and resumed.
        /// </summary>
        public static void Recreate()
        {
            Looper.OnMain(() =>
            {
                var old = TopActivity ?? throw new InvalidOperationException("The app shows no activity");
                if (InBackground)
                {
                    throw new InvalidOperationException("The app is in the background (return first)");
                }
                Cover(old);
                var state = new Android.OS.Bundle();
                old.PerformSaveInstanceState(state);
                old.PerformDestroy(false);
                foreach (var dialog in DialogsOf(old))
                {
                    dialog.RemoveLeaked();
                }
                var activity = (Activity)Activator.CreateInstance(old.GetType());
                activity.Intent = old.Intent;
                activity.Title = old.Title;
                activity.RequestedOrientation = old.RequestedOrientation;
                activity.ResultTo = old.ResultTo;
                activity.RequestCode = old.RequestCode;
                lock (sync)
                {
                    stack[stack.IndexOf(old)] = activity;
                }
                activity.PerformCreate(state);
                activity.PerformStart();
                activity.PerformResume();
            });
        }

        /// <summary>
        /// Answers the latest pending result: the requester gets OnActivityResult, then comes back to the front.
        /// </summary>
        public static void AnswerPendingResult(Result resultCode, Intent data)
        {
            Looper.OnMain(() =>
            {
                ExternalActivity record;
                lock (sync)
                {
                    record = externals.LastOrDefault(e => e.Pending) ?? throw new InvalidOperationException("No result is pending");
                    record.Pending = false;
                }
                var requester = record.Requester;
                if (requester.IsDestroyed)
                {
                    return;
                }
                requester.PerformActivityResult(record.RequestCode, resultCode, data);
                if (requester == TopActivity)
                {
                    Uncover(requester);
                }
            });
        }

        /// <summary>
        /// The user allows or denies the oldest pending permission request: its activity gets
        /// OnRequestPermissionsResult, then resumes.
        /// </summary>
        public static void AnswerPermissionRequest(bool allow)
        {
            Looper.OnMain(() =>
            {
                PermissionRequest request;
                lock (sync)
                {
                    request = permissionRequests.FirstOrDefault() ?? throw new InvalidOperationException("No permission request is pending");
                    permissionRequests.Remove(request);
                    foreach (var permission in request.Permissions.Where(p => !IsGranted(p)))
                    {
                        if (allow)
                        {
                            granted.Add(permission);
                            denied.Remove(permission);
                        }
                        else
                        {
                            denied.Add(permission);
                        }
                    }
                }
                var results = request.Permissions.Select(p => IsGranted(p) ? Permission.Granted : Permission.Denied).ToArray();
                var activity = request.Activity;
                if (activity.IsDestroyed)
                {
                    return;
                }
                activity.OnRequestPermissionsResult(request.RequestCode, request.Permissions, results);
                if (activity == TopActivity)
                {
                    Uncover(activity);
                }
            });
        }

        /// <summary>
        /// Grants a runtime permission beforehand (as granted from the system settings).
        /// </summary>
        public static void GrantPermission(string permission)
        {
            lock (sync)
            {
                granted.Add(permission);
                denied.Remove(permission);
            }
        }

        /// <summary>
        /// Install-time (non-runtime) permissions are granted; runtime ones once the user allowed them.
        /// </summary>
        internal static bool IsGranted(string permission)
        {
            lock (sync)
            {
                return granted.Contains(permission) || !RuntimePermissions.Contains(permission);
            }
        }

        /// <summary>
        /// True after the user denied the permission and has not granted it since.
        /// </summary>
        internal static bool ShouldShowRationale(string permission)
        {
            lock (sync)
            {
                return denied.Contains(permission) && !granted.Contains(permission);
            }
        }

        internal static void StartActivity(Context from, Intent intent, int requestCode)
        {
            Looper.PostToMain(() => RealStart(from, intent, requestCode));
        }

        internal static void Finish(Activity activity)
        {
            Looper.PostToMain(() => RealFinish(activity));
        }

        /// <summary>
        /// All granted: the result comes at once; else the request waits for the host, its permission dialog
        /// pausing the activity.
        /// </summary>
        internal static void RequestPermissions(Activity activity, string[] permissions, int requestCode)
        {
            Looper.PostToMain(() =>
            {
                if (permissions.All(IsGranted))
                {
                    activity.OnRequestPermissionsResult(requestCode, permissions, permissions.Select(_ => Permission.Granted).ToArray());
                    return;
                }
                lock (sync)
                {
                    permissionRequests.Add(new PermissionRequest(activity, permissions, requestCode));
                }
                if (activity.State == Activity.LifeState.Resumed)
                {
                    activity.PerformPause();
                }
            });
        }

        internal static void AddWindow(Dialog dialog)
        {
            lock (sync)
            {
                windows.Remove(dialog);
                windows.Add(dialog);
            }
        }

        internal static void RemoveWindow(Dialog dialog)
        {
            lock (sync)
            {
                windows.Remove(dialog);
            }
        }

        /// <summary>
        /// The dialog on top of the activity, if one is shown.
        /// </summary>
        internal static Dialog TopDialog(Activity activity)
        {
            lock (sync)
            {
                return windows.LastOrDefault(w => w.IsShowing && w.OwnerActivity == activity);
            }
        }

        internal static IReadOnlyList<Dialog> DialogsOf(Activity activity)
        {
            lock (sync)
            {
                return windows.Where(w => w.IsShowing && w.OwnerActivity == activity).ToList();
            }
        }

        internal static void AddComponentCallbacks(IComponentCallbacks callback)
        {
            lock (sync)
            {
                componentCallbacks.Add(callback);
            }
        }

        internal static void AddLifecycleCallbacks(Application.IActivityLifecycleCallbacks callback)
        {
            lock (sync)
            {
                lifecycleCallbacks.Add(callback);
            }
        }

        internal static void RemoveLifecycleCallbacks(Application.IActivityLifecycleCallbacks callback)
        {
            lock (sync)
            {
                lifecycleCallbacks.Remove(callback);
            }
        }

        internal static void DispatchLifecycle(Activity activity, Activity.LifecycleEvent step, Android.OS.Bundle bundle)
        {
            Application.IActivityLifecycleCallbacks[] callbacks;
            lock (sync)
            {
                callbacks = lifecycleCallbacks.ToArray();
            }
            foreach (var callback in callbacks)
            {
                switch (step)
                {
                    case Activity.LifecycleEvent.PreCreated:
                        callback.OnActivityPreCreated(activity, bundle);
                        break;
                    case Activity.LifecycleEvent.Created:
                        callback.OnActivityCreated(activity, bundle);
                        break;
                    case Activity.LifecycleEvent.PostCreated:
                        callback.OnActivityPostCreated(activity, bundle);
                        break;
                    case Activity.LifecycleEvent.PreStarted:
                        callback.OnActivityPreStarted(activity);
                        break;
                    case Activity.LifecycleEvent.Started:
                        callback.OnActivityStarted(activity);
                        break;
                    case Activity.LifecycleEvent.PostStarted:
                        callback.OnActivityPostStarted(activity);
                        break;
                    case Activity.LifecycleEvent.PreResumed:
                        callback.OnActivityPreResumed(activity);
                        break;
                    case Activity.LifecycleEvent.Resumed:
                        callback.OnActivityResumed(activity);
                        break;
                    case Activity.LifecycleEvent.PostResumed:
                        callback.OnActivityPostResumed(activity);
                        break;
                    case Activity.LifecycleEvent.PrePaused:
                        callback.OnActivityPrePaused(activity);
                        break;
                    case Activity.LifecycleEvent.Paused:
                        callback.OnActivityPaused(activity);
                        break;
                    case Activity.LifecycleEvent.PostPaused:
                        callback.OnActivityPostPaused(activity);
                        break;
                    case Activity.LifecycleEvent.PreStopped:
                        callback.OnActivityPreStopped(activity);
                        break;
                    case Activity.LifecycleEvent.Stopped:
                        callback.OnActivityStopped(activity);
                        break;
                    case Activity.LifecycleEvent.PostStopped:
                        callback.OnActivityPostStopped(activity);
                        break;
                    case Activity.LifecycleEvent.PreDestroyed:
                        callback.OnActivityPreDestroyed(activity);
                        break;
                    case Activity.LifecycleEvent.Destroyed:
                        callback.OnActivityDestroyed(activity);
                        break;
                    case Activity.LifecycleEvent.PostDestroyed:
                        callback.OnActivityPostDestroyed(activity);
                        break;
                }
            }
        }

        private static void RealStart(Context from, Intent intent, int requestCode)
        {
            var requester = from as Activity;
            var type = ResolveActivity(intent);
            if (type == null)
            {
                StartExternal(intent, requester, requestCode);
                return;
            }
            var mode = type.GetCustomAttribute<ActivityAttribute>(false)?.LaunchMode ?? LaunchMode.Multiple;
            var flags = intent.Flags;
            InBackground = false;
            Activity existing;
            lock (sync)
            {
                existing = stack.LastOrDefault(a => a.GetType() == type && !a.IsFinishing);
            }
            var top = TopActivity;
            if (existing != null && (mode == LaunchMode.SingleTask || mode == LaunchMode.SingleInstance || (flags & ActivityFlags.ClearTop) != 0))
            {
                BringBack(existing, intent, true);
            }
            else if (existing != null && (flags & ActivityFlags.ReorderToFront) != 0)
            {
                BringBack(existing, intent, false);
            }
            else if (top != null && top.GetType() == type && !top.IsFinishing && (mode == LaunchMode.SingleTop || (flags & ActivityFlags.SingleTop) != 0))
            {
                BringBack(top, intent, false);
            }
            else
            {
                CreateNew(type, intent, requestCode >= 0 ? requester : null, requestCode);
            }
            if ((flags & ActivityFlags.ClearTask) != 0 && (flags & ActivityFlags.NewTask) != 0)
            {
                var newTop = TopActivity;
                foreach (var other in Activities.Where(a => a != newTop).Reverse())
                {
                    Remove(other);
                }
            }
        }

        private static void CreateNew(Type type, Intent intent, Activity requester, int requestCode)
        {
            var previous = TopActivity;
            if (previous != null && previous.State == Activity.LifeState.Resumed)
            {
                previous.PerformPause();
            }
            Activity activity;
            try
            {
                activity = (Activity)Activator.CreateInstance(type);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
            var manifest = type.GetCustomAttribute<ActivityAttribute>(false);
            activity.Intent = intent;
            activity.Title = Label(manifest?.Label);
            activity.RequestedOrientation = manifest?.ScreenOrientation ?? ScreenOrientation.Unspecified;
            activity.ResultTo = requester;
            activity.RequestCode = requester == null ? -1 : requestCode;
            lock (sync)
            {
                stack.Add(activity);
            }
            activity.PerformCreate(null);
            activity.PerformStart();
            activity.PerformResume();
            if (previous != null && !previous.IsDestroyed)
            {
                if (IsNoHistory(previous))
                {
                    Remove(previous);
                }
                else if (previous.State == Activity.LifeState.Started)
                {
                    previous.PerformStop();
                }
            }
        }

        private static void BringBack(Activity activity, Intent intent, bool clearAbove)
        {
            var previous = TopActivity;
            if (previous == activity)
            {
                if (activity.State == Activity.LifeState.Resumed)
                {
                    activity.PerformPause();
                }
                activity.PerformNewIntent(intent);
                Uncover(activity);
                return;
            }
            if (previous != null && previous.State == Activity.LifeState.Resumed)
            {
                previous.PerformPause();
            }
            if (clearAbove)
            {
                foreach (var above in Activities.SkipWhile(a => a != activity).Skip(1).Reverse())
                {
                    Remove(above);
                }
            }
            else
            {
                lock (sync)
                {
                    stack.Remove(activity);
                    stack.Add(activity);
                }
            }
            activity.PerformNewIntent(intent);
            Uncover(activity);
            if (!clearAbove && previous != null && !previous.IsDestroyed)
            {
                if (IsNoHistory(previous))
                {
                    Remove(previous);
                }
                else if (previous.State == Activity.LifeState.Started)
                {
                    previous.PerformStop();
                }
            }
        }

        private static void StartExternal(Intent intent, Activity requester, int requestCode)
        {
            var record = new ExternalActivity(intent, requester, requestCode);
            lock (sync)
            {
                externals.Add(record);
            }
            if (record.Pending && requester == TopActivity)
            {
                Cover(requester);
            }
        }

        private static void RealFinish(Activity activity)
        {
            if (activity.IsDestroyed || !Activities.Contains(activity))
            {
                return;
            }
            var wasTop = activity == TopActivity;
            if (activity.State == Activity.LifeState.Resumed)
            {
                activity.PerformPause();
            }
            lock (sync)
            {
                stack.Remove(activity);
            }
            var next = TopActivity;
            if (activity.ResultTo != null && !activity.ResultTo.IsDestroyed && activity.RequestCode >= 0)
            {
                activity.ResultTo.PerformActivityResult(activity.RequestCode, activity.ResultCode, activity.ResultData);
            }
            if (wasTop && next != null)
            {
                Uncover(next);
            }
            Destroy(activity);
            if (TopActivity == null)
            {
                DispatchTrimMemory(TrimMemory.UiHidden);
            }
        }

        /// <summary>
        /// Takes an activity out of the task at once (stopped and destroyed), no result delivered.
        /// </summary>
        private static void Remove(Activity activity)
        {
            activity.IsFinishing = true;
            if (activity.State == Activity.LifeState.Resumed)
            {
                activity.PerformPause();
            }
            lock (sync)
            {
                stack.Remove(activity);
            }
            Destroy(activity);
        }

        private static void Destroy(Activity activity)
        {
            if (activity.State == Activity.LifeState.Started)
            {
                activity.PerformStop();
            }
            if (activity.State != Activity.LifeState.Destroyed)
            {
                activity.PerformDestroy();
            }
            foreach (var dialog in DialogsOf(activity))
            {
                dialog.RemoveLeaked();
            }
            lock (sync)
            {
                permissionRequests.RemoveAll(r => r.Activity == activity);
            }
        }

        /// <summary>
        /// Something covers the activity: it pauses and stops.
        /// </summary>
        private static void Cover(Activity activity)
        {
            if (activity.State == Activity.LifeState.Resumed)
            {
                activity.PerformPause();
            }
            if (activity.State == Activity.LifeState.Started)
            {
                activity.PerformStop();
            }
        }

        /// <summary>
        /// The activity is on top again: restarted and started when stopped, resumed unless the app is in the
        /// background or another app's screen or a permission dialog still covers it.
        /// </summary>
        private static void Uncover(Activity activity)
        {
            if (InBackground || activity.IsDestroyed)
            {
                return;
            }
            bool covered;
            lock (sync)
            {
                covered = externals.Any(e => e.Pending && e.Requester == activity);
            }
            if (covered)
            {
                return;
            }
            if (activity.State == Activity.LifeState.Created)
            {
                activity.PerformRestart();
                activity.PerformStart();
            }
            bool asking;
            lock (sync)
            {
                asking = permissionRequests.Any(r => r.Activity == activity);
            }
            if (!asking && activity.State == Activity.LifeState.Started)
            {
                activity.PerformResume();
            }
        }

        private static void DispatchTrimMemory(TrimMemory level)
        {
            (Application.Context as Application)?.OnTrimMemory(level);
            IComponentCallbacks[] callbacks;
            lock (sync)
            {
                callbacks = componentCallbacks.ToArray();
            }
            foreach (var callback in callbacks.OfType<IComponentCallbacks2>())
            {
                callback.OnTrimMemory(level);
            }
        }

        /// <summary>
        /// The activity's label ("@string/..." resolved), its first title.
        /// </summary>
        private static string Label(string label)
        {
            try
            {
                return ResourceTable.ResolveText(label);
            }
            catch (Android.Content.Res.Resources.NotFoundException)
            {
                return label;
            }
        }

        private static bool IsNoHistory(Activity activity)
        {
            return activity.GetType().GetCustomAttribute<ActivityAttribute>(false)?.NoHistory == true
                || (activity.Intent != null && (activity.Intent.Flags & ActivityFlags.NoHistory) != 0);
        }

        /// <summary>
        /// The app's activity class an explicit intent names; null for an intent meant for another app.
        /// </summary>
        private static Type ResolveActivity(Intent intent)
        {
            if (intent.ActivityType != null)
            {
                return intent.ActivityType;
            }
            var className = intent.Component?.ClassName;
            if (className == null)
            {
                return null;
            }
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(t => t != null).ToArray();
                }
                var match = types.FirstOrDefault(t => !t.IsAbstract && !t.IsGenericTypeDefinition && typeof(Activity).IsAssignableFrom(t)
                    && (string.Equals(t.FullName, className, StringComparison.OrdinalIgnoreCase)
                        || string.Equals(t.GetCustomAttribute<ActivityAttribute>(false)?.Name, className, StringComparison.Ordinal)
                        || string.Equals(t.GetCustomAttribute<Android.Runtime.RegisterAttribute>(false)?.Name?.Replace('/', '.'), className, StringComparison.Ordinal)));
                if (match != null)
                {
                    return match;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// An intent that went to another app (a settings screen, the browser, a share or file chooser ...).
    /// </summary>
    public sealed class ExternalActivity
    {
        internal ExternalActivity(Intent intent, Activity requester, int requestCode)
        {
            Intent = intent;
            Requester = requester;
            RequestCode = requestCode;
            Pending = requester != null && requestCode >= 0;
        }

        public Intent Intent { get; }

        /// <summary>
        /// The activity that asked for a result; null for a plain start.
        /// </summary>
        public Activity Requester { get; }

        public int RequestCode { get; }

        /// <summary>
        /// Started for a result the host has not answered yet.
        /// </summary>
        public bool Pending { get; internal set; }
    }

    public sealed class PermissionRequest
    {
        internal PermissionRequest(Activity activity, string[] permissions, int requestCode)
        {
            Activity = activity;
            Permissions = permissions;
            RequestCode = requestCode;
        }

        public Activity Activity { get; }

        public string[] Permissions { get; }

        public int RequestCode { get; }
    }
}
