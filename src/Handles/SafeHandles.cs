/*
 * SafeHandle wrappers for spooler printer handles, change-notification handles and unmanaged
 * memory. Zero and -1 count as invalid, and each release calls the matching close or free, so
 * disposing or finalizing a wrapper releases what it holds.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Com.Lorvelio.Win32Api.Handles {
    public class SpoolerHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public SpoolerHandle() : base(true) {
        }

        protected override bool ReleaseHandle() {
            return ClosePrinter(handle);
        }

        [DllImport("winspool.drv")]
        private static extern bool ClosePrinter(nint printer);
    }

    public class FindPrinterChangeHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public FindPrinterChangeHandle() : base(true) {
        }

        protected override bool ReleaseHandle() {
            return FindClosePrinterChangeNotification(handle);
        }

        [DllImport("winspool.drv")]
        private static extern bool FindClosePrinterChangeNotification(nint change);
    }

    public class MemoryHandle : SafeHandleZeroOrMinusOneIsInvalid {
        public MemoryHandle(int size) : base(true) {
            // A size of zero or less allocates nothing and leaves the handle zero, which reads as
            // invalid. The proxy passes such an empty handle when it asks a native call for the
            // needed size.
            SetHandle(size > 0 ? Marshal.AllocHGlobal(size) : 0);
        }

        protected override bool ReleaseHandle() {
            Marshal.FreeHGlobal(handle);
            return true;
        }
    }
}
