/*
 * Prints the local printers with their port and driver, then the port names, the installed drivers
 * and the driver directory, all through the proxy that WinSpool.Create returns.
 */
#:project ../src/Win32Api.csproj
#:property PublishAot=false
using Com.Lorvelio.Win32Api.Definitions.WinSpool;
using Com.Lorvelio.Win32Api.Libraries;

var spool = WinSpool.Create();
// Level 2 printer entries carry both the port name and the driver name.
var printers = spool.EnumPrinters2(PrinterEnum.Local).Select(p => $"{p.PrinterName} ({p.PortName}, {p.DriverName})");
Console.WriteLine("Printers: " + string.Join(", ", printers));
Console.WriteLine("Ports: " + string.Join(", ", spool.EnumPortNames()));
Console.WriteLine("Drivers: " + string.Join(", ", spool.EnumPrinterDrivers1().Select(driver => driver.Name)));
Console.WriteLine("Driver directory: " + spool.GetPrinterDriverDirectory());
