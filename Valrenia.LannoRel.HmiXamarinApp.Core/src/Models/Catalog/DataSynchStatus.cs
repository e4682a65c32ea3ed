/*
 * States a data synchronisation publishes: started, paused, completed or failed.
 */
namespace Valrenia.LannoRel.HmiXamarinApp.Core.Models.Catalog
{
    public enum DataSynchStatus
    {
        SyncStarted,
        Pause,
        Completed,
        Error,
    }
}
