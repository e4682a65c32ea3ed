namespace LanroTor.Core.Firmware
{
    /// <summary>
    /// Values placed in the command byte of an FWDataPackage. The client sends the request codes
    /// and compares the command byte of each reply with the OK, fail and Repeat codes, so these
    /// values must match what the printer sends back. BLE_UPDATE_PACKAGE_SIZE is the chunk size
    /// used for burn packages, and each chunk must fit in the two-byte frame length field.
    /// </summary>
    public class FWCommandConstant
    {
        /// <summary>
        /// Command：WO
        /// </summary>
        public const byte WO_CMD = 0x00;
        /// <summary>
        /// Command：ZZ
        /// </summary>
        public const byte ZZ_CMD = 0x01;
        /// <summary>
        /// Command：XT
        /// </summary>
        public const byte XT_CMD = 0x02;
        /// <summary>
        /// Command：DS
        /// </summary>
        public const byte DS_CMD = 0x03;
        /// <summary>
        /// Command：DH
        /// </summary>
        public const byte DH_CMD = 0x04;
        /// <summary>
        /// Command：SG
        /// </summary>
        public const byte SG_CMD = 0x05;
        /// <summary>
        /// Command：QQ
        /// </summary>
        public const byte Repeat_CMD = 0x06;
        /// <summary>
        /// Command：NK
        /// </summary>
        public const byte BootApplyFail_CMD = 0x07;
        /// <summary>
        /// Command：CK
        /// </summary>
        public const byte BootApplyOK_CMD = 0x08;
        /// <summary>
        /// Command：BY
        /// </summary>
        public const byte BootApply_CMD = 0x09;
        /// <summary>
        /// Command：BD
        /// </summary>
        public const byte BootUpdate_CMD = 0x0A;
        /// <summary>
        /// Command：BG
        /// </summary>
        public const byte BootUpdateComp_CMD = 0x0B;
        /// <summary>
        /// Command：CD
        /// </summary>
        public const byte BootUpdateOK_CMD = 0x0C;
        /// <summary>
        /// Command：NG
        /// </summary>
        public const byte BootUpdateFail_CMD = 0x0D;
        /// <summary>
        /// Command：YY
        /// </summary>
        public const byte BootModeAPP_CMD = 0x0E;
        /// <summary>
        /// Command：YZ
        /// </summary>
        public const byte BootModeBoot_CMD = 0x0F;
        /// <summary>
        /// Command：AA
        /// </summary>
        public const byte BootApplyBootOK_CMD = 0x10;
        /// <summary>
        /// Command：BB
        /// </summary>
        public const byte BootApplyBootFail_CMD = 0x11;
        /// <summary>
        /// Command：CC
        /// </summary>
        public const byte BootApplyAPPOK_CMD = 0x12;
        /// <summary>
        /// Command：DD
        /// </summary>
        public const byte BootApplyAPPFail_CMD = 0x13;

        /// <summary>
        /// BLE operations timeout
        /// </summary>
        public const int BLE_COMMAND_TIMEOUT = 15000;
        /// <summary>
        /// update package size
        /// </summary>
        public const int BLE_UPDATE_PACKAGE_SIZE = 2048;
    }
}
