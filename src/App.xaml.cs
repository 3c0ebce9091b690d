using System;
using System.IO;
using System.Windows;
using PrintSystemStandIn;

namespace PrinterExtensionDesktop
{
    /// <summary>
    /// The print system starts the printing preferences for one printer and hands over its ticket,
    /// queue and driver properties; the program ends when the window closes.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            string printerFolder = e.Args.Length > 0 ? e.Args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "example-printer");
            PrinterExtensionContext printer = PrinterExtensionContext.Load(printerFolder);
            new DesktopPrintPreference(printer.Ticket, printer.Queue, printer.DriverProperties).ShowDialog();
            Shutdown();
        }
    }
}
