/*
 * Runs a firmware update over a printer connection: reads and checks an image, splits it into
 * frames, then drives the printer's boot-mode exchange. LoadBin or ParseBin must run first, then
 * ConstructUpdateQueue, then StartUpdateAsync. StartUpdateAsync is called twice: the first call
 * finds the printer in App mode and only asks it to switch to Boot mode; after reconnecting, the
 * second call erases, burns every queued frame, sends the parameter frame and switches back to App
 * mode. Progress, success and failure go out through the EventHandler properties, each raised with
 * a null sender.
 */
using Valrenia.POVX.Logs;
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using LanroTor.Core.Printers;
using LanroTor.Core.Utils;
using LanroTor.Core.Commands;

namespace LanroTor.Core.Firmware
{
    public class FWClient
    {
        /// <summary>
        /// current mode of the printer
        /// </summary>
        public PrinterMode CurrentMode { get; private set; } = PrinterMode.App;
        public LanrotorAbstractConnectionModule ConnectionModule { get; set; }
        /// <summary>
        /// Big-endian version from header bytes 14 and 15, set by ParseBin.
        /// </summary>
        public int FWVerison { get; private set; }
        /// <summary>
        /// Offset and content length are parsed from the header and logged; nothing else in this
        /// class reads them.
        /// </summary>
        public int FWOffset { get; private set; }
        public int FWContentLength { get; private set; }
        /// <summary>
        /// When BLE switch from App mode to Boot mode successfully, exec this event
        /// user could reconnect BLE device
        /// </summary>
        public EventHandler<FWClient> SwitchBootModeSuccessHandler { get; set; }
        /// <summary>
        /// Raised only after the final switch back to App mode is acknowledged.
        /// </summary>
        public EventHandler<FWClient> SwitchAppModeSuccessHandler { get; set; }
        /// <summary>
        /// Receives the whole-number percent of burn frames acknowledged so far, from 0 to 100.
        /// </summary>
        public EventHandler<int> UpdateProgressHandler { get; set; }
        /// <summary>
        /// Raised for timeouts, error reply codes and exceptions, but not for an unrecognised
        /// handshake mode.
        /// </summary>
        public EventHandler<FWClient> UpdateFailedHandler { get; set; }


        /// <summary>
        /// Filled by ConstructUpdateQueue and drained by BurnFirmwareAsync; frames left after a
        /// failed burn stay in it.
        /// </summary>
        private ConcurrentQueue<FWDataPackage> packageQueue;
        /// <summary>
        /// Twelve bytes cut from the handshake reply; they are appended to the parameter frame, so
        /// the handshake must precede FWUpdateParameterAsync.
        /// </summary>
        public byte[] Serial { get; private set; }
        /// <summary>
        /// Count of acknowledged burn frames, used with updatePackageCount for progress.
        /// </summary>
        private int updatePackageSentOK;
        private int updatePackageCount;
        /// <summary>
        /// Outcome of the most recent burn frame; BurnFirmwareAsync reads it after each frame to
        /// decide whether to go on.
        /// </summary>
        private bool burnFirmwareSuccess;
        /// <summary>
        /// Six bytes built by ParseBin; the last two are overwritten with the data checksum just
        /// before the parameter frame is sent.
        /// </summary>
        private byte[] updateParameterContent;
        private byte[] updateData;
        /// <summary>
        /// Running sum of every acknowledged data byte, reset by ConstructUpdateQueue.
        /// </summary>
        private int binaryContentSum;

        public FWClient(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule)
        {
            ConnectionModule = lanrotorAbstractConnectionModule;
            updatePackageSentOK = 0;
        }

        /// <summary>
        /// Send single command to Printer
        /// </summary>
        /// <param name="ucCMD"></param>
        /// <param name="ucSourceData"></param>
        /// <returns></returns>
        private async Task<FWDataPackage> SendPackageAsync(byte ucCMD, byte[] ucSourceData)
        {
            // A missing connection returns null, which every caller handles the same way as a
            // timeout.
            if (ConnectionModule == null)
            {
                PLog.VT("FW:ConnectionModule is null. Stop Sending packages.");
                return null;
            }
            FWDataPackage dataPackage = new FWDataPackage(ucCMD, ucSourceData);
            // The reply is parsed into a new package; null means no reply or one shorter than a
            // frame.
            FWDataPackage res = await dataPackage.ExecuteFwAsync(ConnectionModule);
            PLog.VT("FW: Response content is:" + res?.ToString());
            return res;
        }

        /// <summary>
        /// Load firmware bin from file /storage/emulated/0/Download/update_firmware.bin
        /// </summary>
        public void LoadBin()
        {
            // use pc driver to put bin file here
            string updateFile = System.IO.Path.Combine("/storage/emulated/0/Download/", "update_firmware.bin");
            if (updateFile == null || !File.Exists(updateFile))
            {
                PLog.VT("FW: bin file does not exist!");
                return;
            }
            // The whole file is copied into memory and handed to ParseBin, which sets the update
            // data and header fields.
            using (StreamReader sr = new StreamReader(updateFile))
            {
                byte[] buffer = null;
                using (var ms = new MemoryStream())
                {
                    sr.BaseStream.CopyTo(ms);
                    buffer = ms.ToArray();
                    if (buffer == null)
                    {
                        PLog.VT("FW: bin file read failed!");
                        return;
                    }

                    ParseBin(buffer);
                }
            }
        }

        /// <summary>
        /// Parse firmware bin to extract valuable message.
        /// </summary>
        /// <param name="binaryContent"></param>
        public void ParseBin(byte[] binaryContent)
        {
            if (binaryContent == null)
            {
                PLog.VT("FW: binary content is null, can not parse");
                return;
            }
            // The first 48 bytes are a header; the update payload is everything after it.
            if (binaryContent.Length < 48)
            {
                PLog.VT("FW: binary content length " + binaryContent.Length + " is shorter than the firmware header, can not parse");
                updateData = null;
                return;
            }

            // Bytes 0 and 1 must be 0x00 and 0x01; header bytes 10 to 13 and 16 to 47 are not
            // read.
            byte ucVerifybit1 = binaryContent[0];
            byte ucVerifybit2 = binaryContent[1];
            // Bytes 2 to 5 and 6 to 9 are big-endian 32-bit values: 00 00 10 00 gives 4096, and a
            // first byte of 0x80 or more gives a negative int.
            byte ucOffset1 = binaryContent[2];
            byte ucOffset2 = binaryContent[3];
            byte ucOffset3 = binaryContent[4];
            byte ucOffset4 = binaryContent[5];
            byte ucLength1 = binaryContent[6];
            byte ucLength2 = binaryContent[7];
            byte ucLength3 = binaryContent[8];
            byte ucLength4 = binaryContent[9];
            // Version example: bytes 0x01, 0x02 give (1 << 8) + 2 = 258.
            byte ucVersion1 = binaryContent[14];
            byte ucVersion2 = binaryContent[15];

            // actual updating firmware content
            updateData = DataTransferHelper.SubArray(binaryContent, 48, binaryContent.Length);
            // version
            FWVerison = (ucVersion1 << 8) + ucVersion2;
            PLog.VT("FW: firmware version is :" + FWVerison);
            // firmware offset
            FWOffset = (ucOffset1 << 24) + (ucOffset2 << 16) + (ucOffset3 << 8) + ucOffset4;
            PLog.VT("FW: firmware offset is :" + FWOffset);
            // firmware content length
            FWContentLength = (ucLength1 << 24) + (ucLength2 << 16) + (ucLength3 << 8) + ucLength4;
            PLog.VT("FW: firmware content length is :" + FWContentLength);
            // validation
            if (ucVerifybit1 == 0x00 && ucVerifybit2 == 0x01)
            {
                PLog.VT("FW: firmware validation OK");
            }
            else
            {
                // Clearing updateData means ConstructUpdateQueue builds nothing; the version,
                // offset and length just parsed keep their values.
                PLog.VT("FW: firmware invalid and first two bytes are：" + ucVerifybit1 + "," + ucVerifybit2);
                updateData = null;
                return;
            }
            // Bytes 0 and 1 carry the version; bytes 2 to 5 start as zero, and 4 and 5 are filled
            // with the checksum later.
            updateParameterContent = new byte[6];
            updateParameterContent[0] = ucVersion1;
            updateParameterContent[1] = ucVersion2;
            updateParameterContent[2] = 0x00;
            updateParameterContent[3] = 0x00;
            updateParameterContent[4] = 0x00;
            updateParameterContent[5] = 0x00;
        }

        /// <summary>
        /// Construct Update Queue before send burn package
        /// </summary>
        public void ConstructUpdateQueue()
        {
            // With no valid image this does nothing, so any earlier queue and counters stay as
            // they were.
            if (updateData != null)
            {
                // Each chunk of up to 2048 bytes becomes one BootUpdate frame; a 5000-byte payload
                // gives three frames.
                byte[][] datas = FWUtils.ChunkArray(updateData, FWCommandConstant.BLE_UPDATE_PACKAGE_SIZE);
                packageQueue = new ConcurrentQueue<FWDataPackage>();
                for (int i = 0; i < datas.Length; i++)
                {
                    FWDataPackage firewareCommand = new FWDataPackage(FWCommandConstant.BootUpdate_CMD, datas[i]);
                    packageQueue.Enqueue(firewareCommand);
                }
                // Resetting the counters, flag and checksum lets a reloaded image be burned from a
                // clean state.
                updatePackageSentOK = 0;
                updatePackageCount = packageQueue.Count;
                burnFirmwareSuccess = false;
                binaryContentSum = 0;
                PLog.VT("FW: firmware data packages have been parepared successfully, update package count is :" + updatePackageCount);
            }
        }
        /// <summary>
        /// S1. Start Update Progress asynchronously
        /// 1. Handshake. Get current mode is App or boot
        /// [if App mode]
        /// 2. SwitchBootMode
        /// Printer will reboot, user must reconnect it
        /// [if Boot mode]
        /// 2. EraseAsync
        /// 4. Update firmware data packages one by one.
        /// 5. UpdateParameterAsync
        /// 6. SwitchAppMode
        /// </summary>
        public async Task StartUpdateAsync()
        {
            // Any exception in the sequence lands in the catch below, which raises
            // UpdateFailedHandler.
            try
            {
                PLog.VT("FW: * Handshake.");
                FWDataPackage resHandShake = await FWHandShakeAsync();
                // Null means no reply, or a reply too short to parse as a frame.
                if (resHandShake == null)
                {
                    PLog.VT("FW: Handshake timeout failed.");
                    UpdateFailedHandler?.Invoke(null,this);
                    return;
                }
                // A successful handshake reply carries the same command code that was sent.
                if (resHandShake.ucCMD == FWCommandConstant.WO_CMD)
                {
                    PLog.VT("FW: Handshake command success.");
                    // If no known marker is in the reply, Serial is null; the boot branch checks
                    // this before the parameter step.
                    Serial = FWUtils.GetSerial(resHandShake);
                    PLog.VT("FW: Serial number is:" + Encoding.UTF8.GetString(Serial));
                    // An unrecognised mode only logs and returns; no failure event is raised.
                    if (PrinterMode.Invalid == FWUtils.CurrentMode(resHandShake))
                    {
                        PLog.VT("FW: Handshake response error.");
                        return;
                    }
                    //App mode
                    if (FWUtils.CurrentMode(resHandShake) == PrinterMode.App)
                    {
                        // In App mode the only step is the switch request; the update continues on
                        // a later call once the printer is back in Boot mode.
                        PLog.VT("FW: * SwitchBootMode.");
                        FWDataPackage resBootSwitch = await FWSwitchBootModeAsync();
                        if (resBootSwitch == null)
                        {
                            PLog.VT("FW: FWSwitchBootMode timeout failed.");
                            UpdateFailedHandler?.Invoke(null, this);
                            return;
                        }
                        if (FWCommandConstant.BootApplyBootOK_CMD == resBootSwitch.ucCMD)
                        {
                            PLog.VT("FW: SwitchBootMode command success.");
                            PLog.VT("FW: Please reboot the printer-> reconnect it-> and then continue update.");
                            // Callers are expected to reconnect and then call StartUpdateAsync
                            // again.
                            SwitchBootModeSuccessHandler?.Invoke(null, this);
                        }
                        else
                        {
                            UpdateFailedHandler?.Invoke(null, this);
                            PLog.VT("FW: SwitchBootMode command failed. return code is " + resBootSwitch.ucCMD);
                        }
                    }
                    // Boot mode
                    else
                    {
                        // This is the only place CurrentMode changes; it is never set back to App.
                        CurrentMode = PrinterMode.Boot;
                        PLog.VT("FW: * Erase....");
                        FWDataPackage resErase = await FWEraseAsync();
                        if (resErase == null)
                        {
                            PLog.VT("FW: FWErase timeout failed.");
                            UpdateFailedHandler?.Invoke(null, this);
                            return;
                        }
                        // Burning starts only after the erase is acknowledged.
                        if (FWCommandConstant.BootApplyOK_CMD == resErase.ucCMD)
                        {
                            PLog.VT("FW: Erase command success.");
                            PLog.VT("FW: * Burn Firmware...");
                            // The outcome comes back through burnFirmwareSuccess rather than a
                            // return value.
                            await BurnFirmwareAsync();
                            // An empty queue leaves the flag false, so it is treated as a failed
                            // burn.
                            if (burnFirmwareSuccess)
                            {
                                if (Serial == null)
                                {
                                    PLog.VT("FW: Serial from handshake is null. could not continue.");
                                    UpdateFailedHandler?.Invoke(null, this);
                                    return;
                                }
                                PLog.VT("FW: * UpdateParameter.");
                                // The parameter frame carries the checksum gathered while burning,
                                // so it has to follow BurnFirmwareAsync.
                                FWDataPackage resUpdateComp = await FWUpdateParameterAsync(Serial);
                                if (resUpdateComp == null)
                                {
                                    PLog.VT("FW: FWUpdateParameter timeout failed.");
                                    UpdateFailedHandler?.Invoke(null, this);
                                    return;
                                }
                                if (FWCommandConstant.BootUpdateComp_CMD == resUpdateComp.ucCMD)
                                {
                                    PLog.VT("FW: UpdateParameter command success.");
                                    PLog.VT("FW: * SwitchAppMode.");
                                    FWDataPackage resSwitchApp = await FWSwitchAppModeAsync();
                                    if (resSwitchApp == null)
                                    {
                                        PLog.VT("FW: FWSwitchAppMode timeout failed.");
                                        UpdateFailedHandler?.Invoke(null, this);
                                        return;
                                    }

                                    // Success is raised only when the printer acknowledges the
                                    // switch with the App-OK code.
                                    if (FWCommandConstant.BootApplyAPPOK_CMD == resSwitchApp.ucCMD)
                                    {
                                        SwitchAppModeSuccessHandler?.Invoke(null, this);
                                        PLog.VT("FW: SwitchAppMode command success.");
                                    }
                                    else
                                    {
                                        UpdateFailedHandler?.Invoke(null, this);
                                        PLog.VT("FW: SwitchAppMode command failed. return code is " + resSwitchApp.ucCMD);
                                    }
                                }
                                else
                                {
                                    UpdateFailedHandler?.Invoke(null, this);
                                    PLog.VT("FW: UpdateParameter command failed.return code is " + resUpdateComp.ucCMD);
                                }
                            }
                            else
                            {
                                UpdateFailedHandler?.Invoke(null, this);
                                PLog.VT("FW: BurnFirmware failed.");
                            }
                        }


                        else
                        {
                            UpdateFailedHandler?.Invoke(null, this);
                            PLog.VT("FW: Erase command failed. return code is " + resErase.ucCMD);
                        }
                    }
                }
                else
                {
                    UpdateFailedHandler?.Invoke(null, this);
                    PLog.VT("FW: Handshake command failed.return code is " + resHandShake.ucCMD);
                }
            }
            catch (Exception e)
            {
                UpdateFailedHandler?.Invoke(null, this);
                PLog.VT("FW: firmware update exception." + e.Message + ":" + e.StackTrace);
            }
        }

        /// <summary>
        /// Send all queued burn packages one after another, stopping at the first failure
        /// </summary>
        public async Task BurnFirmwareAsync()
        {
            // No connection means nothing is sent and burnFirmwareSuccess keeps its earlier value.
            if (ConnectionModule == null)
            {
                PLog.VT("FW:ConnectionModule is null. Stop burning firmware.");
                return;
            }
            if (!packageQueue.IsEmpty)
            {
                // The count is taken once, so each frame queued at the start is tried at most once
                // per call, in order.
                for (int size = packageQueue.Count, i = 0; i < size; i++)
                {
                    FWDataPackage deque = null;
                    packageQueue.TryDequeue(out deque);
                    if (deque != null)
                    {
                        await SendBurnPackageAsync(deque, 0);
                        // Returns at the first failed frame, leaving the rest queued and the
                        // checksum covering only acknowledged frames.
                        if (!burnFirmwareSuccess)
                        {
                            return;
                        }
                        // Each byte is added as an unsigned value; only the low 16 bits of the
                        // total are sent later.
                        for (int j = 0; j < deque.ucSourceData.Length; j++)
                        {
                            binaryContentSum += deque.ucSourceData[j];
                        }
                        deque = null;
                    }
                }
            }
        }


        /// <summary>
        /// Send Burn Package recursively
        /// </summary>
        /// <param name="fWDataPackage"></param>
        /// <param name="sendCount"></param>
        private async Task SendBurnPackageAsync(FWDataPackage fWDataPackage, int sendCount)
        {
            // Each attempt sends the same prebuilt frame again.
            FWDataPackage res = await fWDataPackage.ExecuteFwAsync(ConnectionModule);

            if (res != null)
            {
                PLog.VT("FW: burn return bytes：" + FWUtils.GetStringFromBytes(res?.Data));
                // Progress is truncated: 3 of 7 acknowledged gives (int)(3 / 7 * 100) = 42.
                if (FWCommandConstant.BootUpdateOK_CMD == res.ucCMD)
                {
                    updatePackageSentOK++;
                    burnFirmwareSuccess = true;
                    PLog.VT("FW: burn success, firmware progress:" + updatePackageSentOK + "/" + updatePackageCount);
                    UpdateProgressHandler?.Invoke(
                        null, (int)(updatePackageSentOK * 1.0 / updatePackageCount * 100));
                }
                else if (FWCommandConstant.Repeat_CMD == res.ucCMD)
                {
                    // A repeat request re-enters through ResendAsync with a higher attempt count,
                    // so retries nest as awaited calls.
                    await ResendAsync(fWDataPackage, sendCount + 1);
                }
                else
                {
                    PLog.VT("FW: burn failed! return code is " + res.ucCMD);
                    // Any other reply code fails this frame and, through BurnFirmwareAsync, the
                    // whole burn.
                    burnFirmwareSuccess = false;
                    return;
                }
            }
            else
            {
                PLog.VT("FW: SendBurnPackage timeout failed.");
                burnFirmwareSuccess = false;
                return;
            }
        }
        /// <summary>
        /// Resend
        /// </summary>
        private async Task ResendAsync(FWDataPackage fWDataPackage, int sendCount)
        {
            PLog.VT("FW: burn package sent ,but printer wants the driver to retry...");
            // Trace: the first send uses count 0, and repeats go in with 1 through 4, each sending
            // again; a repeat at count 5 fails, so one frame is sent at most five times.
            if (5 == sendCount)
            {
                PLog.VT("FW: reach the max sendCount, burn faild, sendCount is " + sendCount);
                burnFirmwareSuccess = false;
                return;
            }
            PLog.VT("FW: resend, sendCount is " + sendCount);
            await SendBurnPackageAsync(fWDataPackage, sendCount);
        }




        /// <summary>
        /// Handshake. Get current mode is App or boot
        /// </summary>
        /// 
        public async Task<FWDataPackage> FWHandShakeAsync()
        {
            FWDataPackage value = null;
            // A null payload gives a frame with no data bytes and a zero length field.
            value = await SendPackageAsync(FWCommandConstant.WO_CMD, null);
            return value;
        }
        /// <summary>
        /// S4. Everything is OK, Switch into boot mode, the printer will reboot.
        /// </summary>
        public async Task<FWDataPackage> FWSwitchBootModeAsync()
        {
            FWDataPackage value = null;
            // The printer reboots after this, so the current connection cannot be used for further
            // steps.
            value = await SendPackageAsync(FWCommandConstant.BootModeBoot_CMD, null);
            return value;
        }
        /// <summary>
        /// S5. Erase firware (only in Boot mode)
        /// </summary>
        public async Task<FWDataPackage> FWEraseAsync()
        {
            FWDataPackage value = null;
            // Only meaningful in Boot mode; the printer answers with the erase OK or fail code.
            value = await SendPackageAsync(FWCommandConstant.BootApply_CMD, null);
            return value;
        }
        /// <summary>
        /// S5. Update firmware with a single package (only in Boot mode)
        /// </summary>
        /// <param name="updateContent"></param>
        private async Task<FWDataPackage> FWUpdateAsync(byte[] updateContent)
        {
            FWDataPackage value = null;

            // Sends one data frame without the repeat handling that SendBurnPackageAsync applies.
            value = await SendPackageAsync(FWCommandConstant.BootUpdate_CMD, updateContent);
            return value;
        }

        /// <summary>
        /// S5. Update parameter (only in Boot mode)
        ///Byte0～Byte1：Application Version
        ///Byte2～Byte3：Zero
        ///Byte4：High byte of the firmware data sum
        ///Byte5：Low byte of the firmware data sum
        ///followed by the serial
        /// </summary>
        /// <param name="serial"></param>
        public async Task<FWDataPackage> FWUpdateParameterAsync(byte[] serial)
        {
            // Checksum example: a byte sum of 0x12345 gives byte 4 = 0x23 and byte 5 = 0x45; the
            // 0x1 above them is dropped.
            updateParameterContent[4] = (byte)((binaryContentSum >> 8) & 0xff);
            updateParameterContent[5] = (byte)(binaryContentSum & 0xff);
            PLog.VT("FW: bianry content validation bytes are:" + updateParameterContent[4] + " " + updateParameterContent[5]);
            // The payload is the six parameter bytes followed by the serial, so
            // updateParameterContent must exist, which requires a prior ParseBin.
            byte[] UpdateContent = DataTransferHelper.MergeByteArray(
               new byte[][] { updateParameterContent, serial }
                );
            FWDataPackage value = null;
            value = await SendPackageAsync(FWCommandConstant.BootUpdateComp_CMD, UpdateContent);
            return value;
        }
        /// <summary>
        /// S6. Update completed, Switch into App mode (only in Boot mode)
        /// </summary>
        public async Task<FWDataPackage> FWSwitchAppModeAsync()
        {
            FWDataPackage value = null;

            // A reply with the App-OK code completes the update.
            value = await SendPackageAsync(FWCommandConstant.BootModeAPP_CMD, null);
            return value;
        }

    }
}
