/*
 * xUnit tests that drive one shared proxy through each branch of its dispatch: typed enumerations
 * at several levels, Try wrappers, raw pass-through calls, opening and deleting printers, change
 * notifications, port monitor calls and a raw print job. Most tests gather several results into a
 * tuple so that one Equal checks them together.
 */
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Com.Lorvelio.Win32Api.Definitions.WinSpool;
using Com.Lorvelio.Win32Api.Handles;
using Com.Lorvelio.Win32Api.Libraries;
using Xunit;
using static Xunit.Assert;

namespace Com.Lorvelio.Win32Api.Tests {
    public class WinSpoolTests {
        private static readonly IWinSpool Spool = WinSpool.Create();

        /// <summary>
        /// Writes a fixture of pipe-separated printer, port and driver records before the class is
        /// first used. The names, ports and fields asserted below match these lines.
        /// </summary>
        static WinSpoolTests() {
            File.WriteAllText("spooler.txt", "printer|P1|LPT1:|D1|c|hall\nprinter|P2|FILE:\nprinter|Old\n"
                + "port|LPT1:|L\nport|FILE:\ndriver|D1|x64|a|b|c|d|m|RAW\ndriver|D2\n");
        }

        [Fact]
        public void ListsPrinters() {
            // TryEnumPrinters4 goes through the Try branch to the typed form at level 4. The other
            // calls read levels 1, 2 and 5 of the same records.
            Equal((true, "P2", "c", "hall", "FILE:"), (Spool.TryEnumPrinters4(0, out var printers), printers[1].PrinterName,
                Spool.EnumPrinters1(0)[0].Comment, Spool.EnumPrinters2(0)[0].Location, Spool.EnumPrinters5(0)[1].PortName));
            // Calls the raw form directly with an 8-byte buffer and expects false, with last error
            // 122 read from the P/Invoke last-error slot.
            Equal((false, 122), (Spool.EnumPrinters(0, null, 1, new(8), 8, out _, out _), Marshal.GetLastPInvokeError()));
        }

        [Fact]
        public void GetsPrinter() {
            // TryGetPrinter2 succeeds for the fixture printer P1 and returns false for the unknown
            // name X.
            Equal((true, "LPT1:", false),
                (Spool.TryGetPrinter2("P1", out var printer), printer.PortName, Spool.TryGetPrinter2("X", out printer)));
        }

        [Fact]
        public void ListsPorts() {
            // names[1] is FILE:, taken from the second port record.
            Equal((true, "FILE:", "L"), (Spool.TryEnumPorts(out string[] names), names[1], Spool.EnumPorts()[0].MonitorName));
        }

        [Fact]
        public void ListsDrivers() {
            var drivers = Spool.EnumPrinterDrivers8();
            // Level 5 still exposes the DriverInfo2 fields through inheritance, and level 8
            // reaches DefaultDataType from DriverInfo3.
            Equal(("c", "x64", "RAW", "D2"),
                (Spool.EnumPrinterDrivers5()[0].ConfigFile, drivers[0].Environment, drivers[0].DefaultDataType, drivers[1].Name));
        }

        [Fact]
        public void FindsDriverDirectory() {
            True(Spool.TryGetPrinterDriverDirectory(out var path) && path == "./drivers");
        }

        [Fact]
        public void OpensPrinters() {
            var defaults = new PrinterDefaults();
            var options = new PrinterOptions();
            // The ref defaults and options reach the OpenPrinter branch as one-element arrays.
            True(Spool.OpenPrinter2("P1", out var printer, ref defaults, ref options) && !printer.IsInvalid);
            False(Spool.OpenPrinter("X", out _, ref defaults));
            // The throwing overload carries the native error code, which the test expects to be
            // 1801 for an unknown printer.
            Equal(1801, Throws<Win32Exception>(() => Spool.OpenPrinter2("X")).NativeErrorCode);
        }

        [Fact]
        public void DeletesPrinter() {
            True(Spool.DeletePrinter(Spool.OpenPrinter("Old")));
        }

        [Fact]
        public void NotifiesChanges() {
            using var printer = Spool.OpenPrinter("P2");
            // The filter is the Job group mask, so the AddJob change caused by StartDocPrinter is
            // reported with info.Version 2.
            using var change = Spool.FindFirstPrinterChangeNotification(printer, PrinterChange.Job, 0, null);
            Spool.StartDocPrinter(printer, "doc");
            Equal((true, PrinterChange.AddJob, 2u),
                (Spool.FindNextPrinterChangeNotification(change, out var changed, new(), out var info), changed, info.Version));
        }

        [Fact]
        public void TalksToPortMonitor() {
            using var xcv = Spool.OpenPrinter(",XcvMonitor Local Port");
            Spool.XcvInt32(xcv, "AddPort", "COM7:");
            Equal((1, 0), (Spool.XcvInt32(xcv, "PortExists", "COM7:"), Spool.XcvInt32(xcv, "PortExists", "X")));
            // Adding COM7: a second time fails, so the Try form returns false instead of throwing.
            False(Spool.TryXcvInt32(xcv, "AddPort", "COM7:", out _));
            Equal("localui.dll", Spool.XcvString(xcv, "MonitorUI"));
        }

        [Fact]
        public void WritesRawJob() {
            using var printer = Spool.OpenPrinter("P1");
            using var data = new MemoryHandle(2);
            // A little-endian write stores 0x41 and then 0x42, which the job file reads back as
            // AB.
            Marshal.WriteInt16(data.DangerousGetHandle(), 0x4241);
            var job = Spool.StartDocPrinter(printer, "doc");
            // Uses & rather than && so all four calls run even if one returns false.
            True(Spool.StartPagePrinter(printer) & Spool.WritePrinter(printer, data, 2, out _)
                & Spool.EndPagePrinter(printer) & Spool.EndDocPrinter(printer));
            Equal("AB", File.ReadAllText($"P1-{job}.prn"));
        }
    }
}
