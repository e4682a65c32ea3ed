/*
 * An adapter that picks each row's layout from the runtime type of the item at that position,
 * ignoring the template id it is handed, so one list can mix the firmware update step models.
 * Checks run in order and the first matching type wins; any other type yields -1.
 */
using Android.Content;
using Android.Views;
using Valrenia.LannoRel.HmiXamarinApp.Core.Models.FirmwareUpdateSteps;
using MvvmCross.Binding.Extensions;
using MvvmCross.Platforms.Android.Binding.Views;

namespace Valrenia.LannoRel.HmiXamarinApp.Droid.Controls
{
    public class PrinterUpdateLayoutAdapter : MvxAdapterWithChangedEvent
    {
        public PrinterUpdateLayoutAdapter(Context context) : base(context)
        {
        }

        protected override View GetView(int position, View convertView, ViewGroup parent, int templateId)
        {
            templateId = GetTemplateId(position);

            return base.GetView(position, convertView, parent, templateId);
        }


        /// <summary>
        /// Returns the layout for the item at the given position.
        /// </summary>
        private int GetTemplateId(int position)
        {
            // ElementAt walks the ItemsSource enumerable up to the position on every call.
            var item = ItemsSource.ElementAt(position);

            if (item is InstalledFirmwareModel)
                return Resource.Layout.printer_update_installed_firmware_step;

            if (item is CheckingUpdateModel)
                return Resource.Layout.printer_update_checking_update_step;

            if (item is AlertView)
                return Resource.Layout.printer_update_alert_step;
            if (item is InstallingFirmwareProgressModel)
                return Resource.Layout.printer_update_installing_firmware_step;

            return -1;
        }
    }
}
