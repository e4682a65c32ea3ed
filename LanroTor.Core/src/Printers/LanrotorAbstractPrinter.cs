/*
 * Drives a label printer through one connection module. Each query or setting sends one short text
 * command such as DT or DS, waits for the reply and parses it, and returns a sentinel such as -1,
 * null or Invalid when no reply arrives. Printing starts in Print, which records a PrintJob log,
 * performs a handshake, reads the material type with DT and then either lays out consecutive
 * labels or queues die-cut labels. The consecutive path turns bitmaps into labels and places them
 * on a coordinate list of running positions. It then walks that list to emit label slices,
 * separator lines and delayed cut lines, and sends all the commands as one queue. The logModel
 * field is shared between Print and both print routines, and the static Variables.LastCutAfter
 * must be set before the coordinates are parsed.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Logs.Models;
using Valrenia.POVX.Models;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Commands;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Config;
using Valrenia.POVX.Printers.Print;
using Valrenia.POVX.Printers.Print.Errors;
using Valrenia.POVX.Printers.Status;
using Valrenia.POVX.Storage.Core;
using LanroTor.Core.Commands;
using LanroTor.Core.Firmware;
using LanroTor.Core.Labels;
using LanroTor.Core.Printers.Responses;
using LanroTor.Core.Utils;
using LanroTor.POVX.Printers.Print;
using PrintJob = Valrenia.POVX.Logs.Models.PrintJob;

namespace LanroTor.Core.Printers
{
    /// <summary>
    /// Abstract base for printers of this family. Subclasses supply PrinterSerializer, and all
    /// device traffic goes through the single connection module passed to the constructor.
    /// </summary>
    public abstract class LanrotorAbstractPrinter : AbstractPrinter, IPrinter, IPov2Print, IPov2Commands,
        IPov2AsyncConfigApi, IPov2Configuration, IStorablePrinter
    {
        public LanrotorAbstractConnectionModule ConnectionModule => _connectionModule;
        /// <summary>
        /// Every command in this class runs against this one module, so the module's busy and
        /// connection state are the printer's state.
        /// </summary>
        protected readonly LanrotorAbstractConnectionModule _connectionModule;
        /// <summary>
        /// GetStatus returns this field as it is, and nothing in this class assigns it.
        /// </summary>
        protected LanrotorAbstractStatus _status;
        /// <summary>
        /// Log record for the current print. Print replaces it on each call, and the print routines
        /// reach it only through null-conditional calls, so they still run when called directly
        /// before any Print.
        /// </summary>
        protected PrintJob logModel;
        /// <summary>
        /// Built once in the constructor around a PrintRequestsHandler over the same connection
        /// module.
        /// </summary>
        private readonly IPrintManager printManager;
        /// <summary>
        /// Upper bound on the number of attempts ExecuteDOCommandAsync makes to send the DO
        /// command.
        /// </summary>
        private const int DoCommandTimes = 3;

        protected LanrotorAbstractPrinter(LanrotorAbstractConnectionModule connectionModule,
            IConnectionManager connectionManager) : base(connectionModule.Address, connectionModule.Address)
        {
            _connectionModule = connectionModule;
            // Raises connection changes again with this printer as sender, so listeners see the
            // printer and not the module.
            _connectionModule.ConnectionStatusChanged += (sender, e) =>
            {
                ConnectionStatusChanged?.Invoke(this, e);
            };
            // Busy changes are forwarded without the module's event args, so listeners must read
            // IsBusy to learn the new state.
            _connectionModule.BusyStatusChanged += (b, e) =>
            {
                BusyStatusChanged?.Invoke(this, null);
            };
            ConnectionManager = connectionManager;
            printManager = new PrintManager(this, connectionManager,
                new PrintProcessorFactory(new PrintRequestsHandler(this, _connectionModule)));
            RemoteConfig = new Pov2RemoteConfig(connectionModule.Address, connectionManager, this);
        }

        public override event EventHandler<ConnectedEventArgs> ConnectionStatusChanged;

        public override bool IsConnected => _connectionModule.IsConnected;

        public override bool IsConnectionStateChanging => _connectionModule.IsConnectionStateChanging;

        public override event EventHandler BusyStatusChanged;

        public override bool IsBusy => _connectionModule.IsBusy;

        public IManualCutCallback ManualCutCallback { get; set; }

        public IPrinterCallback PrinterCallback { get; set; }

        public override IConnectionManager ConnectionManager { get; }

        public abstract IPrinterSerializer PrinterSerializer { get; }

        public IPrintManager GetPrintManager() => printManager;

        public IExceptionCallback ExceptionCallback { get; set; }

        public bool Suspended { get; set; }

        public event EventHandler ContinueEvent;
        public event EventHandler CancelEvent;

        public override IPrinterFamily PrinterFamily { get; } = new Pov2PrinterFamily();
        public override IPrinterModel Model { get; } = new Pov2PrinterModel();

        /// <summary>
        /// No local configuration is kept, so callers always get null.
        /// </summary>
        public object LocalConfig => null;

        public IPov2RemoteConfig RemoteConfig { get; }

        #region connection

        public LanrotorAbstractConnectionModule GetConnectionModule()
        {
            return _connectionModule;
        }

        public override void StartConnect()
        {
            // The callbacks are assigned before the module starts connecting, so they are in place
            // for the first connect or disconnect.
            _connectionModule.ConnectedCallback = (sender, e) =>
            {
                // The work runs on the thread pool so the connected callback returns at once. The
                // one second delay comes before the firmware handshake.
                Task.Run(async () =>
                {
                    await Task.Delay(1000);
                    FWClient fwClient = new FWClient(_connectionModule);
                    FWDataPackage resHandShake = await fwClient.FWHandShakeAsync();
                    // A null reply, or one whose command is not WO, ends the sequence without any
                    // report. The regular WO handshake follows only when the reply shows App mode.
                    if (resHandShake != null)
                    {
                        if (resHandShake.ucCMD == FWCommandConstant.WO_CMD)
                        {
                            PLog.VT("FW: Handshake command success.");
                            if (FWUtils.CurrentMode(resHandShake) == PrinterMode.App)
                            {
                                PLog.VT("FW: Current Mode is app mode, node to handshake.");
                                if (!await HandShakeAsync())
                                {
                                    // A failed handshake here is only reported through the
                                    // callback and logged; no exception leaves the pool task.
                                    ExceptionCallback?.OnHandShakeError();
                                    PLog.VT("Handshake Failed");
                                }
                                else
                                {
                                    PLog.VT("Handshake OK and firmware used is switched to newer!");
                                }
                            }
                        }
                    }
                });
            };
            _connectionModule.DisconnectedCallback = (sender, e) =>
            {
                // A disconnect raises CancelEvent through CancelPrinting on a pool thread.
                Task.Run(() =>
                {
                    CancelPrinting();
                    PLog.VT("Disconnected.");
                });
            };
            _connectionModule.StartConnect();
        }

        public override void Disconnect()
        {
            _connectionModule.DisConnect();
        }

        #endregion

        #region commmand

        /// <summary>
        /// Success means only that a reply arrived; the reply content is not inspected. The same
        /// holds for every bool command below that compares its response with null.
        /// </summary>
        public async Task<bool> TestPrintAsync(TestGraphEnum testGraphEnum)
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PDCommandBuilder(testGraphEnum)
                .ExecuteAsync(_connectionModule);
            return response != null;
        }

        /// <summary>
        /// Do not use other commands before handshake
        /// </summary>
        /// <returns></returns>
        public async Task<bool> HandShakeAsync()
        {
            // Sends WO with parameters 0 and 2 and the true flag. The die-cut queues build the
            // same WO with false.
            var response = await new ParameterizedCommand("WO", new WOParameterData(0, 2), true)
                .ExecuteAsync(_connectionModule);
            return response != null;
        }

        /// <summary>
        /// Skips the round trip when the module reports that its last command was already a
        /// handshake, and returns a completed true task.
        /// </summary>
        public Task<bool> EnsureHandshakeAsync()
        {
            if (_connectionModule.LastCommandWasHandshake)
            {
                PLog.VTM("Handshake was just performed, skipping handshake.");
                return Task.FromResult(true);
            }

            PLog.VTM("Handshake is required, performing handshake...");
            return HandShakeAsync();
        }

        public async Task<MaterialColorEnum> GetPaperColorAsync()
        {
            // The DT reply also carries ribbon color and label type. Each getter sends its own DT,
            // so reading all three costs three round trips.
            LanroTorResponse response = await new GeneralCommand("DT").ExecuteAsync(_connectionModule);
            return response == null ? MaterialColorEnum.Invalid : response.DTResponseParse().PaperColor;
        }

        public async Task<string> GetPaperColorStringAsync()
        {
            MaterialColorEnum element = await GetPaperColorAsync();
            return element.ToString();
        }

        public async Task<MaterialColorEnum> GetRibbonColorAsync()
        {
            LanroTorResponse response = await new GeneralCommand("DT").ExecuteAsync(_connectionModule);
            return response == null ? MaterialColorEnum.Invalid : response.DTResponseParse().RibbColor;
        }

        public async Task<string> GetRibbonColorStringAsync()
        {
            MaterialColorEnum element = await GetRibbonColorAsync();
            return element.ToString();
        }

        public async Task<float> GetPaperWidthAsync()
        {
            LanroTorResponse response = await new GeneralCommand("DS").ExecuteAsync(_connectionModule);
            // The width comes from the DS reply, and -1 signals that no reply arrived.
            return response == null ? -1f : response.DSResponseParse().Width;
        }

        public async Task<MaterialTypeEnum> GetPaperTypeAsync()
        {
            LanroTorResponse response = await new GeneralCommand("DT").ExecuteAsync(_connectionModule);
            return response == null ? MaterialTypeEnum.Invalid : response.DTResponseParse().LabelType;
        }

        public async Task<string> GetPaperTypeStringAsync()
        {
            MaterialTypeEnum element = await GetPaperTypeAsync();
            return element.ToString();
        }

        public async Task<string> GetFirmwareVersionAsync()
        {
            LanroTorResponse response = await new GeneralCommand("DB").ExecuteAsync(_connectionModule);
            return response == null ? null : response.DBResponseParse().FirmwareVersion;
        }

        public async Task<int> GetCacheSizeAsync()
        {
            LanroTorResponse response = await new GeneralCommand("DH").ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.DHResponseParse().Cache;
        }

        public async Task<string> GetMaterialNameAsync()
        {
            LanroTorResponse response = await new GeneralCommand("DP").ExecuteAsync(_connectionModule);
            return response == null ? null : response.DPResponseParse().MaterialName;
        }

        public async Task<bool> CleanCacheAsync()
        {
            LanroTorResponse lanroTorResponse = await new GeneralCommand("C").ExecuteAsync(_connectionModule);
            return lanroTorResponse != null;
        }

        public async Task<bool> FeedPaperAsync(int length)
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.MPCommandBuilder(length)
                .ExecuteAsync(_connectionModule);
            return response != null;
        }

        public async Task<bool> FeedFixedPaperAsync()
        {
            LanroTorResponse response = await new GeneralCommand("ZZ").ExecuteAsync(_connectionModule);
            return response != null;
        }

        public async Task<bool> CutPaperAsync()
        {
            LanroTorResponse response = await new GeneralCommand("XT").ExecuteAsync(_connectionModule);
            return response != null;
        }

        public async Task<string> GetFactoryTimeAsync()
        {
            LanroTorResponse response = await new GeneralCommand("PC").ExecuteAsync(_connectionModule);
            return response == null ? null : response.PCResponseParse().GetFactoryTime();
        }

        public async Task<string> GetModelNumberAsync()
        {
            LanroTorResponse response = await new GeneralCommand("PB").ExecuteAsync(_connectionModule);
            return response == null ? null : response.PBResponseParse().ModelNO;
        }

        public async Task<int> GetTotalRunningHoursAsync()
        {
            // PT with selector 00 to 03 picks the counter: total, DC, Li and AA running hours.
            // Each getter returns -1 when no reply arrives.
            LanroTorResponse response = await ParameterizedCommandBuilder.PTCommandBuilder("00")
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PTResponseParse().Time;
        }

        public async Task<int> GetDCPowerRunningHoursAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PTCommandBuilder("01")
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PTResponseParse().Time;
        }

        public async Task<int> GetLiPowerRunningHoursAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PTCommandBuilder("02")
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PTResponseParse().Time;
        }

        public async Task<int> GetAAPowerRunningHoursAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PTCommandBuilder("03")
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PTResponseParse().Time;
        }

        public async Task<int> GetTotalLengthAsync()
        {
            // PS takes a selector from 0 to 11, and each getter reads the field matching its
            // selector. A value of -1, or -1f for voltages, marks a missing reply.
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(0)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().TotalLength;
        }

        public async Task<int> GetPrintPagesAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(1)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().PrintPages;
        }

        public async Task<int> GetColdStartTimesAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(2)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().ColdStarts;
        }

        public async Task<int> GetCutTimesAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(3)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().CutTimes;
        }

        public async Task<int> GetDoorSwitchTimesAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(4)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().DoorTimes;
        }

        public async Task<int> GetOptTimesAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(5)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().OptTimes;
        }

        public async Task<int> GetCutErrorTimesAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(6)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().CutErrorTimes;
        }

        public async Task<int> GetAABatPluggedTimesAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(7)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().AABatTimes;
        }

        public async Task<int> GetLiBatPluggedTimesAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(8)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().LiBatTimes;
        }

        public async Task<float> DCVoltageAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(9)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1f : response.PSResponseParse().DC;
        }

        public async Task<float> AAVoltageAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(10)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1f : response.PSResponseParse().AA;
        }

        public async Task<float> LiVoltageAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(11)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1f : response.PSResponseParse().Li;
        }

        public async Task<int> AAPowerPercentAsync()
        {
            // Uses selector 10, the same request as AAVoltageAsync, and reads the percent field of
            // that reply. LiPowerPercentAsync likewise shares selector 11 with LiVoltageAsync.
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(10)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().AAPercent;
        }

        public async Task<int> LiPowerPercentAsync()
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.PSCommandBuilder(11)
                .ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.PSResponseParse().LiPercent;
        }

        public async Task<string> GetSerialNumberAsync()
        {
            LanroTorResponse response = await new GeneralCommand("PN").ExecuteAsync(_connectionModule);
            // The null-conditional call gives null without parsing when no reply arrives.
            return response?.PNResponseParse().SerialNO;
        }

        /// <summary>
        /// Reads the sensor calibration value with GO before sending DE, then writes that same
        /// value back with DO after the language change. Returns false if GO or DE gets no reply,
        /// if the value does not parse as an int, or if every DO attempt fails.
        /// </summary>
        public async Task<bool> SetLanguageAsync(LanguageEnum languageEnum)
        {
            LanroTorResponse goResponse = await new GeneralCommand("GO").ExecuteAsync(_connectionModule);
            if (goResponse == null)
            {
                PLog.VT("Set language API to get the return value of the go command to null");
                return false;
            }

            LanroTorResponse deResponse =
                await ParameterizedCommandBuilder.DECommandBuilder(languageEnum).ExecuteAsync(_connectionModule);
            if (deResponse == null)
            {
                return false;
            }

            GOResponse goParse = goResponse.GOResponseParse();
            bool result = int.TryParse(goParse.OptocouplerCalibrationValue, out int calibrationValue);
            // The && short-circuits, so DO is never sent when parsing failed.
            bool resultDo = result && await ExecuteDOCommandAsync(calibrationValue, 1);
            return resultDo;
        }

        /// <summary>
        /// Retries by recursion. Called with times 1, it sends DO at times 1, 2 and 3 and returns
        /// false when times reaches 4, so DO is sent at most three times.
        /// </summary>
        private async Task<bool> ExecuteDOCommandAsync(int calibrationValue, int times)
        {
            if (times > DoCommandTimes)
            {
                return false;
            }

            LanroTorResponse doResponse =
                await ParameterizedCommandBuilder.DOCommandBuilder(calibrationValue).ExecuteAsync(_connectionModule);
            bool resultDo = doResponse != null;
            if (!resultDo)
            {
                resultDo = await ExecuteDOCommandAsync(calibrationValue, times + 1);
            }

            return resultDo;
        }

        public async Task<LanguageEnum> GetLanguageAsync()
        {
            LanroTorResponse response = await new GeneralCommand("GL").ExecuteAsync(_connectionModule);
            // A missing reply yields English rather than an error value, so callers cannot tell a
            // failed read from an English setting.
            return response == null ? LanguageEnum.English : response.GLResponseParse().Language;
        }

        public async Task<bool> SetFeedFixedPaperLengthAsync(int length)
        {
            LanroTorResponse response = await ParameterizedCommandBuilder.SZCommandBuilder(length)
                .ExecuteAsync(_connectionModule);
            return response != null;
        }

        public async Task<int> GetFixedFeedPaperLengthAsync()
        {
            LanroTorResponse response = await new GeneralCommand("GZ").ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.GZResponseParse().Length;
        }

        public async Task<bool> SetAutoPowerOffTimeAsync(int time)
        {
            // ST sets and GT reads the auto power-off time. The value is passed to the builder
            // without a range check here.
            LanroTorResponse response = await ParameterizedCommandBuilder.STCommandBuilder(time)
                .ExecuteAsync(_connectionModule);
            return response != null;
        }

        public async Task<int> GetAutoPowerOffTimeAsync()
        {
            LanroTorResponse response = await new GeneralCommand("GT").ExecuteAsync(_connectionModule);
            return response == null ? -1 : response.GTResponseParse().Time;
        }

        public async Task<MaterialStatus> GetMaterialStatusAsync()
        {
            LanroTorResponse response = await new GeneralCommand("DS").ExecuteAsync(_connectionModule);
            // Returns the Status object from DS, the same structure CheckStatus inspects, or null
            // when no reply arrives.
            return response == null ? null : response.DSResponseParse().Status;
        }

        public async Task<string> GetModelNameAsync()
        {
            // The model name arrives in two sections, from PA 00 and PA 01, and is joined in that
            // order. If either reply is missing the result is null.
            LanroTorResponse resIndexZero = await ParameterizedCommandBuilder.PACommandBuilder("00")
                ?.ExecuteAsync(_connectionModule);
            LanroTorResponse resIndexOne = await ParameterizedCommandBuilder.PACommandBuilder("01")
                ?.ExecuteAsync(_connectionModule);
            return !(resIndexZero != null && resIndexOne != null)
                ? null
                : (resIndexZero.PAResponseParse().ModelNameSection + resIndexOne.PAResponseParse().ModelNameSection);
        }

        public Task<string> GetVendorNameAsync()
        {
            // Returns a fixed vendor string without contacting the printer.
            return Task.FromResult("Northwind Devices");
        }

        public async Task<List<string>> GetSupportedConnectionsAsync()
        {
            List<string> supportedConnections = new List<string>();
            // Copies the entries of Global.SUPPORTED_CONNECTIONS into a new list, so callers can
            // change the result without touching the global.
            foreach (string connType in Global.SUPPORTED_CONNECTIONS)
            {
                supportedConnections.Add(connType);
            }

            return await Task.FromResult(supportedConnections);
        }

        public async Task<List<string>> GetCurrentConnectionsAsync()
        {
            // Always reports BLE alone, without inspecting the connection module.
            List<string> currentConnections = new List<string>
            {
                "BLE"
            };
            return await Task.FromResult(currentConnections);
        }

        public override IStatus GetStatus()
        {
            return _status;
        }

        #endregion

        #region print

        #region Label Printing

        /// <summary>
        /// Entry point for all label printing. In order it creates a fresh PrintJob log, records
        /// the firmware version and parameters, performs a handshake, reads DT for material type
        /// and label count, checks status, then takes the consecutive or die-cut path. Any failure
        /// is recorded on the log and rethrown, and the finally block saves the log whether the
        /// print succeeds or fails.
        /// </summary>
        public async Task Print(AbstractBitmap[] bitmaps, int XOffset, int YOffset, float margin,
            SplitLineEnum splitLineSub, int copy, SplitLineEnum splitLine, bool cutBefore, bool copyCut,
            bool middleCut, bool lastCut, bool? forceDieCut, bool ignoreMaterialLeft, string materialIdFromJson)
        {
            logModel = new PrintJob(this);
            try
            {
                // The firmware query runs before the handshake, and a null version is stored as it
                // is.
                string FWVersion = await GetFirmwareVersionAsync();
                logModel.SetFirmwareVersion(FWVersion);
                logModel.SetPrintParameters(XOffset, YOffset, margin, splitLineSub, copy, splitLine, cutBefore, copyCut,
                    middleCut, lastCut, forceDieCut, ignoreMaterialLeft);
                logModel.SetMaterialIdfromJson(materialIdFromJson);
                await logModel.SetBitmap(bitmaps);
                // The handshake is sent directly rather than through EnsureHandshakeAsync, so
                // every print starts with one.
                if (!await HandShakeAsync())
                {
                    ExceptionCallback?.OnHandShakeError();
                    throw new LanrotorException("HandShake Failed");
                }

                LanroTorResponse r = await new GeneralCommand("DT").ExecuteAsync(ConnectionModule);
                if (r == null)
                {
                    ExceptionCallback?.OnCommandTimeoutError("DT");
                    throw new LanrotorException("No DT response from printer");
                }
                // dTResponse is kept because the die-cut branch later needs TotalLabel from this
                // same reply.
                DTResponse dTResponse = r.DTResponseParse();
                MaterialTypeEnum type = dTResponse.LabelType;
                if (type == MaterialTypeEnum.Invalid)
                {
                    ExceptionCallback?.OnMaterialTypeError();
                    throw new LanrotorException("Material Type is Invalid");
                }

                // forceDieCut overrides the detected type. Diecut, like any non-Consecutive
                // type, goes to the die-cut branch.
                if (forceDieCut.HasValue)
                {
                    type = forceDieCut == true ? MaterialTypeEnum.Diecut : MaterialTypeEnum.Consecutive;
                }

                if (type == MaterialTypeEnum.Consecutive)
                {
                    // On the consecutive path, ignoreMaterialLeft becomes ignoreLength, which
                    // skips the length check in PrintConsecutiveLabelsAsync. copyCut and middleCut
                    // are not passed on.
                    await CheckStatusBeforePrintAsync(MaterialTypeEnum.Consecutive);
                    await PrintBitmap(bitmaps, XOffset, YOffset, margin, splitLineSub, copy, splitLine, cutBefore,
                        lastCut, ignoreMaterialLeft);
                }
                else
                {
                    // On the die-cut path, copy is compared with the DT label count before any
                    // command is queued. cutBefore, margin and the split lines are not passed on.
                    await CheckStatusBeforePrintAsync(MaterialTypeEnum.Diecut);
                    if (!ignoreMaterialLeft)
                        CheckDiecutCount(copy, dTResponse.TotalLabel);
                    await PrintDieCuttingBitmap(bitmaps, XOffset, YOffset, copy, copyCut, middleCut, lastCut);
                }
            }
            catch (Exception exception)
            {
                // logModel is assigned at the top of Print, so recording the exception here never
                // meets a null log.
                logModel.SetException(exception);
                throw exception;
            }
            finally
            {
                AppLogsManager.SaveLogModelToLog(logModel);
            }
        }

        public Task Print(AbstractBitmap[] bitmaps, int XOffset, int YOffset, float margin,
            SplitLineEnum splitLineSub, int copy, SplitLineEnum splitLine, bool cutBefore, bool copyCut, bool middleCut,
            bool lastCut, bool? forceDieCut, bool ignoreMaterialLeft)
        {
            // This overload has no material id and forwards string.Empty in its place.
            return Print(bitmaps, XOffset, YOffset, margin, splitLineSub, copy, splitLine, cutBefore, copyCut,
                middleCut, lastCut, forceDieCut, ignoreMaterialLeft, string.Empty);
        }

        /// <summary>
        /// Returns the largest Height among the bitmaps, or 0 for an empty array. PrintBitmap calls
        /// it after the height revision, so it sees the revised heights.
        /// </summary>
        private int GetMaxHeight(AbstractBitmap[] bitmaps)
        {
            int maxHeight = 0;
            for (int i = 0; i < bitmaps.Length; i++)
            {
                if (bitmaps[i].Height > maxHeight)
                {
                    maxHeight = bitmaps[i].Height;
                }
            }

            return maxHeight;
        }

        /// <summary>
        /// Lays out consecutive labels. Each bitmap becomes a label framed by a margin on both
        /// sides, the framed labels are placed on a coordinate list covering all copies, and
        /// ParseCoordinates turns that list into the final stream of slices, lines and cuts. Null
        /// or empty bitmaps return without printing or error, and copy below 1 throws.
        /// </summary>
        public async Task PrintBitmap(AbstractBitmap[] bitmaps, int XOffset, int YOffset, float margin,
            SplitLineEnum splitLineSub, int copy, SplitLineEnum splitLine, bool cutBefore, bool lastCut,
            bool ignoreLength)
        {
            if (bitmaps != null && bitmaps.Length != 0)
            {
                if (copy < 1)
                {
                    throw new LanrotorException("Invalid Copy number");
                }

                List<SingleLabel> labelsSub = new List<SingleLabel>();
                for (int i = 0; i < bitmaps.Length; i++)
                {
                    // Offsets and the height revision are applied to the caller's bitmaps in
                    // place, before the margin label reads their height.
                    DataTransferHelper.AddOffset(bitmaps[i], XOffset, YOffset);
                    AbstractBitmap bitmap = bitmaps[i];
                    bitmap.ReviseHeight();
                    // The margin length is margin times 8, truncated, so margin 2.5 gives 20. One
                    // MarginLabel instance is merged on both sides.
                    MarginLabel marginLabel = new MarginLabel(bitmaps[i].Height, (int) (margin * 8));
                    SingleLabel bitmapLabel = new BitmapConverter(bitmap, 0, 0).ConvertToSingleLabel();
                    List<IMergeable> mergeables = new List<IMergeable>
                    {
                        marginLabel, bitmapLabel, marginLabel
                    };
                    // The parts are merged as margin, bitmap, margin. The bitmap's revised height
                    // is passed as the merged label's width argument.
                    SingleLabel bitmapWithMargins = GetMergedLabel(0, 0, bitmap.Height, mergeables.ToArray());
                    // The minimum length is applied to the framed label, whose Height then drives
                    // the coordinate positions.
                    bitmapWithMargins.GuaranteeMinimumLength();
                    labelsSub.Add(bitmapWithMargins);
                }

                int maxHeight = GetMaxHeight(bitmaps);
                LineLabel lineSub = new LineLabel(splitLineSub, maxHeight);
                LineLabel line = new LineLabel(splitLine, maxHeight);
                List<AbstractLabel> finalLabs = new List<AbstractLabel>();
                List<Coordinate> coordinates =
                    ConstructCoordinateList(ref labelsSub, copy, splitLineSub, splitLine, cutBefore);
                // Must be set before ParseCoordinates, because HandleFirstLabel reads this static
                // instead of its cutAfter argument.
                Variables.LastCutAfter = lastCut;
                // Only bitmaps[0] is passed on, for the first-label adjustment.
                ParseCoordinates(ref finalLabs, ref labelsSub, coordinates, copy, cutBefore, lastCut, bitmaps[0],
                    margin);
                await PrintConsecutiveLabelsAsync(ignoreLength, finalLabs.ToArray());
            }
        }

        /// <summary>
        /// Builds ascending end positions. A leading entry at 0 has no label, followed by one entry
        /// per sub-label per copy at the running sum of heights. Each entry's Separator is what
        /// follows it: splitLineSub between sub-labels, splitLine between copies and CutLine after
        /// the final one. Example: heights 100 and 60 with copy 2 give positions 0, 100, 160, 260,
        /// 320 with separators lead, sub, line, sub, CutLine.
        /// </summary>
        private List<Coordinate> ConstructCoordinateList(ref List<SingleLabel> labelsSub, int copy,
            SplitLineEnum splitLineSub, SplitLineEnum splitLine, bool cutBefore)
        {
            List<Coordinate> coordinates = new List<Coordinate>
            {
                new Coordinate
                {
                    // The leading entry carries the cut before the first label when cutBefore is
                    // set.
                    Label = null, Separator = cutBefore ? SplitLineEnum.CutLine : SplitLineEnum.NoLine, Position = 0
                }
            };
            int position = 0;
            for (int time = 0; time < copy; time++)
            {
                for (int j = 0; j < labelsSub.Count; j++)
                {
                    SingleLabel label = labelsSub[j];
                    int height = label.Height;
                    position += height;
                    coordinates.Add(new Coordinate {Label = label, Separator = splitLineSub, Position = position});
                }

                // Overwrites the separator of the copy's last entry, replacing the splitLineSub
                // set just above.
                if (time != copy - 1)
                {
                    coordinates[coordinates.Count - 1].Separator = splitLine;
                }
                else
                {
                    coordinates[coordinates.Count - 1].Separator = SplitLineEnum.CutLine;
                }
            }

            return coordinates;
        }

        /// <summary>
        /// Walks two cursors over the coordinate list: head, where content is emitted, and tail,
        /// kept 124 behind head. Each step moves head up to whichever comes first, the next
        /// coordinate after head or the next one after tail shifted up by the gap, and slices the
        /// current label there. Separator lines are emitted when head reaches a coordinate, but cut
        /// lines only when tail reaches it, so each cut lands 124 units later in the stream than
        /// its position.
        /// </summary>
        private void ParseCoordinates(ref List<AbstractLabel> finalLabs, ref List<SingleLabel> labelsSub,
            List<Coordinate> coordinates, int copy, bool cutBefore, bool cutAfter, AbstractBitmap bitmap,
            float margin)
        {
            int head = 0;
            // Tail starts at -124 so the gap already holds on the first step.
            int tail = -124;
            int firstLabelElemLength = 0;
            int firstCopyLength = 0;
            for (int i = 0; i < labelsSub.Count; i++)
            {
                firstCopyLength += labelsSub[i].Height;
            }

            // With five or more copies only four copies are walked. The elements produced while
            // walking the fourth copy, from where head equals three copy lengths, are then
            // repeated for the rest.
            int stopPointTimes1 = 3 * firstCopyLength;
            int stopPointTimes2 = 4 * firstCopyLength;
            int stopPoint = coordinates[coordinates.Count - 1].Position;

            if (copy >= 5)
            {
                stopPoint = stopPointTimes2;
            }

            int stopElemHead = 0;
            int stopElemAmount = 0;
            while (head < stopPoint)
            {
                // Head never skips a coordinate, because each step moves it at most to the next
                // coordinate after head. It therefore lands exactly on three copy lengths.
                if (head == stopPointTimes1)
                {
                    stopElemHead = finalLabs.Count;
                }

                // The returned entry is the first one strictly beyond the cursor. For head this is
                // never the label-less entry at 0, so nextHead.Label is set.
                Coordinate nextHead = GetNeraestPot(head, coordinates);
                Coordinate nextTail = GetNeraestPot(tail, coordinates);
                int leftToNextHead = nextHead.Position - head;
                int leftToNextTail = nextTail.Position - tail;
                int labeledStart = nextHead.Position - nextHead.Label.Height;
                // Tail reaches its coordinate first, or at the same time. Example with cutBefore
                // and one label of height 300: head is 0 and tail is -124, tail's next entry is 0
                // at distance 124 and head's is 300, so a 124 slice is emitted, then the leading
                // cut, and head moves to 124.
                if (leftToNextTail <= leftToNextHead)
                {
                    AbstractLabel closingLabel =
                        DataTransferHelper.GetLabeL(nextHead.Label, head - labeledStart, leftToNextTail);
                    finalLabs.Add(closingLabel);
                    if (nextTail.Separator == SplitLineEnum.CutLine)
                    {
                        finalLabs.Add(new LineLabel(SplitLineEnum.CutLine, 0));
                    }

                    head += leftToNextTail;
                }
                else
                {
                    // Head reaches its coordinate first. The rest of the current label is emitted
                    // and, unless the separator is a cut, a separator line sized by the label's
                    // Width follows; cuts wait for tail.
                    AbstractLabel closingLabel =
                        DataTransferHelper.GetLabeL(nextHead.Label, head - labeledStart, nextHead.Position - head);
                    finalLabs.Add(closingLabel);

                    if (nextHead.Separator != SplitLineEnum.CutLine)
                    {
                        if (nextHead.Label != null)
                        {
                            finalLabs.Add(new LineLabel(nextHead.Separator, nextHead.Label.Width));
                        }
                    }

                    head = nextHead.Position;
                }

                // The gap is restored after every step, whichever branch ran.
                tail = head - 124;
                GetFirstLabelLength(head, coordinates, ref finalLabs, ref firstLabelElemLength);
            }

            // Example: copy 6 walks copies 1 to 4, then appends the fourth copy's elements two
            // more times, for 6 in all.
            if (copy >= 5)
            {
                List<AbstractLabel> stopLabels =
                    finalLabs.GetRange(stopElemHead, finalLabs.Count - stopElemHead);
                int stopTimes = copy - 4;
                for (int i = 0; i < stopTimes; i++)
                {
                    for (int j = 0; j < stopLabels.Count; j++)
                    {
                        // On the very last repetition, a trailing LineLabel whose type sorts below
                        // CutLine is dropped, so the run does not end on a plain separator.
                        if (i == stopTimes - 1 && j == stopLabels.Count - 1)
                        {
                            if (stopLabels[stopLabels.Count - 1] is LineLabel l &&
                                l.LineType < SplitLineEnum.CutLine)
                            {
                                continue;
                            }
                        }

                        finalLabs.Add(stopLabels[j]);
                    }
                }

                // The cursors jump to the end of the whole job, so HandleCutAfter continues from
                // 124 behind the final position.
                head = coordinates[coordinates.Count - 1].Position;
                tail = head - 124;
            }

            SingleLabel lastLabel = labelsSub[labelsSub.Count - 1];
            // Tail is passed by ref as the cutter, so the trailing material starts exactly where
            // the walk stopped.
            HandleCutAfter(ref finalLabs, lastLabel, cutAfter, coordinates, ref tail);
            HandleFirstLabel(coordinates, firstLabelElemLength, ref finalLabs, cutBefore, bitmap, margin);
        }

        /// <summary>
        /// Records how many elements belong to the first label once head sits on the end of the
        /// first sub-label. One is subtracted when that entry's separator is not a cut, leaving out
        /// the separator line the head branch appended. HandleFirstLabel later removes exactly this
        /// many elements.
        /// </summary>
        private void GetFirstLabelLength(int head, List<Coordinate> coordinates,
            ref List<AbstractLabel> finalLabs, ref int length)
        {
            if (head == coordinates[1].Position)
            {
                if (coordinates[1].Separator != SplitLineEnum.CutLine)
                {
                    length = finalLabs.Count - 1;
                }
                else
                {
                    length = finalLabs.Count;
                }
            }
        }

        /// <summary>
        /// When cutAfter is set, moves the cutter from tail to the final position. It emits a blank
        /// MarginLabel for each gap and a cut line after each gap that ends on a cut, so content
        /// still between head and tail reaches its cuts. Example: final position 300 and tail 176
        /// give one margin of 124, then the cut.
        /// </summary>
        private void HandleCutAfter(ref List<AbstractLabel> finalLabs, SingleLabel lastLabel, bool cutAfter,
            List<Coordinate> coordinates, ref int cutter)
        {
            if (cutAfter)
            {
                while (cutter < coordinates[coordinates.Count - 1].Position)
                {
                    Coordinate nextCut = GetNeraestPot(cutter, coordinates);
                    int leftToNextCut = nextCut.Position - cutter;
                    if (nextCut.Separator == SplitLineEnum.CutLine)
                    {
                        finalLabs.Add(new MarginLabel(coordinates[coordinates.Count - 1].Label.Width, leftToNextCut));
                        finalLabs.Add(new LineLabel(SplitLineEnum.CutLine, 0));
                    }
                    else
                    {
                        finalLabs.Add(new MarginLabel(coordinates[coordinates.Count - 1].Label.Width, leftToNextCut));
                    }

                    cutter += leftToNextCut;
                }
            }
        }

        /// <summary>
        /// Acts only when the static LastCutAfter is set and the first bitmap is wider than 124. It
        /// then replaces the first firstLabelElemLength elements with the layout built by
        /// OptimizeFirstLabel; otherwise the list is left unchanged.
        /// </summary>
        private void HandleFirstLabel(List<Coordinate> coordinates, int firstLabelElemLength,
            ref List<AbstractLabel> finalLabs, bool cutBefore, AbstractBitmap bitmap, float margin)
        {
            if (Variables.LastCutAfter)
            {
                if (bitmap.Width > 124)
                {
                    finalLabs.RemoveRange(0, firstLabelElemLength);
                    List<AbstractLabel> front = new List<AbstractLabel>();
                    OptimizeFirstLabel(front, bitmap, 0, 0, margin, cutBefore);
                    finalLabs.InsertRange(0, front);
                }
            }
        }

        /// <summary>
        /// A linear scan that relies on ascending positions. If nothing lies beyond the cursor, it
        /// returns a new Coordinate at int.MaxValue with no label.
        /// </summary>
        private Coordinate GetNeraestPot(int currentPot, List<Coordinate> coordinates)
        {
            Coordinate nearest = new Coordinate
            {
                Position = int.MaxValue
            };
            for (int i = 0; i < coordinates.Count; i++)
            {
                int position = coordinates[i].Position;
                if (currentPot < position)
                {
                    nearest = coordinates[i];
                    break;
                }
            }

            return nearest;
        }

        /// <summary>
        /// Print consecutive labels in one transaction
        /// </summary>
        /// <param name="labels"></param>
        /// <returns></returns>
        public async Task PrintConsecutiveLabelsAsync(bool ignoreLength, params AbstractLabel[] labels)
        {
            ConcurrentQueue<AbstractCommand> commandQueue = new ConcurrentQueue<AbstractCommand>();
            if (labels != null)
            {
                foreach (AbstractLabel label in labels)
                {
                    if (label == null || label.CommandQueue == null) continue;
                    if (label is LineLabel lineLabel && lineLabel.LineType == SplitLineEnum.NoLine)
                        continue;
                    foreach (AbstractCommand command in label.CommandQueue)
                    {
                        commandQueue.Enqueue(command);
                    }
                }

                // The length is checked against the flattened queue, so the check measures exactly
                // what will print.
                if (!ignoreLength)
                    await CheckConsecutiveLengthAsync(commandQueue);
                // Type tagging happens after the check and before execution, and BeginPrinting
                // marks the log just before the queue is sent.
                SetMaterialTypeForCommand(commandQueue, MaterialTypeEnum.Consecutive);
                logModel?.BeginPrinting();
                await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(commandQueue)
                    .ExecuteAsync(_connectionModule);
            }
        }

        /// <summary>
        /// Adjusts the bitmap's left white columns against the constant 68, then picks the width at
        /// which the converted label is split. The margin part is margin times 8, and the white
        /// column count is measured once, before any change.
        /// </summary>
        private void OptimizeFirstLabel(List<AbstractLabel> labels, AbstractBitmap bitmap, int XOffset, int YOffset,
            float margin, bool cutBefore)
        {
            const int halfOfBlackDot = 68;
            int rawWhiteMarginLeft = DataTransferHelper.CalculateWhiteColumnsLeft(bitmap);
            int finalWidth = 0;
            int expectedMarginLeft = (int) (margin * 8);
            // Example: margin 10 gives 80, so 12 white columns are added and the split is at 56.
            if (expectedMarginLeft >= halfOfBlackDot)
            {
                int toAdd = expectedMarginLeft - halfOfBlackDot;
                bitmap.AddWhiteFromLeft(toAdd);
                finalWidth = 56;
            }
            else
            {
                // Example: margin 5 gives 40; with 50 existing white columns, 28 are removed and
                // the split is at 56.
                if (expectedMarginLeft + rawWhiteMarginLeft >= halfOfBlackDot)
                {
                    int toDel = halfOfBlackDot - expectedMarginLeft;
                    bitmap.DeleteWhiteFromLeft(toDel);
                    finalWidth = 56;
                }
                else
                {
                    // Example: margin 5 with 10 existing white columns removes all 10 and splits
                    // at 124 minus 50, which is 74.
                    int toDel = rawWhiteMarginLeft;
                    bitmap.DeleteWhiteFromLeft(toDel);
                    finalWidth = 124 - (expectedMarginLeft + rawWhiteMarginLeft);
                }
            }

            // Conversion happens after the white-column change, so the label reflects the adjusted
            // bitmap.
            SingleLabel bitmapLabel = new BitmapConverter(bitmap, XOffset, YOffset).ConvertToSingleLabel();

            AbstractLabel[] bitmapLabels = bitmapLabel.SplitTwoLabels(finalWidth, true, false);
            // With cutBefore, the two halves surround a cut line; otherwise the whole label is
            // added unsplit.
            if (cutBefore)
            {
                labels.Add(bitmapLabels[0]);
                labels.Add(new LineLabel(SplitLineEnum.CutLine, 0));
                labels.Add(bitmapLabels[1]);
            }
            else
            {
                labels.Add(bitmapLabel);
            }

            // A trailing margin of margin times 8 follows, the same margin length PrintBitmap
            // uses.
            labels.Add(new MarginLabel(bitmap.Height, (int) (margin * 8)));
        }

        #endregion

        #region Diecut Label Printing

        /// <summary>
        /// Print die cutting label bitmap
        /// </summary>
        /// <param name="bitmap"></param>
        /// <param name="copy"></param>
        /// <returns></returns>
        public async Task PrintDieCuttingBitmap(AbstractBitmap bitmap, int XOffset, int YOffset, int copy,
            bool middleCut, bool lastCut)
        {
            bitmap.ReviseHeight();
            if (copy < 1)
            {
                throw new LanrotorException("Invalid Copy number");
            }

            DataTransferHelper.AddOffset(bitmap, XOffset, YOffset);
            SingleLabel singleLabel = new BitmapConverter(bitmap, 0, 0).ConvertToSingleLabel();
            ConcurrentQueue<AbstractCommand> commandQueue = new ConcurrentQueue<AbstractCommand>();
            // The same command instances are enqueued for every copy, so tagging one instance
            // affects all of its occurrences.
            ParameterizedCommand wo = new ParameterizedCommand("WO", new WOParameterData(0, 2), false);
            GeneralCommand ds = new GeneralCommand("DS");
            GeneralCommand dt = new GeneralCommand("DT");
            GeneralCommand xt = new GeneralCommand("XT");
            for (int i = 0; i < copy; i++)
            {
                commandQueue.Enqueue(wo);
                commandQueue.Enqueue(ds);
                commandQueue.Enqueue(dt);
                foreach (var command in singleLabel.CommandQueue)
                {
                    commandQueue.Enqueue(command);
                }

                if (middleCut && i != copy - 1)
                {
                    commandQueue.Enqueue(xt);
                }
            }

            if (lastCut)
            {
                commandQueue.Enqueue(xt);
            }

            SetMaterialTypeForCommand(commandQueue, MaterialTypeEnum.Diecut);
            await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(commandQueue)
                .ExecuteAsync(_connectionModule);
        }

        /// <summary>
        /// Prints several bitmaps on die-cut material. WO, DS and DT precede each label's commands.
        /// XT is inserted between the labels of one copy when middleCut is set, between copies when
        /// middleCut or copyCut is set, and at the end when lastCut is set. Example: two bitmaps,
        /// copy 2, with only copyCut and lastCut set, give A, B, XT, A, B, XT.
        /// </summary>
        public async Task PrintDieCuttingBitmap(AbstractBitmap[] bitmaps, int XOffset, int YOffset, int copy,
            bool copyCut, bool middleCut, bool lastCut)
        {
            if (bitmaps != null && bitmaps.Length != 0)
            {
                if (copy < 1)
                {
                    throw new LanrotorException("Invalid Copy number");
                }

                List<SingleLabel> labelsSub = new List<SingleLabel>();
                for (int i = 0; i < bitmaps.Length; i++)
                {
                    DataTransferHelper.AddOffset(bitmaps[i], XOffset, YOffset);
                    AbstractBitmap bitmap = bitmaps[i];
                    bitmap.ReviseHeight();
                    SingleLabel bitmapLabel = new BitmapConverter(bitmap, 0, 0).ConvertToSingleLabel();
                    labelsSub.Add(bitmapLabel);
                }

                ConcurrentQueue<AbstractCommand> commandQueue = new ConcurrentQueue<AbstractCommand>();
                ParameterizedCommand wo = new ParameterizedCommand("WO", new WOParameterData(0, 2), false);
                GeneralCommand ds = new GeneralCommand("DS");
                GeneralCommand dt = new GeneralCommand("DT");
                GeneralCommand xt = new GeneralCommand("XT");
                for (int i = 0; i < copy; i++)
                {
                    for (int j = 0; j < labelsSub.Count; j++)
                    {
                        SingleLabel sigleLabel = labelsSub[j];
                        commandQueue.Enqueue(wo);
                        commandQueue.Enqueue(ds);
                        commandQueue.Enqueue(dt);
                        foreach (AbstractCommand command in sigleLabel.CommandQueue)
                        {
                            commandQueue.Enqueue(command);
                        }

                        if (j != labelsSub.Count - 1 && middleCut)
                        {
                            commandQueue.Enqueue(xt);
                        }
                    }

                    if (i != copy - 1 && (middleCut || copyCut))
                    {
                        commandQueue.Enqueue(xt);
                    }
                }

                if (lastCut)
                {
                    commandQueue.Enqueue(xt);
                }

                SetMaterialTypeForCommand(commandQueue, MaterialTypeEnum.Diecut);
                // The labels are logged as packages before the queue is sent.
                logModel?.SetPackages(labelsSub.ToArray());
                logModel?.BeginPrinting();
                await CommandSequenceClient.GetCommandSequenceClient(this).AddCommandQueue(commandQueue)
                    .ExecuteAsync(_connectionModule);
            }
        }

        #endregion

        /// <summary>
        /// Tags every queued command with the material type; shared instances receive the same
        /// value repeatedly.
        /// </summary>
        private void SetMaterialTypeForCommand(ConcurrentQueue<AbstractCommand> commandQueue,
            MaterialTypeEnum materialTypeEnum)
        {
            foreach (AbstractCommand abstractCommand in commandQueue)
            {
                abstractCommand.SetLabelTypeUsed(materialTypeEnum);
            }
        }

        /// <summary>
        /// Check Material Status and Length Left before print job created
        /// </summary>
        /// <returns></returns>
        public async Task CheckStatusBeforePrintAsync(MaterialTypeEnum materialTypeEnum)
        {
            LanroTorResponse res = await new GeneralCommand("DS").SetLabelTypeUsed(materialTypeEnum)
                .ExecuteAsync(ConnectionModule);
            if (res == null)
            {
                ExceptionCallback?.OnCommandTimeoutError("DS");
                throw new LanrotorException("DS command Timeout, printer not ready.");
            }

            DSResponse dSResponse = res.DSResponseParse();

            CheckStatus(dSResponse);

            PLog.VT("Check Status OK");
        }

        /// <summary>
        /// Checks the flags in a fixed order: cancel, cabin open, invalid material, no material,
        /// scissors error. It calls the matching callback and throws on the first flag set, so only
        /// one error is reported per call. Cancel and the material and cutter errors throw
        /// PrintException with a code, while cabin open throws LanrotorException.
        /// </summary>
        public void CheckStatus(DSResponse dSResponse)
        {
            if (dSResponse.Status.CancelPrint)
            {
                ExceptionCallback?.OnCancelPrint();
                throw new PrintException("PrintCanceled", "Cancel Printer button has been pressed.");
            }

            if (dSResponse.Status.CabinOpen)
            {
                ExceptionCallback?.OnCabinOpen();
                throw new LanrotorException("Printer cabin is open, printer not ready.");
            }

            if (dSResponse.Status.InvalidMaterial)
            {
                ExceptionCallback?.OnInvalidMaterial();
                throw new PrintException("InvalidMaterial", "Material is invalid, printer not ready.");
            }

            if (dSResponse.Status.NoMaterial)
            {
                ExceptionCallback?.OnNoMaterial();
                throw new PrintException("NoMaterial", "No material, printer not ready.");
            }

            if (dSResponse.Status.ScissorsError)
            {
                ExceptionCallback?.OnScissorsError();
                throw new PrintException("CutError", "Scissors Error, printer not ready.");
            }
        }

        /// <summary>
        /// Unlike CheckStatusBeforePrintAsync, a missing DS reply skips the check without error and
        /// printing goes on. The required length comes from the flattened command queue, and
        /// DSResponse.IsLengthValid decides whether it fits.
        /// </summary>
        private async Task CheckConsecutiveLengthAsync(
            ConcurrentQueue<AbstractCommand> commandQueue)
        {
            if (commandQueue != null)
            {
                PLog.VT("Consecutive label to be printed.");
                LanroTorResponse res = await new GeneralCommand("DS").ExecuteAsync(ConnectionModule);
                if (res == null)
                {
                    return;
                }

                DSResponse dSResponse = res.DSResponseParse();
                float lengthLeft = dSResponse.Length;
                float printLength = DataTransferHelper.GetPrintLengthForConsecutive(commandQueue);
                if (!dSResponse.IsLengthValid(printLength))
                {
                    ExceptionCallback?.OnMaterialLengthInsufficient(lengthLeft, printLength);
                    throw new LanrotorException("The material length left " + lengthLeft.ToString() +
                                               " is not enough (than print length " + printLength.ToString() +
                                               "), printer not ready.");
                }

                PLog.VT("Length Left:" + lengthLeft.ToString() + " mm, Print Length:" + printLength.ToString());
                PLog.VT("Check Length OK");
            }
        }

        /// <summary>
        /// Throws when the printer reports a negative count or fewer labels than copy. Equal values
        /// pass, for example copy 5 with 5 left.
        /// </summary>
        public void CheckDiecutCount(int copy, int countLeft)
        {
            PLog.VT("Die cut label to be printed.");
            if (countLeft < 0 || copy > countLeft)
            {
                ExceptionCallback?.OnMaterialCountInsufficient(countLeft, copy);
                throw new LanrotorException("The material label count left " + countLeft.ToString() +
                                           " is not enough (than count left " + copy.ToString() + "), printer not ready.");
            }

            PLog.VT("Material label count Left:" + countLeft.ToString());
            PLog.VT("Check Length OK");
        }

        public void SetDeviceNameFromStorage(string name)
        {
            Name = name;
        }

        /// <summary>
        /// Starts from an empty label and lets each non-null part append itself in order, then
        /// builds the final label. Null parts are skipped, and a null array yields null.
        /// </summary>
        private SingleLabel GetMergedLabel(int XOffset, int YOffset, int Width, params IMergeable[] labels)
        {
            SingleLabel totalLabel = new SingleLabel(XOffset, YOffset, Width, 0, new byte[0], false);
            if (labels != null)
            {
                foreach (var label in labels)
                {
                    if (label != null)
                    {
                        label.MergeLabelTo(totalLabel);
                    }
                }

                totalLabel.ConstructLabel();
                return totalLabel;
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Matches Name by ordinal prefix against Global.PRINTER_TYPES_MANUAL_CUT, returning true
        /// on the first match.
        /// </summary>
        public bool IsCutByManual()
        {
            foreach (string printerModel in Global.PRINTER_TYPES_MANUAL_CUT)
            {
                if (Name.StartsWith(printerModel, StringComparison.Ordinal))
                {
                    return true;
                }
            }

            return false;
        }

        public void AddManualCutCallback(IManualCutCallback manualCutCallback)
        {
            ManualCutCallback = manualCutCallback;
        }

        /// <summary>
        /// Only sets the flag; nothing in this class waits on it.
        /// </summary>
        protected void SuspendPrinting()
        {
            Suspended = true;
        }

        /// <summary>
        /// The flag is cleared before ContinueEvent fires, so handlers already see Suspended as
        /// false.
        /// </summary>
        protected void ContinuePrinting()
        {
            Suspended = false;
            ContinueEvent?.Invoke(this, null);
        }

        /// <summary>
        /// Only raises CancelEvent; it sends no command to the printer.
        /// </summary>
        public void CancelPrinting()
        {
            CancelEvent?.Invoke(this, null);
        }

        public AbstractBitmap MergeBitmaps(AbstractBitmap[] bitmaps)
        {
            return DataTransferHelper.MergeBitmaps(bitmaps);
        }

        public AbstractBitmap HorizontalMirror(AbstractBitmap bitmap)
        {
            return DataTransferHelper.HorizontalMirror(bitmap);
        }

        /// <summary>
        /// Two-part values are read low then high with PI and combined as high times 256 plus low,
        /// so replies 44 and 1 give 300. HPT_STARTPOS reads one value, and any other enum value
        /// sends nothing and returns -1. If the high reply is missing but the low one arrived, the
        /// low value alone is returned.
        /// </summary>
        public async Task<int> GetMaterialInfoAsync(MaterialInfoEnum materialInfoEnum)
        {
            LanroTorResponse response1 = null;
            LanroTorResponse response2 = null;

            int res = -1;
            switch (materialInfoEnum)
            {
                case MaterialInfoEnum.DIECUT_START_POS_ADDR:
                    response1 = await ParameterizedCommandBuilder
                        .PICommandBuilder(materialInfoEnum, "0100").ExecuteAsync(_connectionModule);
                    response2 = await ParameterizedCommandBuilder
                        .PICommandBuilder(materialInfoEnum, "0101").ExecuteAsync(_connectionModule);
                    break;
                case MaterialInfoEnum.DIECUT_LABEL_CUTPOS_ADDR:
                    response1 = await ParameterizedCommandBuilder
                        .PICommandBuilder(materialInfoEnum, "0090").ExecuteAsync(_connectionModule);
                    response2 = await ParameterizedCommandBuilder
                        .PICommandBuilder(materialInfoEnum, "0091").ExecuteAsync(_connectionModule);
                    break;
                case MaterialInfoEnum.HPT_STARTPOS:
                    response1 = await ParameterizedCommandBuilder
                        .PICommandBuilder(materialInfoEnum, "0049").ExecuteAsync(_connectionModule);
                    break;
            }

            // A parse failure is logged and leaves the result at -1.
            try
            {
                if (response2 != null && response1 != null)
                {
                    int high = int.Parse(response2.PIResponseParse().Info);
                    int low = int.Parse(response1.PIResponseParse().Info);
                    res = high * 256 + low;
                }
                else if (response1 != null)
                {
                    res = int.Parse(response1.PIResponseParse().Info);
                }
            }
            catch (Exception e)
            {
                PLog.VT("Error in GetMaterialInfo, " + e.Message + "," + e.StackTrace);
            }

            PLog.VT("GetMaterialInfo, res = " + res);
            return res;
        }

        /// <summary>
        /// Starts from Invalid and -1 and fills in values only on success. Consecutive material
        /// reports the DS length, and any other type reports the DT label count. A consecutive roll
        /// whose DS gets no reply returns Invalid.
        /// </summary>
        public async Task<MaterialLeftStruct> GetMaterialRemainingStateAsync()
        {
            MaterialLeftStruct materialLeft;
            materialLeft.MaterialType = MaterialTypeEnum.Invalid;
            materialLeft.MaterialLeft = -1;

            LanroTorResponse r = await new GeneralCommand("DT").ExecuteAsync(ConnectionModule);
            if (r != null)
            {
                DTResponse dTResponse = r.DTResponseParse();
                MaterialTypeEnum type = dTResponse.LabelType;
                if (type == MaterialTypeEnum.Consecutive)
                {
                    LanroTorResponse res = await new GeneralCommand("DS").ExecuteAsync(ConnectionModule);
                    if (res != null)
                    {
                        DSResponse dSResponse = res.DSResponseParse();
                        materialLeft.MaterialType = MaterialTypeEnum.Consecutive;
                        materialLeft.MaterialLeft = dSResponse.Length;
                    }
                }
                else
                {
                    materialLeft.MaterialType = dTResponse.LabelType;
                    materialLeft.MaterialLeft = dTResponse.TotalLabel;
                }
            }

            return materialLeft;
        }

        public async Task<string> GetMaterialArticleNumberAsync()
        {
            LanroTorResponse response = await new GeneralCommand("GA").ExecuteAsync(_connectionModule);
            return response?.GAResponseParse().ArticleNumber;
        }

        public async Task<bool> SetSensorCalibrationValueAsync(int calibrationValue)
        {
            // Values above 99 are refused without sending anything. GetSensorCalibrationValueAsync
            // reads the value back through GO.
            if (calibrationValue > 99)
            {
                PLog.VT("The maximum calibrationValue value exceeds 99.");
                return false;
            }

            LanroTorResponse response =
                await ParameterizedCommandBuilder.DOCommandBuilder(calibrationValue).ExecuteAsync(_connectionModule);
            return response != null;
        }

        /// <summary>
        /// Returns -1 when no reply arrives or the value does not parse as an int.
        /// </summary>
        public async Task<int> GetSensorCalibrationValueAsync()
        {
            LanroTorResponse response = await new GeneralCommand("GO").ExecuteAsync(_connectionModule);
            if (response == null)
            {
                return -1;
            }

            GOResponse goParse = response.GOResponseParse();
            bool result = int.TryParse(goParse.OptocouplerCalibrationValue, out int calibrationValue);
            return result ? calibrationValue : -1;
        }
    }
}
