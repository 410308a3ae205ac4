namespace CydeVo.module
{
    /// <summary>
    /// A top-up choice in whole units, with its bonus.
    /// </summary>
    public class RechargeOption
    {
        public RechargeOption(int rechargeMoney, int freeMoney)
        {
            RechargeMoney = rechargeMoney;
            FreeMoney = freeMoney;
        }

        public int RechargeMoney { get; set; }
        public int FreeMoney { get; set; }
    }
}
