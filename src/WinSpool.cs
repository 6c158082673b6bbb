/*
 * Implements IWinSpool by rule, once for each shape. A raw form matching a Native declaration by name
 * (with or without W) and parameter types is passed through. A Try form calls the member it names,
 * false on Win32Exception. A typed form calls the raw form at the level that ends its name (ports at
 * 2), for the size and then to fill the buffer. The rest is spelled out.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Com.Lorvelio.Win32Api.Definitions.WinSpool;
using Com.Lorvelio.Win32Api.Handles;

namespace Com.Lorvelio.Win32Api.Libraries {
    /// <summary>
    /// Every IWinSpool member is answered by Invoke. The branches are tried in order and each
    /// returns or throws, so a name matched by an earlier rule never reaches a later one.
    /// </summary>
    public class WinSpool : DispatchProxy {
        public static IWinSpool Create() {
            return Create<IWinSpool, WinSpool>();
        }

        protected override object Invoke(MethodInfo method, object[] args) {
            var name = method.Name;
            var types = Array.ConvertAll(method.GetParameters(), p => p.ParameterType);
            // The W variant is tried first, and parameter types must match exactly. EnumPrinters
            // with its seven arguments reaches EnumPrintersW, while EnumPrinters2(flags) finds
            // nothing here. Values that the native call writes into args for out and ref
            // parameters flow back to the caller through the proxy.
            var raw = typeof(Native).GetMethod(name + "W", types) ?? typeof(Native).GetMethod(name, types);
            if (raw != null) {
                return raw.Invoke(null, args);
            }
            if (name.StartsWith("Try")) {
                // The trailing out parameter is dropped from the signature to find the member to
                // call. A string[] out maps to EnumPortNames, so TryEnumPorts(out string[]) yields
                // names rather than PortInfo2 entries.
                var target = types[^1] == typeof(string[]).MakeByRefType() ? "EnumPortNames" : name[3..];
                var call = typeof(IWinSpool).GetMethod(target, types[..^1]);
                try {
                    // Invoke is called directly, so the found member is resolved by these same
                    // rules. With no matching member, the printer is looked up by name among local
                    // and connected printers at level 2. A miss shows up as a default entry with a
                    // null PrinterName and raises error 1801.
                    args[^1] = call != null ? Invoke(call, args[..^1])
                        : ((IWinSpool)this).EnumPrinters2(PrinterEnum.Local | PrinterEnum.Connections)
                            .FirstOrDefault(p => p.PrinterName == (string)args[0]) is { PrinterName: not null } found ? found : throw new Win32Exception(1801);
                    return true;
                } catch (Win32Exception) {
                    // A one-element array of the out type yields that type's default value: null
                    // for arrays and strings, or a zeroed struct.
                    args[^1] = Array.CreateInstance(types[^1].GetElementType(), 1).GetValue(0);
                    return false;
                }
            }
            // Trailing level digits are stripped to find the native enumerator, so
            // EnumPrinterDrivers8 becomes EnumPrinterDriversW.
            var native = typeof(Native).GetMethod(name.TrimEnd('1', '2', '3', '4', '5', '6', '8') + "W");
            if (native != null && method.ReturnType.IsArray) {
                // Caller arguments fill the leading slots and any left over stay null, so
                // EnumPrinterDrivers8() passes a null server and environment. The last five slots
                // are level, buffer, size, needed and returned.
                var nativeArgs = new object[native.GetParameters().Length];
                args.CopyTo(nativeArgs, 0);
                // The level is the final digit of the name; a name without one, such as EnumPorts,
                // uses level 2.
                nativeArgs[^5] = char.IsDigit(name[^1]) ? (uint)(name[^1] - '0') : 2u;
                nativeArgs[^4] = new MemoryHandle(0);
                nativeArgs[^3] = nativeArgs[^2] = nativeArgs[^1] = 0u;
                // This first call gets an empty, zero-size buffer. Its result is ignored and only
                // the needed byte count in nativeArgs[^2] is used.
                native.Invoke(null, nativeArgs);
                // A boxed uint unboxes only as uint, hence the cast to uint before int.
                using var buffer = new MemoryHandle((int)(uint)nativeArgs[^2]);
                nativeArgs[^4] = buffer;
                nativeArgs[^3] = nativeArgs[^2];
                if (!(bool)native.Invoke(null, nativeArgs)) {
                    throw new Win32Exception();
                }
                var type = method.ReturnType.GetElementType();
                // Entries sit back to back from the buffer start, so entry i is read at i times
                // the marshaled size: 0, 32 and 64 for three PrinterInfo1 entries on 64-bit.
                // Strings are copied into managed objects before the buffer is freed on return.
                var entries = Array.CreateInstance(type, (int)(uint)nativeArgs[^1]);
                for (var i = 0; i < entries.Length; i++) {
                    entries.SetValue(Marshal.PtrToStructure(buffer.DangerousGetHandle() + i * Marshal.SizeOf(type), type), i);
                }
                return entries;
            }
            if (name.StartsWith("OpenPrinter")) {
                // A ref PrinterDefaults or PrinterOptions argument is passed on as a one-element
                // array; without one, the native call gets null.
                var defaults = args.OfType<PrinterDefaults>().ToArray() is [_] givenDefaults ? givenDefaults : null;
                var options = args.OfType<PrinterOptions>().ToArray() is [_] givenOptions ? givenOptions : null;
                SpoolerHandle handle;
                var opened = name == "OpenPrinter"
                    ? Native.OpenPrinterW((string)args[0], out handle, defaults)
                    : Native.OpenPrinter2W((string)args[0], out handle, defaults, options);
                // The bool-returning overloads report failure through the result and return the
                // handle through args[1]. The other overloads return the handle or throw with the
                // last error.
                if (method.ReturnType == typeof(bool)) {
                    args[1] = handle;
                    return opened;
                }
                return opened ? handle : throw new Win32Exception();
            }
            if (name == "EnumPortNames") {
                // Reuses the typed enumeration at level 2 with the same parameters and keeps only
                // the port names.
                var ports = (PortInfo2[])Invoke(typeof(IWinSpool).GetMethod("EnumPorts", types), args);
                return Array.ConvertAll(ports, p => p.PortName);
            }
            if (name == "GetPrinterDriverDirectory") {
                // Server and environment are optional, and missing ones are passed as null.
                var server = (string)args.ElementAtOrDefault(0);
                var environment = (string)args.ElementAtOrDefault(1);
                var receivedBytes = 0;
                // The size probe reports bytes, and UTF-16 needs two per character: 20 bytes for
                // ./drivers plus its terminator give a capacity of 10.
                Native.GetPrinterDriverDirectoryW(server, environment, 1, null, 0, ref receivedBytes);
                var path = new StringBuilder(receivedBytes / 2);
                if (!Native.GetPrinterDriverDirectoryW(server, environment, 1, path, receivedBytes, ref receivedBytes)) {
                    throw new Win32Exception();
                }
                return path.ToString();
            }
            if (name == "FindNextPrinterChangeNotification") {
                var found = Native.FindNextPrinterChangeNotification(
                    (FindPrinterChangeHandle)args[0], out var change, (PrinterNotifyOptions)args[2], out var info);
                args[1] = change;
                // A zero notify pointer makes PtrToStructure return null, which is replaced by a
                // zeroed PrinterNotifyInfo. The native block is released after the copy.
                args[3] = Marshal.PtrToStructure(info, typeof(PrinterNotifyInfo)) ?? new PrinterNotifyInfo();
                Native.FreePrinterNotifyInfo(info);
                return found;
            }
            if (name == "StartDocPrinter") {
                // A string array marshals as consecutive string pointers, matching the level 1
                // document info: the document name, no output file and the RAW data type. The
                // result is the job id.
                return Native.StartDocPrinterW((SpoolerHandle)args[0], 1, [(string)args[1], null, "RAW"]);
            }
            // The names left at this point are the port monitor calls XcvInt32 and XcvString,
            // whose first argument is a handle opened on an Xcv name.
            var xcv = (SpoolerHandle)args[0];
            // The optional third argument is sent as a NUL-terminated UTF-16 string: COM7: becomes
            // 12 bytes, and a missing argument becomes just the 2-byte terminator.
            var bytes = Encoding.Unicode.GetBytes(args.ElementAtOrDefault(2) + "\0");
            using var input = new MemoryHandle(bytes.Length);
            Marshal.Copy(bytes, 0, input.DangerousGetHandle(), bytes.Length);
            // XcvInt32 expects four output bytes, while XcvString first probes with an empty
            // buffer to learn how many it needs.
            uint needed = 4, status;
            if (name == "XcvString") {
                Native.XcvDataW(xcv, (string)args[1], input, (uint)bytes.Length, new MemoryHandle(0), 0, out needed, out status);
            }
            using var output = new MemoryHandle((int)needed);
            var sent = Native.XcvDataW(xcv, (string)args[1], input, (uint)bytes.Length, output, needed, out needed, out status);
            // A false return means the call itself failed and carries the last error; a nonzero
            // status is the monitor's own error code.
            if (!sent || status != 0) {
                throw sent ? new Win32Exception((int)status) : new Win32Exception();
            }
            return name == "XcvString"
                ? Marshal.PtrToStringUni(output.DangerousGetHandle())
                : Marshal.ReadInt32(output.DangerousGetHandle());
        }

        private static class Native {
            private const string Library = "winspool.drv";

            [DllImport(Library, SetLastError = true)]
            public static extern bool DeletePrinter(SpoolerHandle printer);

            [DllImport(Library, SetLastError = true)]
            public static extern bool EnumPortsW(string server, uint level, MemoryHandle buffer, uint size, ref uint needed, ref uint returned);

            [DllImport(Library, SetLastError = true)]
            public static extern bool EnumPrinterDriversW(string server, string environment, uint level, MemoryHandle buffer, uint size, ref uint needed, ref uint returned);

            [DllImport(Library, SetLastError = true)]
            public static extern bool EnumPrintersW(PrinterEnum flags, string name, uint level, MemoryHandle buffer, uint size, out uint needed, out uint returned);

            [DllImport(Library, SetLastError = true)]
            public static extern FindPrinterChangeHandle FindFirstPrinterChangeNotification(SpoolerHandle printer, PrinterChange filter, PrinterNotify options, PrinterNotifyOptions notifyOptions);

            [DllImport(Library, SetLastError = true)]
            public static extern bool FindNextPrinterChangeNotification(FindPrinterChangeHandle change, out PrinterChange changed, PrinterNotifyOptions notifyOptions, out IntPtr notifyInfo);

            [DllImport(Library)]
            public static extern bool FreePrinterNotifyInfo(IntPtr notifyInfo);

            [DllImport(Library, SetLastError = true)]
            public static extern bool GetPrinterDriverDirectoryW(string server, string environment, int level, StringBuilder path, int size, ref int needed);

            [DllImport(Library, SetLastError = true)]
            public static extern bool OpenPrinterW(string name, out SpoolerHandle printer, PrinterDefaults[] defaults);

            [DllImport(Library, SetLastError = true)]
            public static extern bool OpenPrinter2W(string name, out SpoolerHandle printer, PrinterDefaults[] defaults, PrinterOptions[] options);

            [DllImport(Library, SetLastError = true)]
            public static extern bool XcvDataW(SpoolerHandle xcv, string data, MemoryHandle input, uint inputSize, MemoryHandle output, uint outputSize, out uint needed, out uint status);

            [DllImport(Library, SetLastError = true)]
            public static extern int StartDocPrinterW(SpoolerHandle printer, int level, string[] docInfo);

            [DllImport(Library, SetLastError = true)]
            public static extern bool StartPagePrinter(SpoolerHandle printer);

            [DllImport(Library, SetLastError = true)]
            public static extern bool WritePrinter(SpoolerHandle printer, MemoryHandle buffer, int count, out int written);

            [DllImport(Library, SetLastError = true)]
            public static extern bool EndPagePrinter(SpoolerHandle printer);

            [DllImport(Library, SetLastError = true)]
            public static extern bool EndDocPrinter(SpoolerHandle printer);
        }
    }
}
