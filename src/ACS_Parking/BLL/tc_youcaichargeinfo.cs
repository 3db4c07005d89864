/*
 * Stores and checks the platform's payment notices in tc_youcaichargeinfo through DbHelperMySQL.
 * IsExistByCarCode is the only duplicate check here; Add inserts without consulting it.
 */
using MySqlConnector;
using Util;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// 优财缴费通知
    /// </summary>
    public class tc_youcaichargeinfo
    {
        /// <summary>
        /// Whether a payment notice of this car and acountNo is stored.
        /// </summary>
        public bool IsExistByCarCode(string carCode, string acountNo)
        {
            // Both values must match: the same car under another acountNo, or the same acountNo
            // under another car, gives false.
            return DbHelperMySQL.Query("SELECT ID FROM tc_youcaichargeinfo WHERE CarCode=@CarCode AND AcountNo=@AcountNo",
                new MySqlParameter("@CarCode", carCode), new MySqlParameter("@AcountNo", acountNo)).Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// Stores a payment notice.
        /// </summary>
        public bool Add(Model.tc_youcaichargeinfo model)
        {
            // Writes all eleven fields of the model, with ID left to the table; true when
            // ExecuteSql reports at least one row changed.
            return DbHelperMySQL.ExecuteSql("INSERT INTO tc_youcaichargeinfo (AcountNo, CarCode, DataSrc, PayType, ParkNo, ParkCount, Amount, InputTime, CurrentTime, PayTime, rsv1)"
                + " VALUES (@AcountNo, @CarCode, @DataSrc, @PayType, @ParkNo, @ParkCount, @Amount, @InputTime, @CurrentTime, @PayTime, @rsv1)",
                new MySqlParameter("@AcountNo", model.AcountNo), new MySqlParameter("@CarCode", model.CarCode),
                new MySqlParameter("@DataSrc", model.DataSrc), new MySqlParameter("@PayType", model.PayType),
                new MySqlParameter("@ParkNo", model.ParkNo), new MySqlParameter("@ParkCount", model.ParkCount),
                new MySqlParameter("@Amount", model.Amount), new MySqlParameter("@InputTime", model.InputTime),
                new MySqlParameter("@CurrentTime", model.CurrentTime), new MySqlParameter("@PayTime", model.PayTime),
                new MySqlParameter("@rsv1", model.rsv1)) > 0;
        }
    }
}
