/*
 * Covers storage in the sqlite file, which the Wait module initializer moves under a fresh
 * temporary HOME. A printer stored by one PrinterManager is restored by a new one and then
 * removed, including its stored row. Printer and per-material settings are found by exact key,
 * overwritten on a second save and deleted per key.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Valrenia.POVX.Storage;
using Valrenia.POVX.Storage.DataProviders;
using Valrenia.POVX.Storage.Model;
using Valrenia.POVX.TestDriver.Printers;
using Xunit;

namespace Valrenia.POVX.Printers.Tests
{
    public class StorageTests
    {
        [Fact]
        public async Task DiscoveredPrinterIsStoredRestoredAndRemoved()
        {
            // Guards that the database lives under the temp folder before clearing anything.
            Assert.StartsWith(Path.GetTempPath(), SqliteNetSession.Instance().DatabaseFilePath);
            // Starts from an empty printer list; the serial test runs keep other tests from
            // refilling it meanwhile.
            new PrinterManager().ClearPrinters(true);

            var discovered = new TestPrinter("TestPrinter A1", "A1:00:00:01");
            // Discovery through a separate manager instance is enough to store the printer.
            new PrinterManager().OnPrinterDiscovered(discovered);

            // A new manager (the next app start) restores the printer under its stored id.
            var manager = new PrinterManager();
            IPrinter restored = null;
            // ??= keeps only the first added printer, even if the event fires again.
            manager.PrinterListChanged += (s, e) => restored ??= e.PrintersAdded.SingleOrDefault();
            // Restoring rebuilds a TestPrinter of the same type, id and address from storage.
            await manager.RestorePrintersFromStorage();
            Assert.IsType<TestPrinter>(restored);
            Assert.Equal(discovered.PrinterId, restored.PrinterId);
            Assert.Equal("A1:00:00:01", restored.Address);
            Assert.Same(restored, manager.FindPrinterByAddress("A1:00:00:01"));

            await manager.RemovePrinter(restored.PrinterId);
            Assert.Null(manager.FindPrinterById(discovered.PrinterId));
            // Removal deletes the stored row too, not just the in-memory entry.
            Assert.Empty(await new PrinterConnectorsStorage().GetPrintersAsync());
        }

        [Fact]
        public async Task PrinterSettingsAreKeptPerExactPrinterAndMaterial()
        {
            var settings = new PrinterSettingsStorage();
            var materials = new PrinterSettingsMatFileStorage();
            Assert.True(await settings.SaveToStorage("A10", new PrinterSettings { OffsetX = 1.5, OffsetY = -2 }));
            // Material settings are keyed by both printer id and material id.
            Assert.True(await materials.SaveToStorage("A10", new PrinterSettingsMatFile { MaterialId = "M10", OffsetX = 3 }));

            // "A1" and "M1" are prefixes of the stored keys, but other rows.
            Assert.Null(await settings.FromStorage("A1"));
            Assert.Null(await materials.FromStorage("A10", "M1"));
            Assert.True(await settings.SaveToStorage("A1", new PrinterSettings { OffsetX = 7 }));
            // A second save under the same key replaces the first, so 8 is read back.
            Assert.True(await settings.SaveToStorage("A1", new PrinterSettings { OffsetX = 8 }));

            Assert.Equal(8, (await settings.FromStorage("A1")).OffsetX);
            var a10 = await settings.FromStorage("A10");
            // The A10 row is untouched by the writes to A1.
            Assert.Equal((1.5, -2.0), (a10.OffsetX, a10.OffsetY));
            Assert.Equal(3, (await materials.FromStorage("A10", "M10")).OffsetX);

            settings.DeleteFromStorage("A1");
            // Deleting all materials for A10 leaves its printer settings alone, as the last check
            // shows.
            materials.DeleteAllMaterialsForPrinter("A10");
            Assert.Null(await settings.FromStorage("A1"));
            Assert.Null(await materials.FromStorage("A10", "M10"));
            Assert.NotNull(await settings.FromStorage("A10"));
        }
    }
}
