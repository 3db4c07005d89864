/*
 * Finds cars inside the park in tc_usercrdtm_in through DbHelperMySQL. GetModelByCarCode fetches
 * the newest row and DataTableToList maps its six columns into Model.tc_usercrdtm_in, whose Crdtm
 * and ChargeRuleID feed ParkingChargeClass.GetReceivableAmount.
 */
using System;
using System.Collections.Generic;
using System.Data;
using MySqlConnector;
using Util;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// 场内车辆
    /// </summary>
    public class tc_usercrdtm_in
    {
        /// <summary>
        /// The car's latest entry; null when the car is not in the park.
        /// </summary>
        public Model.tc_usercrdtm_in GetModelByCarCode(string carCode)
        {
            // A car with several entry rows gives the one with the latest Crdtm.
            DataSet ds = DbHelperMySQL.Query("SELECT * FROM tc_usercrdtm_in WHERE CarCode=@CarCode ORDER BY Crdtm DESC LIMIT 1",
                new MySqlParameter("@CarCode", carCode));
            List<Model.tc_usercrdtm_in> list = DataTableToList(ds.Tables[0]);
            return list.Count > 0 ? list[0] : null;
        }

        /// <summary>
        /// Turns rows into models.
        /// </summary>
        public List<Model.tc_usercrdtm_in> DataTableToList(DataTable dt)
        {
            List<Model.tc_usercrdtm_in> list = new List<Model.tc_usercrdtm_in>();
            foreach (DataRow row in dt.Rows)
            {
                Model.tc_usercrdtm_in model = new Model.tc_usercrdtm_in();
                model.CarCode = row["CarCode"].ToString();
                // Convert.ToDateTime and ToInt32 throw on a NULL column, failing the lookup for
                // the whole row.
                model.Crdtm = Convert.ToDateTime(row["Crdtm"]);
                model.ChargeRuleID = Convert.ToInt32(row["ChargeRuleID"]);
                model.ChannelID = Convert.ToInt32(row["ChannelID"]);
                model.ParkingLotID = Convert.ToInt32(row["ParkingLotID"]);
                model.Serial = row["Serial"].ToString();
                list.Add(model);
            }
            return list;
        }
    }
}
