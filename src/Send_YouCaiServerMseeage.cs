/*
 * Reports vehicle entries, exits and off-terminal payments to a remote parking platform, and asks
 * it for payment status, each as one request and reply over a new TCP connection. Every sender
 * builds a request model with a transaction code and the configured park number and source, then
 * serializes it to JSON. Operat.GetJsonDataFormat turns that JSON into bytes, and
 * SendServerMessage sends them to ConfigInfo.SendServiceIP and SendServicePort and gathers the
 * reply text. The sender then strips newlines from the reply, runs it through Operat.Decrypt and
 * deserializes the result. SendParkingMessage dispatches to these senders by FunctionNo, and
 * YouCaiQueryPay weighs a payment query against locally recorded charges to decide whether a car
 * may leave.
 */
using ACS_Parking.BLL;
using ACS_Parking.Commons;
using ACS_Parking.Model;
using PakingVideo_ParkingCharge;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Util;

namespace Parking_UploadDataToYouCaiService
{
    /// <summary>
    /// Methods share the fields below, so calls on one instance use the same Operat helper and the
    /// same modelpay object.
    /// </summary>
    public class Send_YouCaiServerMseeage
    {
        //后付费用户实体
        private ACS_Parking.Model.tc_youcaipayafter modelpay = new ACS_Parking.Model.tc_youcaipayafter();
        /// <summary>
        /// Writes modelpay rows into the after-payment table. Add returning false is only logged.
        /// </summary>
        private ACS_Parking.BLL.tc_youcaipayafter bllpay = new ACS_Parking.BLL.tc_youcaipayafter();
        //声明Operation类
        private YouCaiOperation Operat = new YouCaiOperation();
        private ACS_Parking.BLL.pb_dictype bll_dic = new ACS_Parking.BLL.pb_dictype();
        /// <summary>
        /// 发Socket抓拍图片数据信息
        /// </summary>
        /// <param name="sendbuffer"></param>
        /// <returns></returns>
        public  bool SendServerMessage(byte[] sendbuffer,out string resultReceive)
        {
            // Set first so that every path, including the exception paths, hands back an empty
            // string rather than null. Callers call Contains on it without checking for null.
            resultReceive = "";
            bool IsSuccess = false;
            // A new socket is made for each call, so each request is its own connect, send,
            // receive and close exchange.
            Socket tcpSendClient = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);//声明客户端的Socket对象
            try
            {
                // A malformed SendServiceIP makes IPAddress.Parse throw. The general catch below
                // logs it, and the call returns false.
                IPAddress ip = IPAddress.Parse(ConfigInfo.SendServiceIP);//绑定服务器的IP地址
                IPEndPoint clientIpe = new IPEndPoint(ip, ConfigInfo.SendServicePort);//服务器的IP地址和端口号
                // Each Receive blocks for at most 10 seconds. A timeout raises a SocketException,
                // which is caught below, so the call returns false while resultReceive still holds
                // any partial text already decoded.
                tcpSendClient.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 10 * 1000);//设置接收数据的超时时间
                tcpSendClient.Connect(clientIpe);//连接到服务器
                // The whole request goes out in one Send call, and the reply is read only after
                // it.
                tcpSendClient.Send(sendbuffer, sendbuffer.Length, SocketFlags.None);//实现发送数据给服务器
                if (tcpSendClient.Connected)
                {
                    //客户端实现接收代码
                    byte[] rev_buffer = new byte[1024 * 64];//接收返回数据的字节数组
                    // Received bytes pile up here across reads, so a reply split over several
                    // packets is decoded as one whole on each pass.
                    List<byte> listResult = new List<byte>();//用来数据返回结果集
                    int length;//实际接收到的有效字节数
                    // Reads until the reply decrypts, as it then is whole, or the server closes the connection.
                    while (true)
                    {
                        if (tcpSendClient == null)
                        {
                            break;
                        }
                        //客户端使用Recieve方法接收返回的字节数组
                        length = tcpSendClient.Receive(rev_buffer, rev_buffer.Length, SocketFlags.None);
                        // Zero bytes means the server closed its side. The loop then ends with
                        // whatever was gathered, which may be nothing.
                        if (length == 0)
                        {
                            break;
                        }

                        //将收到的数据包添加到buffer的末尾
                        for (int i = 0; i < length; i++)
                            listResult.Add(rev_buffer[i]);
                        //转化成字符串
                        resultReceive = Encoding.Default.GetString(listResult.ToArray());
                        if (Operat.Decrypt(resultReceive) != "") break;
                    }
                    // Set once the loop exits, whether a decryptable reply arrived or the server
                    // closed. Callers examine the reply text itself rather than trusting this flag
                    // for its content.
                    IsSuccess = true;
                    //获取服务器IP和端口地址
                    EndPoint point = tcpSendClient.RemoteEndPoint;
                    // Only the first received byte goes into the log. If nothing was received,
                    // indexing listResult throws, and the general catch turns the result back to
                    // false.
                    IPEndPoint iPEndPoint = (IPEndPoint)point;
                    string ipAddress = iPEndPoint.Address.ToString();
                    string port = iPEndPoint.Port.ToString();
                    //写入日志
                    LogFile.WriteLogMessage("收到:" + ipAddress + ":" + port + "\n" + listResult[0]);
                }
            }
            catch (SocketException ex)
            {
                LogFile.WriteLogMessage("客户端socket套接字错误," + ex.ToString());
                IsSuccess = false;
            }
            catch (Exception exp)
            {
                // Any non-socket failure is logged together with the configured server IP.
                LogFile.WriteLogMessage("客户端发送抓拍图片失败，服务IP:" + ConfigInfo.SendServiceIP + " | " + exp.ToString());
                IsSuccess = false;
            }
            finally
            {
                //关闭之前释放资源
                if (tcpSendClient != null && tcpSendClient.Connected)
                {
                    // Runs on success and on failure alike. A socket that never connected skips
                    // this block.
                    tcpSendClient.Shutdown(SocketShutdown.Both);
                    tcpSendClient.Dispose();
                    tcpSendClient = null;
                }
            }
            // True only when the connection was made and the receive loop finished without an
            // exception.
            return IsSuccess;
        }
        /// <summary>
        /// 发送停车信息到优财平台
        /// </summary>
        /// <param name="obj"></param>
        public void SendParkingMessage(object obj)
        {
            // The object parameter is cast with as. A null, or a value of another type, makes the
            // method do nothing.
            SendDataToYouCai dataModel = obj as SendDataToYouCai;
            bool IsSuccess = false;//发送状态
            bool Ispayment = false;//是否支持支付
            string resMessage = "";//返回消息提示
            if (dataModel != null)
            {                
                // FunctionNo picks the request: 07110001 sends an entry, 07110003 uploads a
                // payment and 07110004 sends an exit. 07110002 and any other value send nothing.
                switch (dataModel.FunctionNo)
                {
                    case "07110001":
                        // IsLongUser only chooses the settType value in the entry request.
                        IsSuccess = SendInParkingMessage(dataModel.CarCode, dataModel.InTime, dataModel.ImagePath, dataModel.IsLongUser);
                        break;
                    case "07110002":
                        break;
                    //【优财】支持支付
                    case "07110003":
                        // Called once here, and SendPaymentInfo does its own resends of up to four
                        // more attempts. Only its transport flag lands in IsSuccess.
                        IsSuccess = SendPaymentInfo(dataModel.AcountNo, dataModel.CarCode, dataModel.InTime, dataModel.OutTime, dataModel.PayType, dataModel.Amount, out Ispayment, out resMessage);
                        break;
                    //【优财】不支持支付
                    case "07110004":
                        bool isOutSuccess = false;
                        // The returned flag is the transport result. isOutSuccess, the platform's
                        // 00 verdict, does not drive the retries below.
                        IsSuccess = SendCarOutInfo(dataModel.CarCode, dataModel.InTime, dataModel.OutTime, out isOutSuccess);
                        if (!IsSuccess)
                        {
                            // i runs from 0 to 3, so a failed first send gets up to four more
                            // attempts, five in all, 100 ms apart. Each failed retry writes an
                            // error log line.
                            for (int i = 0; i <= 3; i++)
                            {
                                IsSuccess = SendCarOutInfo(dataModel.CarCode, dataModel.InTime, dataModel.OutTime, out isOutSuccess);
                                if (IsSuccess)
                                {
                                    break;
                                }
                                else
                                {
                                    LogFile.WriteErrorLogMessage("上传车辆出场信息到优财平台失败！");
                                }
                                Thread.Sleep(100);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// 发送进场信息到优财平台
        /// </summary>
        /// <param name="CarCode"></param>
        /// <param name="InTime"></param>
        /// <returns></returns>
        public bool SendInParkingMessage(string CarCode,DateTime InTime,string ImagePath,bool IsLongUser)
        {            
            string resultReceive = "";
            bool IsSendSuccess = false;
            try
            {
                InParkingData InModel = new InParkingData();
                // Fixed fields: the transaction code, park number and source from configuration,
                // with inputType and imageType 00. Times are formatted yyyyMMddHHmmss on a 24-hour
                // clock, so always 14 digits.
                InModel.transCode = "07110001";
                InModel.parkNo = ConfigInfo.YouCaiParkID;
                InModel.datasrc = ConfigInfo.ParkingAddress;
                InModel.inputType = "00";
                InModel.mediaNo = CarCode;
                InModel.inputTime = InTime.ToString("yyyyMMddHHmmss");
                InModel.imageType = "00";
                // The image path is sent only when one is given. Backslashes become slashes, the
                // /Capture_Images segment is removed, and SendImagePath is put in front:
                // \Capture_Images\cam1\a.jpg becomes SendImagePath followed by /cam1/a.jpg. The
                // removal only matches the segment when a slash comes before it.
                if (ImagePath != null && ImagePath != "")
                    InModel.imageDate = ConfigInfo.SendImagePath + ImagePath.Replace("\\", "/").Replace("/Capture_Images", "");
                // settType marks the vehicle: 00 for an ordinary entry, 01 for a long-term user.
                if (!IsLongUser)
                {
                    InModel.settType = "00";//优财抬头传全拼
                }
                else
                {
                    InModel.settType = "01";//此处抬头改为新抬头01-长期用户
                }

                InModel.rsv1 = "";
                InModel.rsv2 = "";
                string jsonIn = JSONConvert.GetJson(InModel);
                // Turns escaped slashes from the serializer back into plain ones, so the image
                // path reaches the server exactly as built above.
                jsonIn = jsonIn.Replace("\\/", "/");
                byte[] sendbuffer = Operat.GetJsonDataFormat(jsonIn);
                LogFile.WriteLogMessage("【优财】发送优财进场信息数据：" + jsonIn);
                //发送Socket数据
                IsSendSuccess = SendServerMessage(sendbuffer, out resultReceive);
                //此处需要截取返回结果，把\n去掉
                if (resultReceive.Contains("\n"))
                {
                    // Newlines are removed throughout the string, not only at its end, before the
                    // text is decrypted.
                    resultReceive = resultReceive.Replace("\n", "");
                }
                //返回结果后获取上传结果
                if (resultReceive != null && resultReceive != "")
                {
                    // The else branch logs only when the reply is empty, meaning the send failed
                    // or the server closed without data. A non-empty reply is decrypted and parsed
                    // even if SendServerMessage returned false after a timeout.
                    string resultJson = Operat.Decrypt(resultReceive);
                    LogFile.WriteLogMessage("【优财】接收优财进场信息数据：" + resultJson + "Socket发送是否成功：" + IsSendSuccess);
                    InparkResult result = JSONConvert.JsonDeserialize<InparkResult>(resultJson);
                    if (result != null)
                    {
                        // A payType of 01 in the entry reply marks an after-payment vehicle. The
                        // entry is then recorded locally, with the entry time stored as Crdtm.
                        if (result.payType == "01")
                        {
                            //添加数据到后付费用户表中
                            modelpay.CarCode = CarCode;
                            modelpay.ImagePath = ImagePath;
                            modelpay.Crdtm = InTime;
                            modelpay.remark = "";
                            // A failed insert is only logged, and the method still returns the
                            // transport result.
                            if (!bllpay.Add(modelpay))
                            {
                                LogFile.WriteLogMessage("添加后付费用户失败！");
                            }
                        }
                    }

                }
                else
                {
                    LogFile.WriteLogMessage("发送进场信息失败" + resultReceive);
                }

            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("发送进场信息失败！" + ex);
            }
            // Says whether the socket exchange completed, not whether the platform accepted the
            // entry or the local insert succeeded.
            return IsSendSuccess;
        }

        /// <summary>
        /// 查询支付状态
        /// </summary>
        /// <param name="acountNo"></param>
        /// <param name="CarCode"></param>
        /// <param name="InTime"></param>
        /// <returns></returns>
        public QueryPaymentResult SendQueryPay(string acountNo, string CarCode, DateTime InTime)
        {
            // Stays null on an empty reply or any exception, and YouCaiQueryPay reads that as no
            // answer.
            QueryPaymentResult reslutModel = null;
            string resultReceive = "";
            bool IsSendSuccess = false;
            try
            {
                QueryPayment QPModel = new QueryPayment();
                QPModel.transCode = "07110002";
                QPModel.parkNo = ConfigInfo.YouCaiParkID;
                QPModel.datasrc = ConfigInfo.ParkingAddress;
                QPModel.acountNo = acountNo;
                QPModel.inputType = "00";
                QPModel.mediaNo = CarCode;
                // The entry time here has to match the one reported at entry, in the same 14-digit
                // format, for the platform to identify the stay.
                QPModel.inputTime = InTime.ToString("yyyyMMddHHmmss");
                QPModel.rsv1 = "";
                QPModel.rsv2 = "";
                string jsonQP = JSONConvert.GetJson(QPModel);
                byte[] sendbuffer = Operat.GetJsonDataFormat(jsonQP);
                LogFile.WriteLogMessage("【优财】查询支付状态发送数据：" + jsonQP);
                //发送Socket数据
                IsSendSuccess = SendServerMessage(sendbuffer, out resultReceive);
                //此处需要截取返回结果，把\n去掉
                if (resultReceive.Contains("\n"))
                {
                    resultReceive = resultReceive.Replace("\n", "");
                }
                //返回结果后获取上传结果
                if (resultReceive != null && resultReceive != "")
                {
                    string resultJson = Operat.Decrypt(resultReceive);
                    LogFile.WriteLogMessage("【优财】查询支付状态接收数据：" + resultJson + "Socket发送是否成功：" + IsSendSuccess);
                    // The deserialized model is returned unchanged. Its payType and paidAmount are
                    // interpreted by YouCaiQueryPay.
                    reslutModel = JSONConvert.JsonDeserialize<QueryPaymentResult>(resultJson);
                }
                else
                {
                    LogFile.WriteLogMessage("查询支付状态失败" + resultReceive);
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("查询支付状态失败！" + ex);
            }
            return reslutModel;
        }
        /// <summary>
        /// 非终端缴费信息上传
        /// </summary>
        /// <param name="aountNo">流水号</param>
        /// <param name="CarCode">有牌车:车牌号,无牌车:车架后6位</param>
        /// <param name="InTime">进场时间</param>
        /// <param name="OutTime">出场时间</param>
        /// <param name="PayType">支付方式00-现金01-微信02-支付宝03-银联04-QQ</param>
        /// <param name="amount">缴费金额</param>
        /// <returns></returns>
        public bool SendPaymentInfo(string aountNo, string CarCode, DateTime InTime, DateTime OutTime, string PayType, int amount, out bool isPaySuccess, out string resMessage)
        {
            isPaySuccess = false;//支付状态
            string resultReceive = "";
            bool IsSendSuccess = false;
            resMessage = "";
            try
            {
                // Parking time in whole seconds, summed from the positive parts of the span. For
                // example, 1 day, 2 h, 3 min and 4 s gives 86400 + 7200 + 180 + 4 = 93784.
                // Milliseconds are dropped. When OutTime comes before InTime every part is
                // negative, so the count stays 0.
                int parkCount = 0;
                TimeSpan time = OutTime - InTime;
                if (time.Days > 0) parkCount += time.Days * 24 * 3600;
                if (time.Hours > 0) parkCount += time.Hours * 3600;
                if (time.Minutes > 0) parkCount += time.Minutes * 60;
                if (time.Seconds > 0) parkCount += time.Seconds;
                //创建实体
                PaymentInfo PayModel = new PaymentInfo();
                PayModel.transCode = "07110003";
                PayModel.parkNo = ConfigInfo.YouCaiParkID;
                PayModel.acountNo = aountNo;
                PayModel.datasrc = ConfigInfo.ParkingAddress;
                PayModel.inputType = "00";
                PayModel.mediaNo = CarCode;
                PayModel.payType = PayType;
                // amount is passed through as the integer the caller supplies, with no conversion
                // here.
                PayModel.amount = amount;
                PayModel.outputTime = OutTime.ToString("yyyyMMddHHmmss");
                PayModel.inputTime = InTime.ToString("yyyyMMddHHmmss");
                PayModel.parkCount = parkCount;
                PayModel.rsv1 = "";
                PayModel.rsv2 = "";
                string jsonPay = JSONConvert.GetJson(PayModel);
                byte[] sendbuffer = Operat.GetJsonDataFormat(jsonPay);
                LogFile.WriteLogMessage("【优财】非终端缴费信息发送数据：" + jsonPay);
                //发送Socket数据
                IsSendSuccess = SendServerMessage(sendbuffer, out resultReceive);
                //【7月11号修改】增加发送3次,每次间隔1s
                for (int i = 0; i <= 3; i++)
                {
                    if (!IsSendSuccess)
                    {
                        LogFile.WriteLogMessage("【优财】非终端缴费信息发送数据：" + i + "次" + jsonPay);
                        IsSendSuccess = SendServerMessage(sendbuffer, out resultReceive);
                    }
                    else
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }

                //此处需要截取返回结果，把\n去掉
                if (resultReceive.Contains("\n"))
                {
                    resultReceive = resultReceive.Replace("\n", "");
                }
                //返回结果后获取上传结果
                if (resultReceive != null && resultReceive != "")
                {
                    string resultJson = Operat.Decrypt(resultReceive);
                    LogFile.WriteLogMessage("【优财】非终端缴费信息接收数据：" + resultJson + "Socket发送是否成功：" + IsSendSuccess);
                    PaymentInfoResult result = JSONConvert.JsonDeserialize<PaymentInfoResult>(resultJson);
                    if (result != null)
                    {
                        // Only 00 counts as an accepted payment. Any other result copies rsv1 into
                        // resMessage as the server's message.
                        if (result.result == "00")
                        {
                            //请求结果：00-成功-可以执行出场01-失败
                            isPaySuccess = true;

                        }
                        else
                        {
                            resMessage = result.rsv1;//返回提示信息
                        }
                    }

                }
                else
                {
                    // An empty reply after all attempts leaves isPaySuccess false and resMessage
                    // empty.
                    LogFile.WriteLogMessage("非终端缴费信息返回结果为" + resultReceive);
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("非终端缴费信息失败" + ex);
            }
            // This returns the transport flag. The platform's verdict is in isPaySuccess, so
            // callers must read that out value to know whether the car may exit.
            return IsSendSuccess;
        }

        /// <summary>
        /// 非终端缴费信息上传--异步调用
        /// </summary>
        /// <param name="aountNo">流水号</param>
        /// <param name="CarCode">有牌车:车牌号,无牌车:车架后6位</param>
        /// <param name="InTime">进场时间</param>
        /// <param name="OutTime">出场时间</param>
        /// <param name="PayType">支付方式00-现金01-微信02-支付宝03-银联04-QQ</param>
        /// <param name="amount">缴费金额</param>
        /// <returns></returns>
        public delegate bool SendPayInfo(string aountNo, string CarCode, DateTime InTime, DateTime OutTime, string PayType, int amount, out string resMessage);
        /// <summary>
        /// Runs DSendPaymentInfo with BeginInvoke on a pool thread and at once blocks on EndInvoke.
        /// The caller therefore waits for the whole exchange, retries included, and resMessage is
        /// filled from EndInvoke.
        /// </summary>
        public bool DSendPayInfo(string aountNo, string CarCode, DateTime InTime, DateTime OutTime, string PayType, int amount, out string resMessage)
        {
            bool isPaySuccess = false;//支付状态
            resMessage = "";
            try
            {
                SendPayInfo psendPayInfo = new SendPayInfo(DSendPaymentInfo);
                IAsyncResult res = psendPayInfo.BeginInvoke(aountNo, CarCode, InTime, OutTime, PayType, amount, out resMessage, null, null);
                isPaySuccess = psendPayInfo.EndInvoke(out resMessage,res);
            }
            catch (Exception ex)
            {
                // An exception coming out of the delegate, including one rethrown by EndInvoke,
                // leaves the result false and resMessage as EndInvoke left it.
                LogFile.WriteLogMessage("调用非终端缴费委托失败！" + ex);
            }
            return isPaySuccess;
        }
        /// <summary>
        /// 非终端缴费信息上传--异步调用
        /// </summary>
        /// <param name="aountNo">流水号</param>
        /// <param name="CarCode">有牌车:车牌号,无牌车:车架后6位</param>
        /// <param name="InTime">进场时间</param>
        /// <param name="OutTime">出场时间</param>
        /// <param name="PayType">支付方式00-现金01-微信02-支付宝03-银联04-QQ</param>
        /// <param name="amount">缴费金额</param>
        /// <returns></returns>
        public bool DSendPaymentInfo(string aountNo, string CarCode, DateTime InTime, DateTime OutTime, string PayType, int amount, out string resMessage)
        {
            // Builds the same request, resends and parsing as SendPaymentInfo, but returns the
            // platform's verdict instead of the transport flag. A send that completes with a
            // non-00 result therefore returns false, with rsv1 in resMessage.
            bool IsSuccess = false;//支付状态
            string resultReceive = "";
            bool IsSendSuccess = false;
            resMessage = "";
            try
            {
                int parkCount = 0;
                TimeSpan time = OutTime - InTime;
                // Same seconds count as in SendPaymentInfo, and 0 for a span that runs backwards.
                if (time.Days > 0) parkCount += time.Days * 24 * 3600;
                if (time.Hours > 0) parkCount += time.Hours * 3600;
                if (time.Minutes > 0) parkCount += time.Minutes * 60;
                if (time.Seconds > 0) parkCount += time.Seconds;
                //创建实体
                PaymentInfo PayModel = new PaymentInfo();
                PayModel.transCode = "07110003";
                PayModel.parkNo = ConfigInfo.YouCaiParkID;
                PayModel.acountNo = aountNo;
                PayModel.datasrc = ConfigInfo.ParkingAddress;
                PayModel.inputType = "00";
                PayModel.mediaNo = CarCode;
                PayModel.payType = PayType;
                PayModel.amount = amount;
                PayModel.outputTime = OutTime.ToString("yyyyMMddHHmmss");
                PayModel.inputTime = InTime.ToString("yyyyMMddHHmmss");
                PayModel.parkCount = parkCount;
                PayModel.rsv1 = "";
                PayModel.rsv2 = "";

                string jsonPay = JSONConvert.GetJson(PayModel);
                byte[] sendbuffer = Operat.GetJsonDataFormat(jsonPay);
                LogFile.WriteLogMessage("【优财】非终端缴费信息发送数据：" + jsonPay);
                //发送Socket数据
                IsSendSuccess = SendServerMessage(sendbuffer, out resultReceive);
                //【7月11号修改】增加发送3次,每次间隔1s
                for (int i = 0; i <= 3; i++)
                {
                    if (!IsSendSuccess)
                    {
                        LogFile.WriteLogMessage("【优财】非终端缴费信息发送数据：" + i + "次" + jsonPay);
                        IsSendSuccess = SendServerMessage(sendbuffer, out resultReceive);
                    }
                    else
                    {
                        break;
                    }
                    System.Threading.Thread.Sleep(1000);
                }

                //此处需要截取返回结果，把\n去掉
                if (resultReceive.Contains("\n"))
                {
                    resultReceive = resultReceive.Replace("\n", "");
                }
                //返回结果后获取上传结果
                if (resultReceive != null && resultReceive != "")
                {
                    string resultJson = Operat.Decrypt(resultReceive);
                    LogFile.WriteLogMessage("【优财】非终端缴费信息接收数据：" + resultJson + "Socket发送是否成功：" + IsSendSuccess);
                    PaymentInfoResult result = JSONConvert.JsonDeserialize<PaymentInfoResult>(resultJson);
                    if (result != null)
                    {
                        if (result.result == "00")
                        {
                            //请求结果：00-成功-可以执行出场01-失败
                            IsSuccess = true;

                        }
                        else
                        {
                            resMessage = result.rsv1;//返回提示信息
                        }
                    }

                }
                else
                {
                    // Reached when every attempt produced no text. The method then returns false
                    // with resMessage empty.
                    LogFile.WriteLogMessage("非终端缴费信息返回结果为" + resultReceive);
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("非终端缴费信息失败" + ex);
            }
            // False on transport failure, an empty or unparseable reply, a non-00 result or an
            // exception.
            return IsSuccess;
        }

        /// <summary>
        /// 上传车辆出场信息
        /// </summary>
        /// <param name="CarCode"></param>
        /// <param name="InTime"></param>
        /// <param name="OutTime"></param>
        public bool SendCarOutInfo(string CarCode, DateTime InTime, DateTime OutTime, out bool isPaySuccess)
        {
            // The out flag is the exit verdict and is set only from a parsed reply whose result is
            // 00. The return value is the transport result.
            isPaySuccess = false;//返回结果
            string resultReceive = "";
            bool IsSendSuccess = false;
            try
            {
                int parkCount = 0;
                TimeSpan time = OutTime - InTime;
                if (time.Days > 0) parkCount += time.Days * 24 * 3600;
                if (time.Hours > 0) parkCount += time.Hours * 3600;
                if (time.Minutes > 0) parkCount += time.Minutes * 60;
                if (time.Seconds > 0) parkCount += time.Seconds;
                // The exit request carries only the plate, both times and the seconds count. It
                // has no account number, payment fields or rsv fields.
                SendCarOutInfo OutModel = new SendCarOutInfo();
                OutModel.transCode = "07110004";//固定信息
                OutModel.datasrc = ConfigInfo.ParkingAddress;//固定信息
                OutModel.parkNo = ConfigInfo.YouCaiParkID;//固定信息
                OutModel.mediaNo = CarCode;
                OutModel.inputTime = InTime.ToString("yyyyMMddHHmmss");
                OutModel.outputTime = OutTime.ToString("yyyyMMddHHmmss");
                OutModel.parkCount = parkCount;
                string jsonOut = JSONConvert.GetJson(OutModel);
                byte[] sendbuffer = Operat.GetJsonDataFormat(jsonOut);
                LogFile.WriteLogMessage("【优财】车辆出场发送数据：" + jsonOut);
                //发送Socket数据
                IsSendSuccess = SendServerMessage(sendbuffer, out resultReceive);
                //此处需要截取返回结果，把\n去掉
                if (resultReceive.Contains("\n"))
                {
                    resultReceive = resultReceive.Replace("\n", "");
                }
                //返回结果后获取上传结果
                if (resultReceive != null && resultReceive != "")
                {
                    string resultJson = Operat.Decrypt(resultReceive);
                    LogFile.WriteLogMessage("【优财】车辆出场接收数据：" + resultJson + "Socket发送是否成功：" + IsSendSuccess);
                    // Only a result of 00 sets isPaySuccess. Any other result leaves it false and
                    // gives no message to the caller.
                    SendCarOutResult result = JSONConvert.JsonDeserialize<SendCarOutResult>(resultJson);
                    if (result != null)
                    {
                        if (result.result == "00")
                        {
                            isPaySuccess = true;
                        }
                    }
                }
                else
                {
                    LogFile.WriteLogMessage("上传车辆出场信息返回结果为" + resultReceive);
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("上传车辆出场信息失败" + ex);
            }
            // A false return is what makes SendParkingMessage retry, whatever result the platform
            // gave.
            return IsSendSuccess;
        }

        /// <summary>
        /// Sends a fixed JSON request through the same encoding, socket exchange and decryption
        /// path as the other senders, then discards the decrypted text.
        /// </summary>
        public void test()
        {
            string resultReceive;
            string sendJson = "{\"parkNo\":\"01\",\"datasrc\":\"优财\",\"rsv1\":\"\",\"imageType\":\"00\",\"mediaNo\":\"浙A191C8\",\"rsv2\":\"\",\"transCode\":\"07100003\"}";
            byte[] sendbuffer = Operat.GetJsonDataFormat(sendJson);
            SendServerMessage(sendbuffer,out resultReceive);
            if (resultReceive.Contains("\n"))
            {
                resultReceive = resultReceive.Replace("\n", "");
            }
            //返回结果后获取上传结果
            if (resultReceive != null && resultReceive != "")
            {
                string resultJson = Operat.Decrypt(resultReceive);
            }
        }

        /// <summary>
        /// 委托调用YouCaiQueryPay接口--异步调用
        /// </summary>
        /// <param name="acountNo"></param>
        /// <param name="CarCode"></param>
        /// <param name="InTime"></param>
        /// <returns></returns>
        public delegate QueryPaymentResult DelegateQueryPay(string acountNo, string CarCode, DateTime InTime);


        /// <summary>
        /// 优财查询支付信息接口
        /// </summary>
        /// <param name="acountNo">流水号</param>
        /// <param name="CarCode">有牌车:车牌号,无牌车:车架后6位</param>
        /// <param name="InTime">进场时间</param>
        /// <param name="ReceivableAmount">本次缴费金额</param>
        /// <returns></returns>
        public bool YouCaiQueryPay(string acountNo, string CarCode, DateTime InTime, decimal ReceivableAmount, int ParkingLoteID)
        {
            // Decides whether the car may leave by comparing the platform's paid amount with the
            // charges due. It returns false for a null reply, for payType 01 and for any payType
            // other than 00.
            bool IsPaySuccess = false;
            //异步调用查询支付状态接口
            DelegateQueryPay delegateQuery = new DelegateQueryPay(SendQueryPay);
            // BeginInvoke followed at once by EndInvoke runs SendQueryPay on a pool thread while
            // this thread waits, so the call behaves synchronously.
            IAsyncResult res = delegateQuery.BeginInvoke(acountNo, CarCode, InTime,null,null);
            //获取异步调用的返回值
            QueryPaymentResult reslutModel = delegateQuery.EndInvoke(res);
            if (reslutModel != null)
            {
                // Only payType 00 compares amounts. The charge that Get_ReceivedCharegeByCarCode
                // returns for this plate, lot and entry time is added to the amount due now.
                if (reslutModel.payType == "00")
                {
                    //流水未支付,查询是否有交班数据，如果有交班数据需要加上之前缴纳的费用
                    decimal paidMoney = 0;
                    decimal SumPaidMoney = 0;//查询出的流水已经缴费金额
                    decimal discountMoney = 0;//折扣金额
                    //根据车牌号查询是否有未交班优惠金额
                    paidMoney = new HolidaysMoney().Get_ReceivedCharegeByCarCode(CarCode, ParkingLoteID, InTime, ref discountMoney, "");
                    // Both branches come to paidMoney + ReceivableAmount, since paidMoney is 0 in
                    // the else case.
                    if (paidMoney != 0)
                    {
                        SumPaidMoney = paidMoney + ReceivableAmount;
                    }
                    else
                        SumPaidMoney = ReceivableAmount;
                    decimal paidAmount = 0;// the paid amount of the reply; 0 when it is empty or missing
                    // A missing or non-numeric paidAmount parses as 0, so any positive total then
                    // fails the check. For example, 5 already collected plus 10 due gives 15: a
                    // paidAmount of 15.00 passes, and 12 fails.
                    decimal.TryParse(reslutModel.paidAmount, out paidAmount);
                    //利用获取到的总费用和流水中的已付金额做比较，如果比paidAmount大，说明前面交了部分费用，后面未交费用
                    if (SumPaidMoney <= paidAmount)
                    {
                        //流水已支付-可出场
                        IsPaySuccess = true;
                    }
                    else
                    {
                        // 当已付金额小于相应费用(应付金额或者优惠后金额,该字段根据实际收费规则确定)，无需出场
                        IsPaySuccess = false;
                    }
                }
                else if (reslutModel.payType == "01")
                {
                    //免费出场
                    IsPaySuccess = false;
                }
                // Logged only for a non-null reply. A null reply takes the else branch, and the
                // result stays false.
                Util.LogFile.WriteLogMessage("优财支付状态接口返回结果为:{ 流水号"
                        + reslutModel.acountNo + "，支付金额" + reslutModel.paidAmount + "，付款时间" + reslutModel.payTime + "，付款类型"
                        + reslutModel.payType + "，响应结果" + reslutModel.result + "}");
            }
            else
                Util.LogFile.WriteLogMessage("优财接口返回支付结果为空！");
            // True only on the payType 00 path when the total is at most the parsed paid amount.
            return IsPaySuccess;
        }
    }
}
