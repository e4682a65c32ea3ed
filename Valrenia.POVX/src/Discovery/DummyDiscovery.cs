/*
 * An example discovery method for DummyResult. Its Start and Stop do nothing, so it never reports
 * a result to its handlers.
 */
namespace Valrenia.POVX.Discovery
{
    using System.Threading;

    /// <summary>
    /// Example discovery.
    /// </summary>
    public class DummyDiscovery : DiscoveryMethod<DummyResult>
    {
        private readonly SynchronizationContext context;

        public DummyDiscovery(IDiscoveryManagerCallback cb, SynchronizationContext context) : base(cb)
        {
            this.context = context;
        }

        public override async void Start()
        {
        }

        public override void Stop()
        {
        }
    }
}
