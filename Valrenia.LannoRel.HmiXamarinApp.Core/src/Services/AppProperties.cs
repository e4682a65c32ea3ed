/*
 * Implements IAppProperties without adding any members of its own.
 */
namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services
{
    public class AppProperties : IAppProperties
    {
    }
}
