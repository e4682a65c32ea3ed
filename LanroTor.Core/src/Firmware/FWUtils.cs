/*
 * Helpers for the firmware update: they split the image into fixed-size chunks, format bytes for
 * logs and read the handshake reply. CurrentMode and GetSerial both decode the reply payload as
 * UTF-8 and look for the same four marker strings, two meaning App mode and two meaning Boot mode.
 */
using Valrenia.POVX.Logs;
using System;
using System.Text;
using LanroTor.Core.Utils;


namespace LanroTor.Core.Firmware
{
    public class FWUtils
    {
        /// <summary>
        /// Chunk array into small blocks
        /// </summary>
        ///<param name="data">source data</param>
        ///<param name="dataOneTime">size of block</param>
        public static byte[][] ChunkArray(byte[] data, int dataOneTime)
        {
            int count = 0;
            int length = data.Length;
            // Rounds up: 5000 bytes in 2048-byte blocks gives 2 + 1 = 3 slots.
            int size = length / dataOneTime + (length % dataOneTime == 0 ? 0 : 1);
            byte[][] countfil = new byte[size][];
            // Each step copies the next range into its own slot, indexed by start offset divided
            // by block size.
            for (count = 0; count < length; count += dataOneTime)
            {
                byte[] temp = DataTransferHelper.SubArray(data, count, count + dataOneTime);
                countfil[count / dataOneTime] = new byte[temp.Length];
                temp.CopyTo(countfil[count / dataOneTime], 0);
            }

            return countfil;
        }
        /// <summary>
        /// Get string from bytes array
        /// </summary>
        /// <param name="bytes">byte[] </param>
        public static string GetStringFromBytes(byte[] bytes)
        {
            string bStr = "";
            // Decimal values each followed by a space, used for logging replies.
            for (int i = 0; i < bytes.Length; i++)
            {
                bStr += bytes[i] + " ";
            }

            return bStr;
        }


        /// <summary>
        /// Get current printer mode
        /// </summary>
        /// <param name="resHandShake">response of handshake</param>
        /// <returns>current mode</returns>
        public static PrinterMode CurrentMode(FWDataPackage resHandShake)
        {
            string source = Encoding.UTF8.GetString(resHandShake.ucSourceData);
            // The App markers are checked first, so a reply holding both kinds reports App.
            if (source.IndexOf("GT3000") > -1 || source.IndexOf("GT100")>-1)
            {
                PLog.VT("Current mode is App.");
                return PrinterMode.App;
            }
            else if (source.IndexOf("BOOT1V") > -1 || source.IndexOf("BOOT2V") > -1)
            {
                PLog.VT("Current mode is Boot.");
                return PrinterMode.Boot;
            }
            else
            {
                PLog.VTM("Method invoke error, must pass Handshake reponse to it.");
                return PrinterMode.Invalid;
            }
        }
        /// <summary>
        /// Extract printer serial from handshake response
        /// </summary>
        internal static byte[] GetSerial(FWDataPackage resHandShake)
        {
            string source = Encoding.UTF8.GetString(resHandShake.ucSourceData);
            int findIndex=0;
            // Defaults to the six-character marker length; it changes only when the five-character
            // marker is the one found.
            int markerLength = 6;
            // The assignment to markerLength sits after the && so it runs only when the
            // five-character marker matched; the boot markers keep length 6.
            if (  (findIndex = source.IndexOf("GT3000")) > -1 || ((findIndex = source.IndexOf("GT100")) > -1 && (markerLength = 5) > 0)||
                (findIndex= source.IndexOf("BOOT1V")) > -1 || (findIndex = source.IndexOf("BOOT2V")) > -1)
            {
                // The serial is the 12 bytes right after the marker: a six-character marker at
                // index 3 gives bytes 9 to 20.
                return DataTransferHelper.SubArray(resHandShake.ucSourceData, findIndex+markerLength,findIndex+markerLength+12);
            }
            else
            {
                return null;
            }
        }
    }
}
