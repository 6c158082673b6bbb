/*
 * Managed mirrors of spooler structures and flag sets, laid out field by field so
 * Marshal.PtrToStructure can read them from the buffers that enumeration calls fill, and so they
 * can be passed to native calls. The module-wide Unicode default makes string fields and string
 * parameters marshal as UTF-16 pointers. Structs serve the flat records. The driver records are
 * sequential classes, so each level inherits the fields of the level below and keeps them as a
 * prefix.
 */
using System;
using System.Runtime.InteropServices;

[module: DefaultCharSet(CharSet.Unicode)]

namespace Com.Lorvelio.Win32Api.Definitions.WinSpool {
    /// <summary>
    /// Each string takes one pointer. On 64-bit the uint is padded to 8 bytes and Marshal.SizeOf
    /// gives 32, which is the stride used when reading an array of these.
    /// </summary>
    public struct PrinterInfo1 {
        public uint Flags;
        public string Description, Name, Comment;
    }

    public struct PrinterInfo2Managed {
        public string ServerName, PrinterName, ShareName, PortName, DriverName, Comment, Location;
        public IntPtr DevMode;
        public string SepFile, PrintProcessor, Datatype, Parameters;
        public IntPtr SecurityDescriptor;
        public uint Attributes, Priority, DefaultPriority, StartTime, UntilTime, Status, Jobs, AveragePpm;
    }

    public struct PrinterInfo4 {
        public string PrinterName, ServerName;
        public uint Attributes;
    }

    public struct PrinterInfo5 {
        public string PrinterName, PortName;
        public uint Attributes, DeviceNotSelectedTimeout, TransmissionRetryTimeout;
    }

    public struct PortInfo2 {
        public string PortName, MonitorName, Description;
        public uint PortType, Reserved;
    }

    public struct PrinterDefaults {
        public string Datatype;
        public IntPtr DevMode;
        public uint DesiredAccess;
    }

    public struct PrinterOptions {
        public uint Size, Flags;
    }

    [Flags]
    public enum PrinterEnum : uint {
        Local = 0x2,
        Connections = 0x4,
        Name = 0x8
    }

    public struct DriverInfo1 {
        public string Name;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class DriverInfo2 {
        public uint Version;
        public string Name, Environment, DriverPath, DataFile, ConfigFile;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class DriverInfo3 : DriverInfo2 {
        public string HelpFile, DependentFiles, MonitorName, DefaultDataType;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class DriverInfo5 : DriverInfo2 {
        public uint DriverAttributes, ConfigVersion, DriverVersion;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class DriverInfo6 : DriverInfo3 {
        public string PreviousNames;
        public long DriverDate;
        public ulong DriverVersion;
        public string ManufacturerName, OemUrl, HardwareId, Provider;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class DriverInfo8 : DriverInfo6 {
        public string PrintProcessor, VendorSetup, ColorProfiles, InfPath;
        public uint PrinterDriverAttributes;
        public string CoreDriverDependencies;
        public long MinInboxDriverVersionDate;
        public ulong MinInboxDriverVersion;
    }

    [StructLayout(LayoutKind.Sequential)]
    public class PrinterNotifyOptions {
        /// <summary>
        /// Version starts at 2. Because this is a class, null can be passed when no options are
        /// wanted, as the change-notification test does.
        /// </summary>
        public uint Version = 2, Flags, Count;
        public IntPtr Types;
    }

    public struct PrinterNotifyInfo {
        public uint Version, Flags, Count;
    }

    [Flags]
    public enum PrinterChange : uint {
        AddPrinter = 0x1,
        SetPrinter = 0x2,
        DeletePrinter = 0x4,
        /// <summary>
        /// Composite values cover their group. Printer spans the low byte holding the three printer
        /// bits, Job spans AddJob through WriteJob, and All unions every group mask.
        /// </summary>
        Printer = 0xFF,
        AddJob = 0x100,
        SetJob = 0x200,
        DeleteJob = 0x400,
        WriteJob = 0x800,
        Job = 0xFF00,
        AddPort = 0x100000,
        DeletePort = 0x400000,
        Port = 0x700000,
        AddPrinterDriver = 0x10000000,
        SetPrinterDriver = 0x20000000,
        DeletePrinterDriver = 0x40000000,
        PrinterDriver = 0x70000000,
        All = 0x7777FFFF
    }

    [Flags]
    public enum PrinterNotify : uint {
        CategoryAll = 0x1000,
        Category3D = 0x2000
    }
}
