/*
 * Numeric connection-type codes; Undefined is -1, and TCP aliases Btc's value 3.
 */
namespace Valrenia.POVX.Printers
{
  public enum PrinterConnectionTypeEnum
  {
    Undefined = -1,
    Ble = 0,
    Wifi = 1,
    Usb = 2,
    Btc = 3,
    LAZULI_CONNECTOR_BT = 4,
    TCP = Btc
  }
}
