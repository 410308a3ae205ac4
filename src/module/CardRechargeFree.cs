namespace CydeVo.module
{
    /// <summary>
    /// A top-up choice as the card service sends it, in hundredths.
    /// </summary>
    public class CardRechargeFree
    {
        public int rechargeMoney { get; set; }
        public int freeMoney { get; set; }
    }
}
