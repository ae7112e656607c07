/*
 * A form that connects as a duplex client to the export service "mt5" and shows the quotes in a
 * grid bound to a QuotationCollection. On load it subscribes and adds one row for each symbol
 * returned. After that, service callbacks add, update or remove rows, and each callback hands its
 * work to the UI thread through BeginInvoke. Closing the form aborts the factory, which tears down
 * the connection.
 */
using System;
using System.ServiceModel;
using System.Windows.Forms;
using QExport;
using QExport.Service;

namespace WindowsClient
{
    // Shows the quotes of the symbols that the export service "mt5" publishes.
    internal sealed class MainForm : Form, IExportClient
    {
        readonly QuotationCollection quotations = new QuotationCollection();
        readonly DuplexChannelFactory<IExportService> factory;

        public MainForm()
        {
            Controls.Add(new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, DataSource = quotations });
            // The form itself is the callback instance, so every callback on this connection lands
            // on it.
            factory = new DuplexChannelFactory<IExportService>(this, ExportService.Binding, ExportService.Address("mt5"));
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                // The channel is not kept; it is torn down through factory.Abort when the form
                // closes.
                foreach (string symbol in factory.CreateChannel().Subscribe())
                    quotations.Add(new Quotation(symbol));
            }
            catch (Exception exc)
            {
                // A failed subscribe leaves an empty grid and does not retry.
                MessageBox.Show(exc.Message, "Subscribe");
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Abort drops the connection at once instead of closing it gracefully.
            factory.Abort();
            base.OnFormClosed(e);
        }

        // The callbacks come on WCF's threads: the grid's list changes on the UI thread.
        public void SendTick(string symbol, MqlTick tick)
        {
            BeginInvoke((Action)(() =>
            {
                Quotation quotation = quotations[symbol];
                // The first tick for a symbol that is not yet listed adds a row that already holds
                // its prices.
                if (quotation == null)
                    quotations.Add(new Quotation(symbol, tick.Bid, tick.Ask));
                else
                {
                    quotation.Bid = tick.Bid;
                    quotation.Ask = tick.Ask;
                }
            }));
        }

        public void RegisterSymbol(string symbol)
        {
            BeginInvoke((Action)(() =>
            {
                // Skips a symbol that is already shown, for example one added by an earlier tick.
                if (quotations[symbol] == null)
                    quotations.Add(new Quotation(symbol));
            }));
        }

        public void UnregisterSymbol(string symbol)
        {
            BeginInvoke((Action)(() => quotations.Remove(quotations[symbol])));
        }
    }
}
