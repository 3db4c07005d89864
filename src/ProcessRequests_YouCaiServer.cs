/*
 * Answers the YouCai payment platform's requests for a parking lot: basic lot information, the fee
 * due for a car, a payment notice, and a check on whether a payment was recorded. The three
 * request handlers decrypt the incoming text with YouCaiOperation and deserialize it into a
 * request object, while QueryParkInfo takes no input. The handlers then use the BLL objects for
 * lots, entry records, charge records and stored YouCai payments to fill a reply object with a
 * result code. That reply is logged as JSON and returned in the byte form produced by
 * GetJsonDataFormat, or as null if an exception was caught and logged.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ACS_Parking.BLL;
using ACS_Parking.Model;
using ACS_Parking.Commons;
using Util;
using PakingVideo_ParkingCharge;
using System.Globalization;

namespace Parking_UploadDataToYouCaiService
{
    public class ProcessRequests_YouCaiServer
    {
        /// <summary>
        /// Shared by all handlers, both for decrypting requests and for turning the reply JSON into
        /// the returned bytes.
        /// </summary>
        YouCaiOperation Operat = new YouCaiOperation();
        /// <summary>
        /// 接收优财查询停车场基本信息
        /// </summary>
        public byte[] QueryParkInfo()
        {
            // Stays null if anything below throws, since the catch only logs.
            byte[] JsonBytes = null;
            ACS_Parking.Model.tc_parkinglotinfo model = new ACS_Parking.Model.tc_parkinglotinfo();
            try
            {
                ReturnParkInfo ReturnPark = new ReturnParkInfo();
                // Only lots whose ParentId is '0' are selected, and when several match only the
                // first row is used.
                DataSet ds = bll_lotInfo.GetList("ParentId='0'");
                if (ds != null && ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
                {
                    List<ACS_Parking.Model.tc_parkinglotinfo> mode = bll_lotInfo.DataTableToList(ds.Tables[0]);
                    model = mode[0];
                    // Address and name come from configuration, while the total and remaining
                    // space counts come from the database row.
                    ReturnPark.addr = ConfigInfo.ParkingAddress;
                    ReturnPark.parkName = ConfigInfo.YouCaiParkName;
                    ReturnPark.totalSpace = model.CountCw.ToString();
                    ReturnPark.surplusSpace = model.PrepCw.ToString();
                    ReturnPark.result = "00";
                    ReturnPark.rsv1 = "";
                    ReturnPark.rsv2 = "";
                }
                else
                {
                    // With no lot row, only the result code is set and the other reply fields keep
                    // their defaults.
                    ReturnPark.result = "01";
                }
                string Jsonstr = JSONConvert.GetJson(ReturnPark);
                LogFile.WriteLogMessage("优财查询停车场信息返回结果：" + Jsonstr);
                JsonBytes = Operat.GetJsonDataFormat(Jsonstr);
            }
            catch (Exception)
            {
                LogFile.WriteLogMessage("优财查询停车场信息失败");
            }

            return JsonBytes;
        }
        /// <summary>
        /// 优财接收查询收费信息
        /// </summary>
        public byte[] QueryParkCharge(string Json)
        {
            byte[] JsonBytes = null;
            ReturnQueryParkCharge ReturnParkCharge = new ReturnQueryParkCharge();
            //优财平台向停车场发送查询停放时长及应缴纳费用请求
            ACS_Parking.Model.tc_usercrdtm_in Sub_userCarIn = null;
            ACS_Parking.Model.tc_chargerecordinfo Sub_charge = new ACS_Parking.Model.tc_chargerecordinfo();
            try
            {
                string requestJson = Operat.Decrypt(Json);
                RequestQueryParkCharge RequestCharge = JSONConvert.JsonDeserialize<RequestQueryParkCharge>(requestJson);
                // mediaNo is used as the car plate for both lookups.
                if (RequestCharge!=null&&(RequestCharge.mediaNo != null))//接收查询费用请求
                {
                    Sub_charge = bll_charge.GetModelByCarCode(RequestCharge.mediaNo);//通过车辆的车牌号，查询收费表中相关信息
                    Sub_userCarIn = bll_usercrdtmin.GetModelByCarCode(RequestCharge.mediaNo);//获取车辆到入场表中相关信息
                }
                else
                {
                    ReturnParkCharge.result = "01";
                    LogFile.WriteLogMessage("查询收费记录接收优财记录异常！");
                }
                if (Sub_userCarIn != null)
                {
                    // Rebuilds the elapsed time in seconds from its positive parts, e.g. 1 day 2 h
                    // 3 min 4 s gives 86400 + 7200 + 180 + 4 = 93784. If the entry time is later
                    // than now, every part is negative and the count stays 0.
                    int stopCarTimeCount = 0;
                    TimeSpan ts = DateTime.Now - Sub_userCarIn.Crdtm;
                    if (ts.Days > 0)
                        stopCarTimeCount += ts.Days * 24 * 3600;
                    if (ts.Hours > 0)
                        stopCarTimeCount += ts.Hours * 3600;
                    if (ts.Minutes > 0)
                        stopCarTimeCount += ts.Minutes * 60;
                    if (ts.Seconds > 0)
                        stopCarTimeCount += ts.Seconds;
                    decimal fact = 0;
                    decimal payMoney = 0;
                    decimal discountTotal = 0;
                    decimal discountMoney = 0;
                    decimal discountConponMoney = 0;
                    int stopTime = 0;
                    string appendInfo = "";
                    // The fee is computed up to this moment, which is read slightly after the one
                    // used for timeCount above.
                    DateTime exitTime = DateTime.Now;
                    List<DateTime> listOverTime = new List<DateTime>();
                    // fact is the amount due in yuan; the other out values are computed by the
                    // charge class but not sent back.
                    fact = chargeClass.GetReceivableAmount(Sub_userCarIn, exitTime, ref payMoney, out discountTotal, out discountMoney, out discountConponMoney,
                        out stopTime, out appendInfo, out listOverTime, 0);
                    // The account number is the current time as a 14-digit timestamp, so two
                    // queries within the same second get the same number.
                    ReturnParkCharge.acountNo = DateTime.Now.ToString("yyyyMMddHHmmss");
                    ReturnParkCharge.mediaNo = Sub_userCarIn.CarCode;
                    ReturnParkCharge.inputTime = Sub_userCarIn.Crdtm.ToString("yyyyMMddHHmmss");
                    ReturnParkCharge.currentTime = exitTime.ToString("yyyyMMddHHmmss");
                    ReturnParkCharge.timeCount = stopCarTimeCount.ToString();
                    // Amounts are sent in cents, e.g. a fee of 12 becomes "1200"; the paid amount
                    // is reported as the full fee, with no discount.
                    ReturnParkCharge.amount = (fact * 100).ToString();
                    ReturnParkCharge.paidAmount = (fact * 100).ToString();
                    ReturnParkCharge.discAmount = "0";
                    ReturnParkCharge.result = "00";
                    // Rule IDs above 1000 are reported with settlement type "01", all others with
                    // "00".
                    if (Sub_userCarIn.ChargeRuleID > 1000)
                        ReturnParkCharge.settType = "01";
                    else
                        ReturnParkCharge.settType = "00";
                }
                else if (ReturnParkCharge.result != "01")
                {
                    // "02" means the request was valid but the car has no entry record.
                    ReturnParkCharge.result = "02";
                }

                string jsonReturn = JSONConvert.GetJson(ReturnParkCharge);
                LogFile.WriteLogMessage("优财查询收费信息返回结果:" + jsonReturn);
                JsonBytes = Operat.GetJsonDataFormat(jsonReturn);
            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("优财查询收费信息失败！" + ex);
            }
            return JsonBytes;
        }
        /// <summary>
        /// 优财平台向停车场推送缴费信息
        /// </summary>
        public byte[] ReceiveAdviceCharge(string json)
        {
            // Set by the charge save below and also by storing the notice, and both decide whether
            // the reply becomes "00".
            Boolean bResult = false;
            byte[] JsonBytes = null;
            bool isHaveChargeFlag = false;
            ACS_Parking.Model.tc_youcaichargeinfo model = new ACS_Parking.Model.tc_youcaichargeinfo();
            try
            {
                string requestJson = Operat.Decrypt(json);

                RequestAdviceCharge request = JSONConvert.JsonDeserialize<RequestAdviceCharge>(requestJson);
                ReturnAdviceCharge returnCharge = new ReturnAdviceCharge();
                // A notice already stored for this car and account number is flagged as a repeat:
                // it is neither saved as a charge nor stored again, and it is answered "03".
                if (request != null && bll_youcaicharge.IsExistByCarCode(request.mediaNo, request.acountNo))//判断记录是否存在
                {
                    //优财查询中流水号是唯一的，但是收费通知又会重复发送该条通知，所以需要进行判断(新方案添加不返回收费但是需要做出场处理)
                    isHaveChargeFlag = true;
                    LogFile.WriteLogMessage("流水号：" + request.acountNo + "已缴费");
                }
                if (request != null)
                {
                    if (request.acountNo != "" && request.mediaNo != "" && request.inputTime != "" && request.currentTime != "" && request.amount != "")
                    {
                        model.AcountNo = request.acountNo;
                        model.CarCode = request.mediaNo;
                        model.DataSrc = request.datasrc;
                        model.PayType = request.payType;
                        model.ParkNo = request.parkNo;
                        // Int32.Parse throws on a missing or non-numeric duration, which ends in
                        // the outer catch and a null return.
                        model.ParkCount = Int32.Parse(request.parkCount);//停车时长
                        // The platform sends cents, e.g. "1250" becomes 12.5.
                        model.Amount = decimal.Parse(request.amount) / 100;//停车金额
                        model.InputTime = GetTimeByString(request.inputTime);//入库时间
                        model.CurrentTime = GetTimeByString(request.currentTime);//缴费时间
                        // An unparseable payment time silently becomes the current time, because
                        // GetTimeByString falls back to it.
                        model.PayTime = GetTimeByString(request.payTime);//支付时间
                        model.rsv1 = request.payAcountNo;//第三方支付流水号

                        //更新收费记录
                        ChargeClassModelEx modelEx = new PakingVideo_ParkingCharge.ChargeClassModelEx();
                        // Marks the saved charge as coming from source "101".
                        modelEx.ChargeSource = "101";

                        // The car's entry record supplies the channel, lot, entry time, rule and
                        // serial for the charge.
                        ACS_Parking.Model.tc_usercrdtm_in _userCarIn = bll_usercrdtmin.GetModelByCarCode(request.mediaNo);
                        // The charge is saved only for a car still in the lot and only for a first
                        // notice; the duration is passed as text from Get_StopTime.
                        if (_userCarIn != null && !isHaveChargeFlag)
                        {
                            //更新收费信息
                            bResult = chargeClass.Save_BusinessByCarCode(0,
                                    decimal.Parse(request.amount) / 100, 0m, "",
                                    GetTimeByString(request.currentTime),
                                    request.mediaNo, 0, 101, _userCarIn.ChannelID, _userCarIn.ParkingLotID,
                                    _userCarIn.Crdtm,
                                    _userCarIn.ChargeRuleID,
                                    Get_StopTime(GetTimeByString(request.currentTime), _userCarIn.Crdtm),
                                    request.acountNo, decimal.Parse(request.amount) / 100, 0m, 0m, modelEx, _userCarIn.Serial);
                        }
                        else if (_userCarIn == null)
                        {
                            // Without an entry record no charge is saved, but the notice itself is
                            // still stored below.
                            LogFile.WriteLogMessage("优财平台返回数据没有查询到用户" + request.mediaNo + "的场内信息，");
                        }
                        // Stores the notice unless one of this car and acountNo is stored already
                        if (!isHaveChargeFlag && bll_youcaicharge.Add(model))
                        {
                            // Set even if the charge save above failed, so storing the notice
                            // alone is enough for success.
                            bResult = true;
                        }
                        else
                        {
                            // Also reached for repeats, whose code is replaced with "03" just
                            // below.
                            returnCharge.result = "01";
                        }
                        if (isHaveChargeFlag)
                        {
                            returnCharge.result = "03";
                        }
                        else
                        {
                            // Because bResult can come from the charge save, a successful save
                            // turns an earlier "01" from a failed store into "00".
                            if (bResult)
                            {
                                returnCharge.result = "00";
                            }
                        }
                    }
                    else
                    {
                        // Any required field that is an empty string rejects the notice with "01".
                        returnCharge.result = "01";
                    }
                }
                else
                    returnCharge.result = "01";
                string jsonReturn = JSONConvert.GetJson(returnCharge);
                LogFile.WriteLogMessage("优财缴费通知返回结果:" + jsonReturn);
                JsonBytes = Operat.GetJsonDataFormat(jsonReturn);
            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("接收优财缴费通知失败！" + ex);
            }
            return JsonBytes;
        }
        /// <summary>
        /// 优财查询缴费通知，查询有无收费记录
        /// </summary>
        /// <param name="Json"></param>
        /// <returns></returns>
        public byte[] ReceiveQueryAdviceCharge(string Json)
        {
            byte[] JsonBytes = null;
            try
            {
                string requestJson = Operat.Decrypt(Json);
                ReturnQueryAdviceCharge returnCharge = new ReturnQueryAdviceCharge();
                RequestQueryAdviceCharge request = JSONConvert.JsonDeserialize<RequestQueryAdviceCharge>(requestJson);
                // Requires a non-null account number and a non-empty plate before either table is
                // checked.
                if (request != null && request.acountNo != null && request.mediaNo != null && request.mediaNo != "")
                {
                    // The charge table is checked first, with the account number matched as the
                    // bar code, and the stored YouCai notices second; a match in either gives
                    // "00".
                    if (bll_charge.IsExistByCarCodeAndBarCode(request.mediaNo, request.acountNo))
                    {
                        returnCharge.result = "00";
                    }
                    else if (bll_youcaicharge.IsExistByCarCode(request.mediaNo, request.acountNo))//根据卡号来查(车牌号改为通过流水号卡号查询优财支付成功缴费记录是否存在)
                    {
                        returnCharge.result = "00";
                    }
                    else
                    {
                        // "01" means no payment with this plate and account number was found in
                        // either table.
                        returnCharge.result = "01";
                    }
                }
                else
                {
                    returnCharge.result = "01";
                    LogFile.WriteLogMessage("接收优财数据异常");
                }
                string jsonReturn = JSONConvert.GetJson(returnCharge);
                LogFile.WriteLogMessage("优财查询缴费通知返回结果:" + jsonReturn);
                JsonBytes = Operat.GetJsonDataFormat(jsonReturn);
            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("优财查询缴费通知失败！" + ex);
            }
            return JsonBytes;
        }
        /// <summary>
        /// 优财平台返回时间字符串转换时间格式
        /// </summary>
        /// <param name="str">yyyyMMddHHmmss</param>
        /// <returns></returns>
        public DateTime GetTimeByString(string str)
        {
            try
            {
                // Expects exactly 14 digits, year to seconds, e.g. "yyyyMMddHHmmss"; any other
                // form, or null, throws and lands in the catch.
                IFormatProvider _ifp = new CultureInfo("zh-CN");
                string sFormat = "yyyyMMddHHmmss";
                DateTime _date = DateTime.ParseExact(str, sFormat, _ifp);
                return _date;
            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("转换时间格式失败！" + ex);
                // Falling back to the current time keeps callers running but hides a bad timestamp
                // except in the log.
                return DateTime.Now;
            }
        }
        /// <summary>
        /// 停车时长
        /// </summary>
        /// <param name="CurrentTime">离场时间</param>
        /// <param name="InTime">入场时间</param>
        /// <returns></returns>
        public string Get_StopTime(DateTime CurrentTime, DateTime InTime)
        {
            string stopTime = null;
            try
            {
                // Both times are cut to whole minutes by a string round trip before subtracting,
                // e.g. 10:05:50 to 12:07:10 becomes 10:05 to 12:07, giving "2小时2分钟".
                CurrentTime = DateTime.Parse(CurrentTime.ToString("yyyy-MM-dd HH:mm"));
                InTime = DateTime.Parse(InTime.ToString("yyyy-MM-dd HH:mm"));
                TimeSpan ts = CurrentTime - InTime;
                // Under a day the text has hours and minutes, or only minutes when under an hour,
                // e.g. "2分钟"; from one day on it always has all three parts, e.g. "1天3小时0分钟".
                if (ts.Days == 0)
                {
                    stopTime = ts.Hours.ToString() + "小时" + ts.Minutes + "分钟";
                    if (ts.Hours == 0)
                    {
                        stopTime = ts.Minutes.ToString() + "分钟";
                    }
                }
                else
                {
                    stopTime = ts.Days.ToString() + "天" + ts.Hours.ToString() + "小时" + ts.Minutes.ToString() + "分钟";
                }
            }
            catch
            { }
            // Null if the round trip above threw, since the catch is empty.
            return stopTime;
        }
        /// <summary>
        /// Business-layer objects created once per instance and shared by all handlers above.
        /// </summary>
        ACS_Parking.BLL.tc_parkinglotinfo bll_lotInfo = new ACS_Parking.BLL.tc_parkinglotinfo();
        ACS_Parking.BLL.tc_chargerecordinfo bll_charge = new ACS_Parking.BLL.tc_chargerecordinfo();
        ACS_Parking.BLL.tc_youcaichargeinfo bll_youcaicharge = new ACS_Parking.BLL.tc_youcaichargeinfo();
        ACS_Parking.BLL.tc_usercrdtm_in bll_usercrdtmin = new ACS_Parking.BLL.tc_usercrdtm_in();
        /// <summary>
        /// Computes the fee due in QueryParkCharge and saves the paid charge in
        /// ReceiveAdviceCharge.
        /// </summary>
        ParkingChargeClass chargeClass = new ParkingChargeClass();
    }
}
