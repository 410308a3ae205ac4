/*
 * Holds one card's details and raises PropertyChanged only for the holder name and mobile, so
 * bindings follow edits to those two; id, cardNo and balance change silently.
 */
using System.ComponentModel;

namespace CydeVo.module
{
    public class CardInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// The balance arrives as a float and is widened into the double property.
        /// </summary>
        public CardInfo(string cardNo, string cardholderName, string cardholderMobile, float balance)
        {
            this.cardNo = cardNo;
            this.cardholderName = cardholderName;
            this.cardholderMobile = cardholderMobile;
            this.balance = balance;
        }

        public string id { get; set; }
        private string _cardholderName;
        public string cardholderName
        {
            get => _cardholderName; set
            {
                _cardholderName = value;
                // The event carries the property name as a literal string, which must match the
                // property for bindings to react.
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("cardholderName"));
            }
        }

        public string cardNo { get; set; }

        private string _cardholderMobile;
        public string cardholderMobile
        {
            get => _cardholderMobile; set
            {
                _cardholderMobile = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("cardholderMobile"));
            }
        }
        public double balance { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
