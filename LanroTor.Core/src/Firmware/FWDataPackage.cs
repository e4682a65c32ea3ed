/*
 * Builds and parses the framed packets used for firmware update exchanges. A frame is a two-byte
 * start marker, a big-endian two-byte payload length, object address, source address, command,
 * resource ID, the payload, one check byte and a two-byte end marker. The constructor assembles an
 * outgoing frame into Data; ExecuteFwAsync sends it through the connection module and turns the
 * reply bytes back into a package with ConstructFWDataPackage.
 */
using System;
using System.Threading.Tasks;
using LanroTor.Core.Commands;
using LanroTor.Core.Printers;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Firmware
{
    public class FWDataPackage : AbstractCommand
    {
        /// <summary>
        /// Command type of FW, only for FW
        /// </summary>
        public byte ucCMD { get; private set; }
        /// <summary>
        /// Data content data for FW flash
        /// </summary>
        public byte[] ucSourceData { get; private set; }

        //Start 0x7B
        private byte[] ucPortType = new byte[2] { 0x7B, 0x46 };
        /// <summary>
        /// Stays {0, 0} when there is no payload.
        /// </summary>
        private byte[] ucFrameLength = new byte[2];
        /// <summary>
        /// Addresses and resource ID are always zero in frames built here.
        /// </summary>
        private byte ucObjectAddr = 0x00;
        private byte ucSourceAddr = 0x00;
        private byte ucResourceID = 0x00;
        // ucSourceData  Content
        /// <summary>
        /// CHECK LSB
        /// </summary>
        private byte ucCheckBit;
        //End 0x7C 0x7D
        private byte[] ucEndBit = new byte[2] { 0x7C, 0x7D };

        /// <summary>
        /// The length must be set before the check byte is computed, since the check sum includes
        /// both length bytes.
        /// </summary>
        public FWDataPackage(byte ucCMD, byte[] ucSourceData)
        {
            this.Name = "FirmWare Update";
            this.ucCMD = ucCMD;
            this.ucSourceData = ucSourceData;
            InitUcFrameLength();
            InitUcCheckBit();
            // Both branches build the same layout; the null case only leaves out the payload,
            // giving a 11-byte frame.
            if (ucSourceData != null)
            {
                Data = DataTransferHelper.MergeByteArray(
                        new byte[][] { ucPortType, ucFrameLength, new byte[] { ucObjectAddr }, new byte[] { ucSourceAddr }, new byte[] { ucCMD },
                        new byte[] { ucResourceID }, ucSourceData, new byte[]{ucCheckBit}, ucEndBit }
                );
            }
            else
            {
                Data = DataTransferHelper.MergeByteArray(
                        new byte[][] { ucPortType, ucFrameLength, new byte[] { ucObjectAddr }, new byte[] { ucSourceAddr }, new byte[] { ucCMD },
                        new byte[] { ucResourceID }, new byte[] { ucCheckBit }, ucEndBit }
                );
            }
        }


        /// <summary>
        /// Execute the command, send package
        /// </summary>
        /// <param name="connectionModule"></param>
        /// <returns></returns>
        public async Task<FWDataPackage> ExecuteFwAsync(LanrotorAbstractConnectionModule connectionModule)
        {
            FWDataPackage resDataPackage = null;

            // A null response yields null; a reply under 11 bytes also yields null, from
            // ConstructFWDataPackage.
            LanroTorResponse res = await connectionModule.SendFWPackageAsync(this);
            
          
            if (res != null)
            {
                resDataPackage = ConstructFWDataPackage(res.ResponseByte);
                Valrenia.POVX.Logs.PLog.VT("FW: Data Package size returned is:"+res.ResponseByte.Length);
            }
            
            return resDataPackage;
        }


        /// <summary>
        /// Used by ConstructFWDataPackage, which fills the fields directly from received bytes.
        /// </summary>
        public FWDataPackage() { }

        /// <summary>
        /// Init the length of  packages
        /// </summary>
        protected void InitUcFrameLength()
        {
            if (ucSourceData != null)
            {
                // Length of the payload only, big-endian: 2048 bytes gives 0x08, 0x00.
                ucFrameLength = new byte[2] { (byte)((ucSourceData.Length >> 8) & 0xFF), (byte)(ucSourceData.Length & 0xFF) };
            }
            Valrenia.POVX.Logs.PLog.VT("FW: Construct DataPackage ucSourceData is null?" + (ucSourceData == null));
        }

        /// <summary>
        /// Calculate Check bit according to package data
        /// </summary>
        protected void InitUcCheckBit()
        {
            // compute all element value sum
            int sigleValueSum = 0;
            // The sum runs over every byte before the check byte, but not the end marker.
            sigleValueSum += ucPortType[0];
            sigleValueSum += ucPortType[1];
            sigleValueSum += ucFrameLength[0];
            sigleValueSum += ucFrameLength[1];
            sigleValueSum += ucObjectAddr;
            sigleValueSum += ucSourceAddr;
            sigleValueSum += ucCMD;
            sigleValueSum += ucResourceID;
            if(ucSourceData != null)
            {
                for (int i = 0; i < ucSourceData.Length; i++)
                {
                    sigleValueSum += ucSourceData[i];
                }

            }
            // Example: a WO frame with no payload sums to 0x7B + 0x46 = 0xC1, and the check byte
            // is taken from that sum.
            byte[] sums = DataTransferHelper.GetLowTwoBytes(sigleValueSum);
            // get lsb
            ucCheckBit = sums[1];
            Valrenia.POVX.Logs.PLog.VT("FW: Construct DataPackage ucCheckBit is :" + ucCheckBit);
        }


        /// <summary>
        /// Construct data package from packge bytes
        /// </summary>
        /// <param name="response">recevied package bytes</param>
        public static FWDataPackage ConstructFWDataPackage(byte[] response)
        {

            FWDataPackage dataPackage = null;
            // Eight header bytes plus check byte and end marker make 11, the shortest possible
            // frame.
            if (response.Length >= 11)
            {
                int indexStart = 8;
                // A 13-byte reply gives 13 - 8 - 3 = 2 payload bytes, at indices 8 and 9.
                int sourceDataLength = response.Length - 8 - 3;
                dataPackage = new FWDataPackage();
                dataPackage.ucPortType = DataTransferHelper.SubArray(response, 0, 2);
                dataPackage.ucFrameLength = DataTransferHelper.SubArray(response, 2, 4);
                dataPackage.ucObjectAddr = response[4];
                dataPackage.ucSourceAddr = response[5];
                dataPackage.ucCMD = response[6];
                dataPackage.ucResourceID = response[7];
                dataPackage.ucSourceData = DataTransferHelper.SubArray(response, indexStart, indexStart + sourceDataLength);
                dataPackage.ucCheckBit = response[response.Length - 3];
                // Fields are read by position only; markers, length and check byte are stored but
                // never compared with expected values.
                dataPackage.ucEndBit = DataTransferHelper.SubArray(response, response.Length - 2, response.Length);
                dataPackage.Data = response;
            }
            else
            {
                Valrenia.POVX.Logs.PLog.VT("FW: response length from printer is "+ response.Length +" less than 11, which is invalid.");
            }
            return dataPackage;
        }


            /// <summary>
            /// Writes each frame byte as a decimal number followed by a space, such as "123 70 0 0
            /// ...".
            /// </summary>
            public override string ToString()
        {
            string str = "";
            for (int i = 0; i < Data.Length; i++)
            {
                str += Data[i] + " ";
            }
            return str;
        }
    }
}
