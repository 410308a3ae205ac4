namespace CydeVo.module
{
    /// <summary>
    /// A pay order: its number, polled until paid, and the text its QR code carries.
    /// </summary>
    public class PayOrder
    {
        public string payOrderNo { get; set; }
        public string qrCode { get; set; }
    }
}
