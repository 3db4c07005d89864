using System;

namespace Parking_UploadDataToYouCaiService
{
    public class SendDataToYouCai
    {
        public string FunctionNo;//功能号
        public string CarCode;//车牌号
        public string ImagePath;//图片路径
        public string AcountNo;//账单编号
        public DateTime InTime;//进入时间
        public DateTime OutTime;//离开时间
        public string PayType;//付款方式
        /// <summary>
        /// Whole number, unlike the string amounts in the reply classes.
        /// </summary>
        public int Amount;//付款金额
        public bool isPaySuccess;//是否支付成功
        public bool IsLongUser;//是否是长租客户
        /// <summary>
        /// Holds a delegate, so the value is worked out each time it is called rather than stored.
        /// </summary>
        public Func<bool> Is_F_T; //是否有F--T模式
    }
}
