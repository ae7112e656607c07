/*
 * Adds symbol lookup to a binding list of quotations.
 */
using System.ComponentModel;
using System.Linq;

namespace WindowsClient
{
    internal sealed class QuotationCollection : BindingList<Quotation>
    {
        public Quotation this[string symbol]
        {
            get
            {
                // Returns null if none match, and throws if two share the symbol.
                return this.SingleOrDefault(q => q.Symbol == symbol);
            }
        }
    }
}
