using System;

namespace ACS_Parking.Model
{
    /// <summary>
    /// 优财后付费用户
    /// </summary>
    public class tc_youcaipayafter
    {
        public string CarCode;//车牌号
        public string ImagePath;//图片路径
        /// <summary>
        /// The car's entry time, which the tests match exactly.
        /// </summary>
        public DateTime Crdtm;//入场时间
        public string remark;//备注
    }
}
