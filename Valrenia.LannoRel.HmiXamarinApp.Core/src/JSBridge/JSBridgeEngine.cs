/*
 * Carries JSON messages between the web page and the app's code. PushToNative gathers, on the main
 * thread, the current web screen and every registered handler, finds their methods marked for the
 * message's route through a per-type cache, builds each method's argument from the message and
 * awaits the calls one after another. PushToUI wraps a message in a window.pushToUI script and
 * runs it through IJSExecute on the main thread. A message without a route, or data that cannot be
 * read, is answered with the bad-request message.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using MvvmCross;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Attributes;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.Contracts;
using Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge.DTO;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;
using Valrenia.LannoRel.HmiXamarinApp.Core.Utils;
using Xamarin.Essentials;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.JSBridge
{
    /// <summary>
    /// Carries messages between the page and the app. A page message goes to the methods marked
    /// with its route (JSBridgeMethod) on the current web screen and on the registered route
    /// handlers, called on the main thread; a message to the page runs window.pushToUI(message)
    /// in the current web view.
    /// </summary>
    public class JSBridgeEngine
    {
        /// <summary>
        /// Per target type, its marked methods grouped by route, so reflection runs once per type;
        /// static and shared by every engine.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, ILookup<string, MethodInfo>> RouteMethods =
            new ConcurrentDictionary<Type, ILookup<string, MethodInfo>>();

        /// <summary>
        /// Guarded by locking the list itself; PushToNative reads a copy.
        /// </summary>
        private readonly List<object> routeHandlers = new List<object>();

        /// <summary>
        /// Adds an object whose JSBridgeMethod methods receive the page's messages to their routes
        /// whatever screen is current.
        /// </summary>
        public void RegisterRouteHandler(object handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            // Duplicates are ignored, so a handler registered twice is still called once per
            // message.
            lock (routeHandlers)
            {
                if (!routeHandlers.Contains(handler))
                {
                    routeHandlers.Add(handler);
                }
            }
        }

        /// <summary>
        /// Hands the page's message to the methods of its route. A message without a route is
        /// answered with BedRequest, as is data that does not fit a method's parameter.
        /// </summary>
        public async Task PushToNative(JSBridgeContainer container)
        {
            // A whitespace-only route counts as missing and is refused before any lookup.
            if (container == null || string.IsNullOrWhiteSpace(container.Route))
            {
                LannorelLogger.Instance.Error("JS bridge: a page message has no route");
                await PushToUI(JSBridgeContainer.BedRequest);
                return;
            }

            LannorelLogger.Instance.Debug($"JS bridge: page message to {container.Route}");
            // Lookups and calls run on the main thread; the returned task finishes only after the
            // last call inside has been awaited.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                var targets = new List<object>();
                // The web screen is added first, so its methods run before those of the registered
                // handlers.
                var view = await CurrentWebView();
                if (view != null)
                {
                    targets.Add(view);
                }

                // Copying under the lock lets handlers be registered while the calls below run.
                lock (routeHandlers)
                {
                    targets.AddRange(routeHandlers);
                }

                // An unknown route gives an empty sequence, so a target without a method for it
                // adds no call. With a web screen and two handlers where only one handler marks
                // the route, calls holds one pair.
                var calls = targets
                    .SelectMany(target => MethodsOf(target.GetType())[container.Route].Select(method => (target, method)))
                    .ToList();
                // The page gets no reply here; the miss is only logged.
                if (calls.Count == 0)
                {
                    LannorelLogger.Instance.Error($"JS bridge: no method handles the route {container.Route}");
                    return;
                }

                foreach (var (target, method) in calls)
                {
                    await Invoke(target, method, container);
                }
            });
        }

        /// <summary>
        /// Runs window.pushToUI(message) in the current web view, on the main thread.
        /// </summary>
        public Task PushToUI(JSBridgeContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            var script = $"window.pushToUI({JsonConvert.SerializeObject(container, Formatting.None)});";
            LannorelLogger.Instance.Debug($"JS bridge: message to the page on {container.Route}");
            return MainThread.InvokeOnMainThreadAsync(() => Mvx.IoCProvider.Resolve<IJSExecute>().RunJs(script));
        }

        private static async Task<IJSBridgeView> CurrentWebView()
        {
            if (!Mvx.IoCProvider.TryResolve<ICurrentObjectsService>(out var currentObjects))
            {
                return null;
            }

            try
            {
                // A failure is logged and treated as no screen, so the registered handlers still
                // receive the message.
                return await currentObjects.CurrentWebView;
            }
            catch (Exception e)
            {
                LannorelLogger.Instance.Error($"JS bridge: the current screen cannot be read: {e.Message}");
                return null;
            }
        }

        private async Task Invoke(object target, MethodInfo method, JSBridgeContainer container)
        {
            object[] arguments;
            try
            {
                // Only argument errors of the JsonException family lead to BedRequest; errors
                // thrown by the method itself are just logged below.
                arguments = Arguments(method, container);
            }
            catch (JsonException e)
            {
                LannorelLogger.Instance.Error($"JS bridge: the data for {container.Route} does not fit {method.Name}: {e.Message}");
                await PushToUI(JSBridgeContainer.BedRequest);
                return;
            }

            try
            {
                // A returned Task is awaited so its exceptions are caught here too.
                if (method.Invoke(target, arguments) is Task task)
                {
                    await task;
                }
            }
            catch (TargetInvocationException e)
            {
                // Reflection wraps the method's own exception, so the inner one is logged; an
                // awaited task's exception arrives unwrapped and takes the next branch.
                LannorelLogger.Instance.Fatal(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                LannorelLogger.Instance.Fatal(e);
            }
        }

        private static object[] Arguments(MethodInfo method, JSBridgeContainer container)
        {
            var parameters = method.GetParameters();
            if (parameters.Length == 0)
            {
                return Array.Empty<object>();
            }

            var type = parameters[0].ParameterType;
            if (type == typeof(JSBridgeContainer))
            {
                return new object[] { container };
            }

            // JObject or any of its base types or interfaces, object included, receives the raw
            // data, which may be null.
            if (type.IsAssignableFrom(typeof(JObject)))
            {
                return new object[] { container.Data };
            }

            if (container.Data == null)
            {
                // Missing data gives a value-type parameter its default (0 for int) and any other
                // parameter null.
                return new[] { type.IsValueType ? Activator.CreateInstance(type) : null };
            }

            return new[] { container.Data.ToObject(type) };
        }

        private static ILookup<string, MethodInfo> MethodsOf(Type type)
        {
            // Instance methods of any visibility with at most one parameter are indexed under each
            // route of their attributes, inherited attributes included; marked methods with more
            // parameters are never called.
            return RouteMethods.GetOrAdd(type, t => t
                .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(method => method.GetParameters().Length <= 1)
                .SelectMany(method => method.GetCustomAttributes<JSBridgeMethodAttribute>(true)
                    .Select(attribute => (attribute.Route, method)))
                .ToLookup(entry => entry.Route, entry => entry.method));
        }
    }
}
