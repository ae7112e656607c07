// Stand-in for the trading terminal, a Windows host program that can't run here: it calls
// Module1 as the terminal does, with unmanaged memory, for each stdin line "SYMBOL BID ASK".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using QExport;

internal static unsafe class Terminal
{
    static void Main()
    {
        long hService = Module1.CreateExportService((char*)Marshal.StringToHGlobalUni("mt5"));
        var symbols = new Dictionary<string, IntPtr>();
        MqlTick* tick = (MqlTick*)Marshal.AllocHGlobal(sizeof(MqlTick));
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] fields = line.Split(' ');
            IntPtr symbol;
            if (!symbols.TryGetValue(fields[0], out symbol))
            {
                symbols[fields[0]] = symbol = Marshal.StringToHGlobalUni(fields[0]);
                Module1.RegisterSymbol(hService, (char*)symbol);
            }
            tick->Time = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            tick->Bid = double.Parse(fields[1], CultureInfo.InvariantCulture);
            tick->Ask = double.Parse(fields[2], CultureInfo.InvariantCulture);
            Module1.SendTick(hService, (char*)symbol, tick);
        }
        foreach (IntPtr symbol in symbols.Values)
            Module1.UnregisterSymbol(hService, (char*)symbol);
        Module1.DestroyExportService(hService);
    }
}
