// Stands in for MvvmCross.Plugin.Messenger.Plugin of MvvmCross: registers the messenger.
namespace MvvmCross.Plugin.Messenger
{
    public class Plugin : IMvxPlugin
    {
        /// <summary>
        /// The messenger is made on first resolve; it takes the registered main-thread dispatcher.
        /// </summary>
        public void Load()
        {
            Mvx.IoCProvider.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessenger>();
        }
    }
}
