/*
 * Holds a symbol with its bid and ask prices, and raises PropertyChanged after each setter stores
 * a new value so bound views can refresh. The constructors write the fields directly and raise no
 * event.
 */
using System.ComponentModel;

namespace WindowsClient
{
    internal sealed class Quotation : INotifyPropertyChanged
    {
        string _Symbol;
        double _Bid;
        double _Ask;

        [DisplayName(@"Symbol")]
        public string Symbol
        {
            get { return _Symbol; }
            set
            {
                // The event is raised even when the new value equals the old one.
                _Symbol = value;
                OnPropertyChanged(@"Symbol");
            }
        }

        public double Bid
        {
            get { return _Bid; }
            set
            {
                _Bid = value;
                OnPropertyChanged(@"Bid");
            }
        }

        public double Ask
        {
            get { return _Ask; }
            set
            {
                _Ask = value;
                OnPropertyChanged(@"Ask");
            }
        }

        /// <summary>
        /// Starts bid and ask at zero.
        /// </summary>
        public Quotation(string symbol) : this(symbol, 0, 0)
        {
        }

        public Quotation(string symbol, double bid, double ask)
        {
            _Symbol = symbol;
            _Bid = bid;
            _Ask = ask;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string property)
        {
            // Copying the delegate to a local first keeps it from turning null between the check
            // and the call if the last handler unsubscribes.
            var handlers = PropertyChanged;
            if (handlers != null)
                handlers(this, new PropertyChangedEventArgs(property));
        }
    }
}
