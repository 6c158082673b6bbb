/*
 * Declares the spooler operations a caller can use without calling winspool directly. These cover
 * listing printers, ports and drivers at a chosen info level, opening and deleting printers, and
 * locating the driver directory. They also cover waiting on printer change notifications,
 * exchanging data with port monitors and writing raw jobs. Most operations come in three shapes: a
 * raw form that takes a MemoryHandle and byte counts and reports needed and returned sizes, a form
 * that returns a typed array, and a Try form that returns success as a bool and hands the result
 * through an out parameter. Handles from OpenPrinter or OpenPrinter2 feed the delete,
 * notification, Xcv and job methods.
 */
using System.Text;
using Com.Lorvelio.Win32Api.Handles;
using Com.Lorvelio.Win32Api.Definitions.WinSpool;

namespace Com.Lorvelio.Win32Api.Libraries {
    public interface IWinSpool {
        /// <summary>
        /// In the Win32 API the handle must have been opened with rights that allow deletion. The
        /// printer is removed only once every open handle to it is closed.
        /// </summary>
        bool DeletePrinter(SpoolerHandle printerHandle);
        bool TryGetPrinter2(string printerName, out PrinterInfo2Managed printerInfo);
        string[] EnumPortNames();
        string[] EnumPortNames(string serverName);
        PortInfo2[] EnumPorts();
        PortInfo2[] EnumPorts(string serverName);
        /// <summary>
        /// Mirrors the Win32 two-call pattern: a call with a buffer smaller than the data fails and
        /// sets needed to the byte count required, and the caller then passes a buffer of that size
        /// again. Afterwards returned holds the number of entries written. needed and returned are
        /// ref here, so they must be initialized before the call, unlike the out counts of
        /// EnumPrinters.
        /// </summary>
        bool EnumPorts(
            string serverName,
            uint level,
            MemoryHandle ports,
            uint size,
            ref uint needed,
            ref uint returned
        );
        /// <summary>
        /// level picks the DRIVER_INFO layout (1, 2, 3, 5, 6 or 8) that the typed
        /// EnumPrinterDrivers overloads below return. bufsize, needed and returned follow the same
        /// two-call sizing as EnumPorts.
        /// </summary>
        bool EnumPrinterDrivers(
            string serverName,
            string environment,
            uint level,
            MemoryHandle buffer,
            uint bufsize,
            ref uint needed,
            ref uint returned
        );
        DriverInfo1[] EnumPrinterDrivers1();
        DriverInfo1[] EnumPrinterDrivers1(
            string serverName,
            string environment
        );
        DriverInfo2[] EnumPrinterDrivers2();
        DriverInfo2[] EnumPrinterDrivers2(
            string serverName,
            string environment
        );
        DriverInfo3[] EnumPrinterDrivers3();
        DriverInfo3[] EnumPrinterDrivers3(
            string serverName,
            string environment
        );
        DriverInfo5[] EnumPrinterDrivers5();
        DriverInfo5[] EnumPrinterDrivers5(
            string serverName,
            string environment
        );
        DriverInfo6[] EnumPrinterDrivers6();
        DriverInfo6[] EnumPrinterDrivers6(
            string serverName,
            string environment
        );
        DriverInfo8[] EnumPrinterDrivers8();
        DriverInfo8[] EnumPrinterDrivers8(
            string serverName,
            string environment
        );
        /// <summary>
        /// flags selects which printers are listed, such as local or connected ones, and name
        /// narrows the search to a server or domain when the flags call for it. level 1, 2, 4 or 5
        /// matches the EnumPrinters1, 2, 4 and 5 overloads below.
        /// </summary>
        bool EnumPrinters(
            PrinterEnum flags,
            string name,
            uint level,
            MemoryHandle buffer,
            uint size,
            out uint needed,
            out uint returned
        );
        PrinterInfo1[] EnumPrinters1(PrinterEnum flags);
        PrinterInfo1[] EnumPrinters1(PrinterEnum flags, string name);
        PrinterInfo2Managed[] EnumPrinters2(PrinterEnum flags);
        PrinterInfo2Managed[] EnumPrinters2(PrinterEnum flags, string name);
        PrinterInfo4[] EnumPrinters4(PrinterEnum flags);
        PrinterInfo5[] EnumPrinters5(PrinterEnum flags);
        PrinterInfo5[] EnumPrinters5(PrinterEnum flags, string name);
        /// <summary>
        /// Returns a waitable handle. filter and options choose which changes signal it, and
        /// printerNotifyOptions requests field-level detail about each change.
        /// </summary>
        FindPrinterChangeHandle FindFirstPrinterChangeNotification(
            SpoolerHandle spoolerHandle,
            PrinterChange filter,
            PrinterNotify options,
            PrinterNotifyOptions printerNotifyOptions
        );
        /// <summary>
        /// Called after the handle from FindFirstPrinterChangeNotification is signaled, and change
        /// receives the flags describing what happened. In the Win32 API this call also resets the
        /// handle, so the next wait blocks until a new change arrives.
        /// </summary>
        bool FindNextPrinterChangeNotification(
            FindPrinterChangeHandle handle,
            out PrinterChange change,
            PrinterNotifyOptions printerNotifyOptions,
            out PrinterNotifyInfo printerNotifyInfo
        );
        string GetPrinterDriverDirectory();
        /// <summary>
        /// In the Win32 API level must be 1, and bufferSize and receivedBytes count bytes, not
        /// characters. When the buffer is too small the call fails and receivedBytes holds the size
        /// needed.
        /// </summary>
        bool GetPrinterDriverDirectory(
            string serverName,
            string environment,
            int level,
            StringBuilder pathBuilder,
            int bufferSize,
            ref int receivedBytes
        );
        string GetPrinterDriverDirectory(string serverName, string environment);
        SpoolerHandle OpenPrinter(string printerName);
        SpoolerHandle OpenPrinter(
            string printerName,
            ref PrinterDefaults printerDefaults
        );
        /// <summary>
        /// These bool forms report success and deliver the handle through out, while the forms
        /// above return the handle itself.
        /// </summary>
        bool OpenPrinter(
            string printerName,
            out SpoolerHandle printerHandle
        );
        bool OpenPrinter(
            string printerName,
            out SpoolerHandle printerHandle,
            ref PrinterDefaults printerDefaults
        );
        SpoolerHandle OpenPrinter2(string printerName);
        SpoolerHandle OpenPrinter2(
            string printerName,
            ref PrinterDefaults printerDefaults
        );
        /// <summary>
        /// PrinterOptions carries the extra open flags that OpenPrinter2 accepts and OpenPrinter
        /// does not.
        /// </summary>
        SpoolerHandle OpenPrinter2(
            string printerName,
            ref PrinterOptions printerOptions
        );
        SpoolerHandle OpenPrinter2(
            string printerName,
            ref PrinterDefaults printerDefaults,
            ref PrinterOptions printerOptions
        );
        bool OpenPrinter2(
            string printerName,
            out SpoolerHandle printerHandle
        );
        bool OpenPrinter2(
            string printerName,
            out SpoolerHandle printerHandle,
            ref PrinterDefaults printerDefaults
        );
        bool OpenPrinter2(
            string printerName,
            out SpoolerHandle printerHandle,
            ref PrinterOptions printerOptions
        );
        bool OpenPrinter2(
            string printerName,
            out SpoolerHandle printerHandle,
            ref PrinterDefaults printerDefaults,
            ref PrinterOptions printerOptions
        );
        bool TryEnumPorts(out string[] portNames);
        bool TryEnumPorts(out PortInfo2[] ports);
        bool TryEnumPorts(string serverName, out string[] portNames);
        bool TryEnumPorts(string serverName, out PortInfo2[] ports);
        bool TryGetPrinterDriverDirectory(out string path);
        bool TryGetPrinterDriverDirectory(
            string serverName,
            string environment,
            out string path
        );
        bool TryEnumPrinterDrivers1(out DriverInfo1[] drivers);
        bool TryEnumPrinterDrivers1(
            string serverName,
            string environment,
            out DriverInfo1[] drivers
        );
        bool TryEnumPrinterDrivers2(out DriverInfo2[] drivers);
        bool TryEnumPrinterDrivers2(
            string serverName,
            string environment,
            out DriverInfo2[] drivers
        );
        bool TryEnumPrinterDrivers3(out DriverInfo3[] drivers);
        bool TryEnumPrinterDrivers3(
            string serverName,
            string environment,
            out DriverInfo3[] drivers
        );
        bool TryEnumPrinterDrivers5(out DriverInfo5[] drivers);
        bool TryEnumPrinterDrivers5(
            string serverName,
            string environment,
            out DriverInfo5[] drivers
        );
        bool TryEnumPrinterDrivers6(out DriverInfo6[] drivers);
        bool TryEnumPrinterDrivers6(
            string serverName,
            string environment,
            out DriverInfo6[] drivers
        );
        bool TryEnumPrinterDrivers8(out DriverInfo8[] drivers);
        bool TryEnumPrinterDrivers8(
            string serverName,
            string environment,
            out DriverInfo8[] drivers
        );
        bool TryEnumPrinters1(PrinterEnum flags, out PrinterInfo1[] printers);
        bool TryEnumPrinters1(
            PrinterEnum flags,
            string name,
            out PrinterInfo1[] printers
        );
        bool TryEnumPrinters2(
            PrinterEnum flags,
            out PrinterInfo2Managed[] printers
        );
        bool TryEnumPrinters2(
            PrinterEnum flags,
            string name,
            out PrinterInfo2Managed[] printers
        );
        bool TryEnumPrinters4(
            PrinterEnum flags,
            out PrinterInfo4[] printers
        );
        bool TryEnumPrinters5(
            PrinterEnum flags,
            out PrinterInfo5[] printers
        );
        bool TryEnumPrinters5(
            PrinterEnum flags,
            string name,
            out PrinterInfo5[] printers
        );
        /// <summary>
        /// xcv must be a handle opened on a port monitor or port through the Xcv form of the
        /// printer name. command names the monitor operation, and result receives its reply read as
        /// a 32-bit integer.
        /// </summary>
        bool TryXcvInt32(
            SpoolerHandle xcv,
            string command,
            out int result
        );
        bool TryXcvInt32(
            SpoolerHandle xcv,
            string command,
            string message,
            out int result
        );
        bool TryXcvString(
            SpoolerHandle xcv,
            string command,
            out string result
        );
        /// <summary>
        /// Whether the call succeeded and what the monitor answered are separate results. The bool
        /// reports whether the data reached the monitor, while status receives the monitor's own
        /// Win32 error code. needed reports the output bytes required when outputSize is too small.
        /// </summary>
        bool XcvData(
            SpoolerHandle hXcv,
            string dataname,
            MemoryHandle inputData,
            uint inputSize,
            MemoryHandle outputData,
            uint outputSize,
            out uint needed,
            out uint status
        );
        int XcvInt32(SpoolerHandle xcv, string command);
        int XcvInt32(SpoolerHandle xcv, string command, string message);
        string XcvString(SpoolerHandle xcv, string command);
        /// <summary>
        /// In the Win32 API this returns the new job identifier, or zero on failure. A raw job runs
        /// in the order StartDocPrinter, StartPagePrinter, one or more WritePrinter calls,
        /// EndPagePrinter, then EndDocPrinter, and without EndDocPrinter the job is never closed
        /// for printing.
        /// </summary>
        int StartDocPrinter(
            SpoolerHandle handle,
            string documentName
        );
        bool EndDocPrinter(
            SpoolerHandle handle
        );
        bool StartPagePrinter(
            SpoolerHandle handle
        );
        bool EndPagePrinter(
            SpoolerHandle handle
        );
        /// <summary>
        /// written can be less than count, so a caller sending a large buffer repeats the call with
        /// the remaining bytes. For example, count 8192 with written 4096 leaves 4096 bytes still
        /// to send.
        /// </summary>
        bool WritePrinter(
            SpoolerHandle handle,
            MemoryHandle buffer,
            int count,
            out int written
        );
    }
}
