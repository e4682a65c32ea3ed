namespace Valrenia.POVX.Discovery
{
    /// <summary>
    /// Start and Stop are called for every registered method in registration order.
    /// </summary>
    public interface IDiscoveryControl
    {
        /// <summary>
        /// Start to run continuous discovery.
        /// </summary>
        void Start();

        /// <summary>
        /// Stop running continuous discovery.
        /// </summary>
        void Stop();
    }
}
