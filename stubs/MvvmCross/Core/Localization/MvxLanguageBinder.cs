// Stands in for MvvmCross.Localization (IMvxTextProvider, IMvxLanguageBinder, MvxLanguageBinder) of MvvmCross: localized texts by namespace, type and name.
using System.Globalization;
using MvvmCross.Exceptions;

namespace MvvmCross.Localization
{
    /// <summary>
    /// The app registers one; the language binders ask it for every text.
    /// </summary>
    public interface IMvxTextProvider
    {
        string GetText(string namespaceKey, string typeKey, string name);
    }

    public interface IMvxLanguageBinder
    {
        string GetText(string entryKey);

        string GetText(string entryKey, params object[] args);
    }

    public class MvxLanguageBinder : IMvxLanguageBinder
    {
        private readonly string _namespaceName;
        private readonly string _typeName;

        public MvxLanguageBinder(string namespaceName = null, string typeName = null)
        {
            _namespaceName = namespaceName;
            _typeName = typeName;
        }

        /// <summary>
        /// Asks the registered IMvxTextProvider at each call, so texts follow a language change.
        /// </summary>
        public virtual string GetText(string entryKey)
        {
            if (!Mvx.IoCProvider.TryResolve<IMvxTextProvider>(out var textProvider))
            {
                throw new MvxException($"No IMvxTextProvider is registered to look up '{entryKey}'");
            }

            return textProvider.GetText(_namespaceName, _typeName, entryKey);
        }

        public virtual string GetText(string entryKey, params object[] args)
        {
            return string.Format(CultureInfo.CurrentCulture, GetText(entryKey), args);
        }
    }
}
