using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using Util;

namespace PakingVideo_ParkingCharge
{
    /// <summary>
    /// 停车收费
    /// </summary>
    public class ParkingChargeClass
    {
        /// <summary>
        /// The fee of a stay from its entry to outTime under the tc_chargerule row of the car's
        /// ChargeRuleID: nothing within FreeMinutes, else UnitMoney for each UnitMinutes begun.
        /// No discounts; stopTime is the stay in minutes. The fee is 0 when the rule is missing.
        /// </summary>
        public decimal GetReceivableAmount(ACS_Parking.Model.tc_usercrdtm_in userCarIn, DateTime outTime, ref decimal payMoney,
            out decimal discountTotal, out decimal discountMoney, out decimal discountConponMoney, out int stopTime,
            out string appendInfo, out List<DateTime> listOverTime, int chargeMode)
        {
            discountTotal = discountMoney = discountConponMoney = 0;
            appendInfo = "";
            listOverTime = new List<DateTime>();
            stopTime = (int)(outTime - userCarIn.Crdtm).TotalMinutes;
            DataTable rules = DbHelperMySQL.Query("SELECT FreeMinutes, UnitMinutes, UnitMoney FROM tc_chargerule WHERE ID=@ID",
                new MySqlParameter("@ID", userCarIn.ChargeRuleID)).Tables[0];
            decimal fee = 0;
            if (rules.Rows.Count == 0)
            {
                LogFile.WriteLogMessage("没有找到收费规则：" + userCarIn.ChargeRuleID);
            }
            else if (stopTime > Convert.ToInt32(rules.Rows[0]["FreeMinutes"]))
            {
                int unitMinutes = Convert.ToInt32(rules.Rows[0]["UnitMinutes"]);
                fee = (stopTime + unitMinutes - 1) / unitMinutes * Convert.ToDecimal(rules.Rows[0]["UnitMoney"]);
            }
            payMoney = fee;
            return fee;
        }

        /// <summary>
        /// Stores the charge record of a stay; barCode is the bill number it was paid under.
        /// </summary>
        public bool Save_BusinessByCarCode(int chargeType, decimal factMoney, decimal discountMoney, string discountInfo, DateTime chargeTime,
            string carCode, int operatorID, int payWay, int channelID, int parkingLotID, DateTime inTime, int chargeRuleID, string stopTime,
            string barCode, decimal receivableMoney, decimal couponMoney, decimal overMoney, ChargeClassModelEx modelEx, string serial)
        {
            ACS_Parking.Model.tc_chargerecordinfo model = new ACS_Parking.Model.tc_chargerecordinfo();
            model.CarCode = carCode;
            model.BarCode = barCode;
            model.ChannelID = channelID;
            model.ParkingLotID = parkingLotID;
            model.Crdtm = inTime;
            model.ChargeTime = chargeTime;
            model.ChargeRuleID = chargeRuleID;
            model.StopTime = stopTime;
            model.FactMoney = factMoney;
            model.ChargeSource = modelEx.ChargeSource;
            model.Serial = serial;
            return new ACS_Parking.BLL.tc_chargerecordinfo().Add(model);
        }
    }
}
