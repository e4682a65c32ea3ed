/*
 * Single-method sink that PLog forwards every tagged message to.
 */
namespace Valrenia.POVX.Logs
{
    public interface ILogger
    {
        void V(string tag, string message);
    }
}
