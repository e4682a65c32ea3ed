/*
 * Carries one data synchronisation status as an MvvmCross messenger message, so subscribers
 * receive each step's status.
 */
using MvvmCross.Plugin.Messenger;

namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Catalog
{
    /// <summary>
    /// A step of a data synchronisation.
    /// </summary>
    public class DataSynchModel : MvxMessage
    {
        public DataSynchModel(object sender, DataSynchStatus dataSynchStatus) : base(sender)
        {
            DataSynchStatus = dataSynchStatus;
        }

        /// <summary>
        /// Set only by the constructor, so a message keeps the status it was created with.
        /// </summary>
        public DataSynchStatus DataSynchStatus { get; }
    }
}
