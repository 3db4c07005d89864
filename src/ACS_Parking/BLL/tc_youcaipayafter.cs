/*
 * Inserts a post-paid user into tc_youcaipayafter through DbHelperMySQL, one row for each Add with
 * no duplicate check.
 */
using MySqlConnector;
using Util;

namespace ACS_Parking.BLL
{
    /// <summary>
    /// 优财后付费用户
    /// </summary>
    public class tc_youcaipayafter
    {
        /// <summary>
        /// Stores a post-paid user.
        /// </summary>
        public bool Add(Model.tc_youcaipayafter model)
        {
            return DbHelperMySQL.ExecuteSql("INSERT INTO tc_youcaipayafter (CarCode, ImagePath, Crdtm, remark) VALUES (@CarCode, @ImagePath, @Crdtm, @remark)",
                new MySqlParameter("@CarCode", model.CarCode), new MySqlParameter("@ImagePath", model.ImagePath),
                new MySqlParameter("@Crdtm", model.Crdtm), new MySqlParameter("@remark", model.remark)) > 0;
        }
    }
}
