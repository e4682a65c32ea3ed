namespace Valrenia.LannoRel.HmiXamarinApp.Core.Services.Catalog
{
    public interface IMatfilePlatformManager
    {
        /// <summary>
        /// True when the platform shows only the material files of the printers it supports.
        /// </summary>
        bool ShouldFilerMatfile();
    }
}
