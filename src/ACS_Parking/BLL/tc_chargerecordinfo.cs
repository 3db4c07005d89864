/*
 * Reads and writes the tc_chargerecordinfo table through DbHelperMySQL with parameterised SQL,
 * mapping rows to Model.tc_chargerecordinfo. GetModelByCarCode fetches at most one row and hands
 * it to DataTableToList, the mapper shared by the class, while Add inserts the eleven columns the
 * mapper reads, leaving ID to the table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using Util;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// 收费记录
    /// </summary>
    public class tc_chargerecordinfo
    {
        /// <summary>
        /// The car's latest charge record; null when it has none.
        /// </summary>
        public Model.tc_chargerecordinfo GetModelByCarCode(string carCode)
        {
            // ORDER BY ChargeTime DESC LIMIT 1 keeps only the newest charge; SELECT * is needed
            // because DataTableToList reads eleven named columns and throws on a missing one.
            DataSet ds = DbHelperMySQL.Query("SELECT * FROM tc_chargerecordinfo WHERE CarCode=@CarCode ORDER BY ChargeTime DESC LIMIT 1",
                new MySqlParameter("@CarCode", carCode));
            List<Model.tc_chargerecordinfo> list = DataTableToList(ds.Tables[0]);
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// Whether the car has a charge record with this BarCode.
        /// </summary>
        public bool IsExistByCarCodeAndBarCode(string carCode, string barCode)
        {
            // True for one match or several; the same BarCode under another car gives false.
            return DbHelperMySQL.Query("SELECT ID FROM tc_chargerecordinfo WHERE CarCode=@CarCode AND BarCode=@BarCode",
                new MySqlParameter("@CarCode", carCode), new MySqlParameter("@BarCode", barCode)).Tables[0].Rows.Count > 0;
        }

        /// <summary>
        /// Stores a charge record.
        /// </summary>
        public bool Add(Model.tc_chargerecordinfo model)
        {
            // ExecuteSql returns the count of rows changed, so true means the insert wrote its
            // row; a database error throws instead of giving false.
            return DbHelperMySQL.ExecuteSql("INSERT INTO tc_chargerecordinfo (CarCode, BarCode, ChannelID, ParkingLotID, Crdtm, ChargeTime, ChargeRuleID, StopTime, FactMoney, ChargeSource, Serial)"
                + " VALUES (@CarCode, @BarCode, @ChannelID, @ParkingLotID, @Crdtm, @ChargeTime, @ChargeRuleID, @StopTime, @FactMoney, @ChargeSource, @Serial)",
                new MySqlParameter("@CarCode", model.CarCode), new MySqlParameter("@BarCode", model.BarCode),
                new MySqlParameter("@ChannelID", model.ChannelID), new MySqlParameter("@ParkingLotID", model.ParkingLotID),
                new MySqlParameter("@Crdtm", model.Crdtm), new MySqlParameter("@ChargeTime", model.ChargeTime),
                new MySqlParameter("@ChargeRuleID", model.ChargeRuleID), new MySqlParameter("@StopTime", model.StopTime),
                new MySqlParameter("@FactMoney", model.FactMoney), new MySqlParameter("@ChargeSource", model.ChargeSource),
                new MySqlParameter("@Serial", model.Serial)) > 0;
        }

        /// <summary>
        /// Turns rows into models.
        /// </summary>
        public List<Model.tc_chargerecordinfo> DataTableToList(DataTable dt)
        {
            List<Model.tc_chargerecordinfo> list = new List<Model.tc_chargerecordinfo>();
            // An empty table gives an empty list, which GetModelByCarCode turns into null.
            foreach (DataRow row in dt.Rows)
            {
                Model.tc_chargerecordinfo model = new Model.tc_chargerecordinfo();
                // DBNull.ToString() is "", so a NULL text column becomes an empty string.
                model.CarCode = row["CarCode"].ToString();
                model.BarCode = row["BarCode"].ToString();
                // Convert.ToInt32, ToDateTime and ToDecimal throw InvalidCastException on DBNull,
                // so one row with a NULL in ChannelID, ParkingLotID, Crdtm, ChargeTime,
                // ChargeRuleID or FactMoney fails the whole list.
                model.ChannelID = Convert.ToInt32(row["ChannelID"]);
                model.ParkingLotID = Convert.ToInt32(row["ParkingLotID"]);
                model.Crdtm = Convert.ToDateTime(row["Crdtm"]);
                model.ChargeTime = Convert.ToDateTime(row["ChargeTime"]);
                model.ChargeRuleID = Convert.ToInt32(row["ChargeRuleID"]);
                model.StopTime = row["StopTime"].ToString();
                model.FactMoney = Convert.ToDecimal(row["FactMoney"]);
                model.ChargeSource = row["ChargeSource"].ToString();
                model.Serial = row["Serial"].ToString();
                list.Add(model);
            }
            return list;
        }
    }
}
