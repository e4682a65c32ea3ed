/*
 * Maps each settings model type to its row layout. The layout resource id serves directly as the
 * RecyclerView view type, so GetItemLayoutId returns it unchanged.
 */
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.Settings;
using MvvmCross.DroidX.RecyclerView.ItemTemplates;
using System;
using System.Collections.Generic;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Adapters.TemplateSelectors
{
    public class SettingsTemplateSelector : IMvxTemplateSelector
    {
        public int ItemTemplateId { get; set; }

        readonly Dictionary<Type, int> itemsTypeDictionary = new Dictionary<Type, int>
        {
            { typeof(AutoOffSettingsModel), Resource.Layout.item_settings_autooff },
            { typeof(FeedLengthSettingsModel), Resource.Layout.item_settings_feedlength },
            { typeof(OffsetSettingsModel), Resource.Layout.item_settings_offset},
            { typeof(RenameSettingsModel), Resource.Layout.item_settings_rename},
            { typeof(LanguageSettingsModel), Resource.Layout.item_settings_language},
        };

        public int GetItemViewType(object forItemObject)
        {
            // The lookup uses the exact runtime type, so a subclass of a listed model is not
            // matched, and any unlisted type throws KeyNotFoundException.
            return itemsTypeDictionary[forItemObject.GetType()];
        }

        public int GetItemLayoutId(int fromViewType)
        {
            return fromViewType;
        }
    }
}
