using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// 优财缴费通知
    /// </summary>
    public class tc_youcaichargeinfo
    {
        /// <summary>
        /// Bill number; together with CarCode it is what IsExistByCarCode looks up.
        /// </summary>
        public string AcountNo;//账单编号
        public string CarCode;//车牌号
        public string DataSrc;//数据来源
        public string PayType;//支付方式
        public string ParkNo;//停车场编号
        public int ParkCount;//停车时长
        public decimal Amount;//停车金额
        public DateTime InputTime;//入场时间
        public DateTime CurrentTime;//缴费时间
        public DateTime PayTime;//支付时间
        public string rsv1;//第三方支付流水号
    }
}
