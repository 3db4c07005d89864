using System;
using MySqlConnector;
using Util;

namespace PakingVideo_ParkingCharge
{
    /// <summary>
    /// 已收费用
    /// </summary>
    public class HolidaysMoney
    {
        /// <summary>
        /// What the charge records already hold as received for the car's stay that began at inTime.
        /// </summary>
        public decimal Get_ReceivedCharegeByCarCode(string carCode, int parkingLotID, DateTime inTime, ref decimal discountMoney, string serial)
        {
            object received = DbHelperMySQL.Query("SELECT IFNULL(SUM(FactMoney), 0) FROM tc_chargerecordinfo WHERE CarCode=@CarCode AND ParkingLotID=@ParkingLotID AND Crdtm=@Crdtm",
                new MySqlParameter("@CarCode", carCode), new MySqlParameter("@ParkingLotID", parkingLotID),
                new MySqlParameter("@Crdtm", inTime)).Tables[0].Rows[0][0];
            return Convert.ToDecimal(received);
        }
    }
}
