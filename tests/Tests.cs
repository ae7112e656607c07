/*
 * xUnit tests of the export path from four sides: a separate console process, the service object
 * used directly, Module1's pointer-based calls, and the Windows client's grid. Client records each
 * callback as one line in a queue, and Next takes the lines in the order they arrived. Every test
 * uses the address "mt5" on the same port, so test parallelization is turned off.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.ServiceModel;
using System.Windows.Forms;
using QExport;
using QExport.Service;
using WindowsClient;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Records each callback of the service "mt5" as a line.
public sealed class Client : IExportClient
{
    /// <summary>
    /// A blocking collection, so WCF threads can add to it while the test thread waits on it with a
    /// timeout.
    /// </summary>
    readonly BlockingCollection<string> calls = new BlockingCollection<string>();
    public readonly IExportService Channel;

    public Client()
    {
        Channel = new DuplexChannelFactory<IExportService>(this, ExportService.Binding, ExportService.Address("mt5")).CreateChannel();
    }

    public string Next()
    {
        string call;
        // Waits up to 10 s, so a callback that never comes fails the test instead of hanging it.
        Assert.True(calls.TryTake(out call, 10000));
        return call;
    }

    public void SendTick(string symbol, MqlTick tick) { calls.Add(symbol + " " + tick.Bid + " " + tick.Ask); }
    public void RegisterSymbol(string symbol) { calls.Add("+" + symbol); }
    public void UnregisterSymbol(string symbol) { calls.Add("-" + symbol); }
}

public class Tests
{
    [Fact]
    public void ConsoleServiceStreamsTicksToASubscriber()
    {
        // Output is redirected, so the test reads the console's lines itself.
        var start = new ProcessStartInfo("mono", "ConsoleService.exe") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true };
        using (Process console = Process.Start(start))
        {
            // Creates the client only after the console has written its first line.
            console.StandardOutput.ReadLine();
            var client = new Client();
            client.Channel.Subscribe();
            console.StandardInput.Write("xx");
            // Closing stdin ends the console's input.
            console.StandardInput.Close();
            Assert.Equal("GBPUSD 1.2345 0", client.Next());
            // Mono reads a callback each 50 ms: a client left open would hold the sender back.
            ((IClientChannel)client.Channel).Abort();
            for (int i = 0; i < 10; i++)
                Assert.Matches(@"^[1-9]\d*00 ", console.StandardOutput.ReadLine());
            // [.,] accepts either decimal separator, so the match does not depend on culture.
            Assert.Matches(@" [1-9]\d*0[.,]00 ", console.StandardOutput.ReadLine());
            Assert.True(console.WaitForExit(10000));
        }
    }

    [Fact]
    public void SymbolsAreListedOnceAndADeadClientIsDropped()
    {
        var service = new ExportService("mt5");
        service.Open();
        try
        {
            service.RegisterSymbol("EURUSD");
            var dead = new Client();
            Assert.Equal(new[] { "EURUSD" }, dead.Channel.Subscribe());
            var client = new Client();
            client.Channel.Subscribe();
            ((IClientChannel)dead.Channel).Abort();

            // EURUSD is already listed and USDJPY is not, so these two calls broadcast nothing.
            service.RegisterSymbol("EURUSD");
            service.UnregisterSymbol("USDJPY");
            // This is the first broadcast after the dead client was aborted, so its failure drops
            // that client, and the live client gets "+USDJPY".
            service.RegisterSymbol("USDJPY");
            service.UnregisterSymbol("EURUSD");
            service.SendTick("USDJPY", new MqlTick { Bid = 1.5, Ask = 2 });
            Assert.Equal("+USDJPY", client.Next());
            Assert.Equal("-EURUSD", client.Next());
            Assert.Equal("USDJPY 1.5 2", client.Next());
            // The list now holds USDJPY only, since EURUSD was removed.
            Assert.Equal(new[] { "USDJPY" }, client.Channel.Subscribe());
        }
        finally
        {
            service.Close();
        }
    }

    [Fact]
    public unsafe void TerminalCallsThroughModule1ReachAClient()
    {
        // Pins the strings so their addresses can be passed as char*.
        fixed (char* server = "mt5", symbol = "EURUSD")
        {
            long hService = Module1.CreateExportService(server);
            var client = new Client();
            client.Channel.Subscribe();
            var tick = new MqlTick { Bid = 1.1, Ask = 1.2 };
            Module1.RegisterSymbol(hService, symbol);
            Module1.SendTick(hService, symbol, &tick);
            Module1.UnregisterSymbol(hService, symbol);
            Assert.Equal("+EURUSD", client.Next());
            Assert.Equal("EURUSD 1.1 1.2", client.Next());
            Assert.Equal("-EURUSD", client.Next());

            Module1.DestroyExportService(hService);
            // After destruction, nothing listens at the address any more, so a new subscribe
            // fails.
            Assert.ThrowsAny<Exception>(() => new Client().Channel.Subscribe());
        }
    }

    /// <summary>
    /// The form's callbacks are queued with BeginInvoke to this thread, and they run only while
    /// messages are pumped here. The loop fails after 10 s.
    /// </summary>
    static void PumpUntil(Func<bool> shown)
    {
        for (var waited = Stopwatch.StartNew(); !shown(); Application.DoEvents())
            Assert.True(waited.ElapsedMilliseconds < 10000);
    }

    [Fact]
    public void WindowsClientGridShowsTheQuotesTheServiceSends()
    {
        var service = new ExportService("mt5");
        service.Open();
        try
        {
            var form = new MainForm();
            form.Show();
            // The constructor adds only the grid, so it is control 0.
            var grid = (DataGridView)form.Controls[0];
            service.RegisterSymbol("EURUSD");
            service.SendTick("EURUSD", new MqlTick { Bid = 1.1, Ask = 1.2 });
            // The condition waits for Ask 1.2 and not just for a row, because RegisterSymbol's row
            // shows up first, before the tick fills in its prices.
            PumpUntil(() => grid.Rows.Count == 1 && (double)grid.Rows[0].Cells["Ask"].Value == 1.2);
            Assert.Equal("EURUSD", grid.Rows[0].Cells["Symbol"].Value);
            Assert.Equal(1.1, grid.Rows[0].Cells["Bid"].Value);

            service.UnregisterSymbol("EURUSD");
            PumpUntil(() => grid.Rows.Count == 0);
            // Closing the form aborts its connection before the service shuts down.
            form.Close();
        }
        finally
        {
            service.Close();
        }
    }
}
