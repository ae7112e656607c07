/*
 * Keeps an ExportService instance reachable between calls that carry only a number.
 * CreateExportService opens the service, wraps it in a GCHandle and returns that handle as an
 * IntPtr. The other methods turn that IntPtr back into the GCHandle to reach the same instance.
 * DestroyExportService closes the service and frees the handle, so the value must not be passed
 * again afterwards. Each method catches any exception and shows its message in a message box
 * titled with the method name instead of rethrowing.
 */
using System.Runtime.InteropServices;
using System;
using System.ServiceModel;
using System.Windows.Forms;
using QExport.Service;

class ServiceManaged
{
    public static IntPtr CreateExportService(string serverName)
    {
        // Stays zero if construction or Open throws, so a zero return signals failure.
        IntPtr hService = IntPtr.Zero;
        try
        {
            ExportService exportService = new ExportService(serverName);
            exportService.Open();
            // The handle stops the garbage collector from reclaiming the service while only
            // unmanaged code holds a reference.
            GCHandle serviceHandle = GCHandle.Alloc(exportService);
            hService = GCHandle.ToIntPtr(serviceHandle);
        }
        catch (Exception exc)
        {
            MessageBox.Show(exc.Message, "CreateExportService");
        }
        return hService;
    }

    public static void DestroyExportService(IntPtr hService)
    {
        try
        {
            GCHandle serviceHandle = GCHandle.FromIntPtr(hService);
            ExportService exportService = (ExportService)serviceHandle.Target;
            exportService.Close();
            // Free runs only after Close succeeds, so if Close throws the handle stays allocated.
            serviceHandle.Free();
        }
        catch (Exception exc)
        {
            MessageBox.Show(exc.Message, "DestroyExportService");
        }
    }

    public static void SendTick(IntPtr hService, string symbol, IntPtr hTick)
    {
        try
        {
            GCHandle serviceHandle = GCHandle.FromIntPtr(hService);
            ExportService exportService = (ExportService)serviceHandle.Target;
            // hTick must point to memory laid out as QExport.MqlTick, because PtrToStructure reads
            // it with that layout.
            exportService.SendTick(symbol, (QExport.MqlTick)Marshal.PtrToStructure(hTick, typeof(QExport.MqlTick)));
        }
        catch (Exception exc)
        {
            MessageBox.Show(exc.Message, "SendTick");
        }
    }

    public static void RegisterSymbol(IntPtr hService, string symbol)
    {
        try
        {
            GCHandle serviceHandle = GCHandle.FromIntPtr(hService);
            ExportService exportService = (ExportService)serviceHandle.Target;
            exportService.RegisterSymbol(symbol);
        }
        catch (Exception exc)
        {
            MessageBox.Show(exc.Message, "RegisterSymbol");
        }
    }

    public static void UnregisterSymbol(IntPtr hService, string symbol)
    {
        try
        {
            GCHandle serviceHandle = GCHandle.FromIntPtr(hService);
            ExportService exportService = (ExportService)serviceHandle.Target;
            exportService.UnregisterSymbol(symbol);
        }
        catch (Exception exc)
        {
            MessageBox.Show(exc.Message, "UnregisterSymbol");
        }
    }
}
