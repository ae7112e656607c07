/*
 * Turns raw pointer arguments into managed values and forwards each call to ServiceManaged,
 * carrying the service handle across as a 64-bit integer.
 */
using System;

class Module1
{
    #region Unmanaged functions:
    internal unsafe static long CreateExportService(char* serverName)
    {
        // new string(char*) copies characters up to the first null, so serverName must point to a
        // null-terminated UTF-16 string.
        IntPtr hService = ServiceManaged.CreateExportService(new string(serverName));
        // Returns 0 when creation failed, because the handle then stays IntPtr.Zero.
        return hService.ToInt64();
    }

    internal unsafe static void DestroyExportService(long hService)
    {
        ServiceManaged.DestroyExportService(new IntPtr(hService));
    }

    internal unsafe static void SendTick(long hService, char* symbol, void* hTick)
    {
        ServiceManaged.SendTick(new IntPtr(hService), new string(symbol), new IntPtr(hTick));
    }

    internal unsafe static void RegisterSymbol(long hService, char* symbol)
    {
        ServiceManaged.RegisterSymbol(new IntPtr(hService), new string(symbol));
    }

    internal unsafe static void UnregisterSymbol(long hService, char* symbol)
    {
        ServiceManaged.UnregisterSymbol(new IntPtr(hService), new string(symbol));
    }
    #endregion
}
