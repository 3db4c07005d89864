/*
 * Reads the space counts of tc_parkinglotinfo through DbHelperMySQL; GetList selects only CountCw
 * and PrepCw, exactly the two columns DataTableToList maps to Model.tc_parkinglotinfo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Util;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// 停车场信息
    /// </summary>
    public class tc_parkinglotinfo
    {
        /// <summary>
        /// Rows that meet strWhere, an SQL condition ("" for all).
        /// </summary>
        public DataSet GetList(string strWhere)
        {
            string sql = "SELECT CountCw, PrepCw FROM tc_parkinglotinfo";
            // strWhere is appended verbatim as SQL text; a null strWhere throws on Trim, and
            // whitespace alone selects every row.
            if (strWhere.Trim() != "")
                sql += " WHERE " + strWhere;
            return DbHelperMySQL.Query(sql);
        }

        /// <summary>
        /// Turns rows into models.
        /// </summary>
        public List<Model.tc_parkinglotinfo> DataTableToList(DataTable dt)
        {
            List<Model.tc_parkinglotinfo> list = new List<Model.tc_parkinglotinfo>();
            foreach (DataRow row in dt.Rows)
            {
                Model.tc_parkinglotinfo model = new Model.tc_parkinglotinfo();
                // A NULL count throws InvalidCastException.
                model.CountCw = Convert.ToInt32(row["CountCw"]);
                model.PrepCw = Convert.ToInt32(row["PrepCw"]);
                list.Add(model);
            }
            return list;
        }
    }
}
