/*
 * Registers the Android implementations of shared services in the IoC container through the
 * Bootstrap platform hook. The dialog service is registered as its existing instance, and the lazy
 * singletons are built on first resolve and then shared. The images loader factory builds a new
 * loader on every resolve.
 */
using Acr.UserDialogs;
using MvvmCross.IoC;
using Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies;
using Valrenia.LannoRel.HmiXamarinApp.Core;
using Valrenia.LannoRel.HmiXamarinApp.Core.Services;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid
{
	public class DroidXamarinServerBootstrap : Bootstrap
	{
        protected override void RegisterPlatformSpecific(IMvxIoCProvider container)
        {
            container.RegisterSingleton(UserDialogs.Instance);
            container.LazyConstructAndRegisterSingleton<IAppProperties, AppProperties>();
            container.LazyConstructAndRegisterSingleton<IJSExecute, JSExecute>();
            container.RegisterType<IImagesLoader>(() => new DroidImagesLoader());
            container.LazyConstructAndRegisterSingleton<IAppUpdateService, DroidAppUpdateService>();
            container.LazyConstructAndRegisterSingleton<IShareProjectsService, Valrenia.LannoRel.HmiXamarinApp.Droid.Dependencies.DroidShareProjectsService>();
        }
    }
}
