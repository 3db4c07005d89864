using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// 收费记录
    /// </summary>
    public class tc_chargerecordinfo
    {
        public string CarCode;//车牌号
        public string BarCode;//账单编号
        public int ChannelID;//通道号
        public int ParkingLotID;//停车场编号
        public DateTime Crdtm;//入场时间
        public DateTime ChargeTime;//收费时间
        public int ChargeRuleID;//收费规则编号
        /// <summary>
        /// Kept as text, though GetReceivableAmount yields the stay as whole minutes.
        /// </summary>
        public string StopTime;//停车时长
        public decimal FactMoney;//实收金额
        public string ChargeSource;//收费来源
        public string Serial;//入场流水号
    }
}
