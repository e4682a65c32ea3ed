/*
 * Answers, by device code, whether a printing device is supported and what it is named.
 */
namespace MaterialCatalog
{
    public interface IMatfilePlatformAccessManager
    {
        bool IsSupportedPrintingDevice(string deviceCode);

        string GetPrintingDeviceNameByCode(string deviceCode);
    }
}
