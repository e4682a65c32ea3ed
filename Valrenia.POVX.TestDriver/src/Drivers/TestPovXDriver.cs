/*
 * Builds a fake printer for each DummyResult found during discovery and seeds its debug status
 * with values computed from two integers named min and sec. InitHandlers registers a lambda with
 * the discovery callback. That lambda passes each result to BuildPrinter and reports the printer
 * it returns as detected. Which status entries get values depends on substrings in the result's
 * StatusLogicId.
 */
using System;
using Valrenia.POVX.Discovery;
using Valrenia.POVX.Drivers;
using Valrenia.POVX.Printers;
using Valrenia.POVX.Printers.Status;

namespace Valrenia.POVX.TestDriver.Drivers {
  public class TestPovXDriver : IDriver {
    private readonly System.Threading.SynchronizationContext syncContext;

    public TestPovXDriver(System.Threading.SynchronizationContext syncContext) {
      // A null argument falls back to the calling thread's current context, which may itself be
      // null.
      this.syncContext = syncContext ?? System.Threading.SynchronizationContext.Current;
    }

    public void InitHandlers(IDiscoveryManagerCallback callback) {
      // The lambda reports every DummyResult as a detected printer and never rejects one.
      callback.AddHandler(new DelegateHandler<DummyResult>(r => {
        return HandlerResult<DummyResult>.PrinterDetected(BuildPrinter(r));
      }));
    }

    private Printers.TestPrinter BuildPrinter(DummyResult r) {
      // The name takes the first two characters of Address, so "AB12" gives "TestPrinter AB". An
      // address shorter than two characters throws here, while a null one yields just "TestPrinter
      // ".
      Printers.TestPrinter res = new Printers.TestPrinter("TestPrinter " + r.Address?.Substring(0, 2), r.Address, syncContext, null);
      res.SetManualCutter(r.ManualCutter);

      // Without a StatusLogicId the printer keeps its unseeded debug status.
      if (r.StatusLogicId != null) {
        // Flags are matched as substrings, so one id can enable several behaviours at once.
        bool staticBattery = r.StatusLogicId.Contains("static_battery");
        var status = res.GetDebugStatus();

        status.SetTimeConditionalValue(
          "power.battery_percentage",
          (min, sec) => {
            // If sec runs from 0 to 59, the value climbs 20 to 79 on even minutes and falls 80 to
            // 21 on odd ones. For example, sec 10 gives 30 or 70.
            int newValue = (min % 2 == 0) ? (20 + sec) : (80 - sec);
            return new StatusValue<decimal?>(staticBattery ? 99 : newValue);
          },
          true);

        status.SetTimeConditionalValue(
          "power.power_connected",
          (min, sec) => {
            // Connected on even minutes, the same minutes in which the battery value climbs.
            bool newValue = (min % 2 == 0);
            return new StatusValue<bool?>(newValue);
          },
          true);

        status.SetTimeConditionalValue(
          "materials.povx_material.order_number",
          (min, sec) => {
              return new StatusValue<string>("1116131");
          },
          true);

        status.SetTimeConditionalValue(
          "materials.povx_material.material_left",
          (min, sec) => {
              return new StatusValue<int?>(1234);
          },
          true);

        if (r.StatusLogicId.Contains("tray_open_error_every_min")) {
          status.SetTimeConditionalValue(
            "notifications.tray_is_open",
            (min, sec) => {
              // True for the first 15 of each minute's sec values, false afterwards.
              return new StatusValue<bool?>(sec < 15);
            },
            true);
        }

        if (r.StatusLogicId.Contains("scissor_error_every_min")) {
          status.SetTimeConditionalValue(
            "notifications.scissor_error",
            (min, sec) => {
              return new StatusValue<bool?>(sec < 15);
            },
            true);
        }

        if (r.StatusLogicId.Contains("material_error_every_min")) {
          status.SetTimeConditionalValue(
            "notifications.material_error",
            (min, sec) => {
              return new StatusValue<bool?>(sec < 15);
            },
            true);
        }

        if (r.StatusLogicId.Contains("is_busy_every_min")) {
          status.SetTimeConditionalValue(
            "status.is_busy",
            (min, sec) => {
              // Busy while sec is below 30.
              return new StatusValue<bool?>(sec < 30);
            },
            true);
        }

        if (r.StatusLogicId.Contains("switch_battery_types")) {
          status.SetTimeConditionalValue( 
            "power.battery_type", 
            (min, sec) => {
              // sec 0–19 gives NoBattery, 20–39 DryBattery, and anything higher LiBattery. For
              // example, sec 25 gives DryBattery.
              return new StatusValue<string>(sec < 20 ? "NoBattery" : (sec < 40 ? "DryBattery" : "LiBattery"));
            }, 
            true);
        }
      }

      return res;
    }
  }
}
