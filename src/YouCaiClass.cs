namespace Parking_UploadDataToYouCaiService
{
    /// <summary>
    /// Shared fields of QueryPayment and PaymentInfo; a field added here appears in both.
    /// </summary>
    public class YouCaiClass
    {
        public string transCode;     //交易编码
        public string parkNo;        //停车场编号
        /// <summary>
        /// The acountNo spelling is used in several classes in this namespace; keep it the same in
        /// all of them.
        /// </summary>
        public string acountNo;      //账单编号
        public string datasrc;       //数据来源
        public string inputType;     //输入方式
        public string mediaNo;       //媒介序列号
        public string inputTime;      //进场时间
        public string rsv1;          //预留1
        public string rsv2;          //预留2
    }

    #region 发送停车信息包
    /// <summary>
    /// 发送优财服务器
    /// </summary>
    public class InParkingData
    {
        public string transCode;     //交易编码
        public string parkNo;        //停车场编号
        public string datasrc;       //数据来源
        public string inputType;     //输入方式
        public string mediaNo;       //媒介序列号
        public string inputTime;     //进场时间
        public string imageType;     //图片类型
        public string imageDate;     //图片数据
        public string settType;      //结算类型
        public string rsv1;          //预留1 
        public string rsv2;          //预留2
    }
    /// <summary>
    /// All fields are strings, including result.
    /// </summary>
    public class InparkResult
    {
        public string result;       //结果
        public string payType;		//付款方式
        public string rsv1;          //预留1 
        public string rsv2;		//预留2
    }
    #endregion

    #region 查询停车费信息
    /// <summary>
    /// 查询停车费
    /// </summary>
    public class QueryPayment : YouCaiClass
    { }
    public class QueryPaymentResult
    {
        public string result;		//结果
        public string payType;		//付款方式
        public string payTime;		//付款时间
        /// <summary>
        /// The paid amount is held as a string here, while PaymentInfo.amount is an int.
        /// </summary>
        public string paidAmount;		//已付金额
        public string acountNo;		//账单编号
        public string rsv1;          //预留1 
        public string rsv2;          //预留2		
    }
    #endregion

    #region 发送支付金额信息包
    /// <summary>
    /// 发送优财服务器
    /// </summary>
    public class PaymentInfo : YouCaiClass
    {
        public string payType;     //付款方式
        /// <summary>
        /// Whole number, unlike the string amounts in the query reply classes.
        /// </summary>
        public int amount;       //停车费金额
        public string outputTime;     //出场时间
        /// <summary>
        /// Whole number here and in SendCarOutInfo, but a string in RequestAdviceCharge.
        /// </summary>
        public int parkCount;      //停车时长
    }
    public class PaymentInfoResult
    {
        public string result;       //结果
        public string rsv1;          //预留1 
        public string rsv2;		//预留2
    }

    #endregion

    #region 发送停车离场信息
    /// <summary>
    /// Does not derive from YouCaiClass, so it has no acountNo or inputType field.
    /// </summary>
    public class SendCarOutInfo
    {
        public string transCode;     //交易编码
        public string datasrc;		//数据来源
        public string parkNo;        //停车场编号
        public string mediaNo;       //媒介序列号
        public string inputTime;      //进场时间
        public string outputTime;     //出场时间
        public int parkCount;      //停车时长
        public string rsv1;          //预留1 
        public string rsv2;          //预留2
    }

    public class SendCarOutResult
    {
        public string result;       //结果
        public string rsv1;          //预留1 
        public string rsv2;		//预留2
    }
    #endregion
}
