using Util;
using ACS_Parking.BLL;
using ACS_Parking.Model;
using ACS_Parking.Commons;
using PakingVideo_ParkingCharge;

namespace Parking_UploadDataToYouCaiService
{
    #region 获取停车场信息
    //请求停车场信息
    public class RequestParkInfo
    {
        /// <summary>
        /// The region names here match the comments on the 07100001, 07100003, 07100004 and
        /// 07100005 cases in the listener.
        /// </summary>
        public string parkNo;         //停车场编号
        public string transCode;      //交易码
        public string datasrc;		//数据来源
        public string rsv1;           //预留1
        public string rsv2;           //预留2
    }
    public class ReturnParkInfo
    {
        public string parkName;       //停车场名称
        public string addr;       //停车场地址
        /// <summary>
        /// Space counts are strings, so callers convert any numbers to text themselves.
        /// </summary>
        public string totalSpace;      //停车场总车位
        public string surplusSpace;       //停车场剩余车位
        public string payTimeout;      //付钱超时
        public string outTimeout;         //离场超时
        public string billRule;        //缴费规则
        public string result;     //结果
        public string rsv1;           //预留1
        public string rsv2;           //预留2
    }
    #endregion

    #region 查询车辆停车费
    public class RequestQueryParkCharge
    {
        public string parkNo;       //停车场号
        public string datasrc;		//数据来源
        public string transCode;      //交易码
        public string inputType;      //输入方式
        public string mediaNo;     //媒介序列号
        public string rsv1;           //预留1
        public string rsv2;           //预留2
    }

    public class ReturnQueryParkCharge
    {
        public string acountNo;      //账单编号
        public string mediaNo;       //媒介序列号
        public string inputTime;       //进场时间
        public string currentTime;      //当前时间
        /// <summary>
        /// Duration and money fields in this reply are all strings.
        /// </summary>
        public string timeCount;    //停车时长
        public string amount;        //总金额
        public string discAmount;     //折扣金额
        public string paidAmount;      //已付金额
        public string settType;     //结算类型
        public string result;     //结果
        public string rsv1;           //预留1
        public string rsv2;           //预留2
    }
    #endregion

    #region 建议停车费信息发送
    public class RequestAdviceCharge
    {
        public string acountNo;      //账单编号
        public string transCode;       //交易码
        public string datasrc;		//数据来源
        public string parkNo;		//停车场编号
        public string mediaNo;      //媒介序列号
        public string amount;      //建议金额
        public string payType;        //支付方式
        public string inputTime;      //进场时间
        /// <summary>
        /// A string here, while the same name is an int in PaymentInfo and SendCarOutInfo.
        /// </summary>
        public string parkCount;      //停车时长

        public string currentTime;      //当前时间
        public string payTime;      //支付时间
        public string payAcountNo;       //支付账户号
        public string rsv1;           //预留1
        public string rsv2;           //预留2
    }
    public class ReturnAdviceCharge
    {
        public string result;     //结果
        public string rsv1;           //预留1
        public string rsv2;           //预留2
    }
    #endregion

    #region 查询建议停车费

    public class RequestQueryAdviceCharge
    {
        public string acountNo;      //账单编号
        public string transCode;       //交易码
        public string datasrc;		//数据来源
        public string parkNo;        //停车场编号
        public string mediaNo;       //媒介序列号
        public string rsv1;           //预留1
        public string rsv2;           //预留2
    }
    /// <summary>
    /// Carries only the result and the reserved fields, with no amount.
    /// </summary>
    public class ReturnQueryAdviceCharge
    {
        public string result;     //结果
        public string rsv1;           //预留1
        public string rsv2;           //预留2
    }
        #endregion
}
