using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// 场内车辆
    /// </summary>
    public class tc_usercrdtm_in
    {
        public string CarCode;//车牌号
        public DateTime Crdtm;//入场时间
        /// <summary>
        /// Picks the tc_chargerule row that GetReceivableAmount prices the stay by.
        /// </summary>
        public int ChargeRuleID;//收费规则编号
        public int ChannelID;//入场通道号
        public int ParkingLotID;//停车场编号
        public string Serial;//入场流水号
    }
}
