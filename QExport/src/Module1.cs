using System;

class Module1
{
    #region Unmanaged functions:
    /// <summary>
    /// The host passes a null-terminated UTF-16 string; new string copies it up to the terminator.
    /// </summary>
    internal unsafe static long CreateExportService(char* serverName)
    {
        IntPtr hService = ServiceManaged.CreateExportService(new string(serverName));
        // Widened to long so the handle crosses the native boundary as a fixed 64-bit value.
        return (long)hService.ToPointer();
    }

    internal unsafe static void DestroyExportService(long hService)
    {
        IntPtr ptrhService = new IntPtr(hService);
        ServiceManaged.DestroyExportService(ptrhService);
    }

    internal unsafe static void SendTick(long hService, char* symbol, void* hTick)
    {
        // The tick pointer is wrapped without being read here.
        IntPtr ptrhTick = new IntPtr(hTick);
        IntPtr ptrhService = new IntPtr(hService);
        ServiceManaged.SendTick(ptrhService, new string(symbol), ptrhTick);
    }

    internal unsafe static void RegisterSymbol(long hService, char* symbol)
    {
        IntPtr ptrhService = new IntPtr(hService);
        ServiceManaged.RegisterSymbol(ptrhService, new string(symbol));
    }

    internal unsafe static void UnregisterSymbol(long hService, char* symbol)
    {
        IntPtr ptrhService = new IntPtr(hService);
        ServiceManaged.UnregisterSymbol(ptrhService, new string(symbol));
    }
    #endregion
}
