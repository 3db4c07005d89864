/*
 * Runs a blocking TCP server on the configured request port and gives each accepted connection its
 * own thread-pool worker. The worker collects the received bytes and decodes them as UTF-8. After
 * every read it tries to decrypt the whole collection, and once decryption yields text it parses
 * the JSON and dispatches on `transCode`. The shared request processor builds each reply, which is
 * written back on the same socket. The byte buffer is cleared after each handled message, so one
 * connection can carry several requests one after another. The processor, crypto helper and
 * dictionary objects are instance fields shared by every concurrent worker.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net.Sockets;
using System.Net;
using System.Security.Cryptography;
using encrypt_decrypt_net;
using System.Threading;
using Util;
using ACS_Parking.BLL;
using ACS_Parking.Model;
using ACS_Parking.Commons;
using System.Data;

namespace Parking_UploadDataToYouCaiService
{
    /// <summary>
    /// 处理优财请求消息
    /// </summary>
    public class Receive_YouCaiClientMessage
    {
        /// <summary>
        /// 通信服务启动监听
        /// </summary>
        public void Listen_MobileClient()
        {
            //获取本机通信IP
            string _TxIP = Host.GetHostIP();//获取当前计算的网络IP

            // Binds to every local IPv4 interface; `_TxIP` is used only in log text.
            IPEndPoint _IP = new IPEndPoint(IPAddress.Any, ConfigInfo.RecquestServicePort);
            string infor = string.Format("ACS服务监听优财平台ip：{0},端口:{1}", _TxIP, ConfigInfo.RecquestServicePort);
            LogFile.WriteLogMessage(infor);
            Socket _Socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                _Socket.Bind(_IP);
                // Loops until Bind, Listen or Accept throws. Any exception ends listening for good
                // after it is logged, with no restart here.
                while (true)
                {
                    //监听客户端服务操作
                    _Socket.Listen(100);
                    //接受到客户端请求后返回客户端监听对象
                    Socket soc = _Socket.Accept();
                    //弹出线程处理客户端监听对象
                    WaitCallback _Recquest = new WaitCallback(DealInquire_MobileClient);
                    // The worker takes ownership of the accepted socket and closes it itself, so
                    // Accept is never held up by a slow client.
                    ThreadPool.QueueUserWorkItem(_Recquest, soc);
                }
            }
            catch (Exception ex)
            {
                string Str = "侦听优财平台请求失败,通信服务IP：" + _TxIP + " | " + ex.ToString();
                LogFile.WriteErrorLogMessage(DateTime.Now.ToString() + Str);
            }
        }

        /// <summary>
        /// These instances are shared by all pool threads handling connections at the same time.
        /// </summary>
        private ProcessRequests_YouCaiServer Process_YouCai = new ProcessRequests_YouCaiServer();//处理优财业务
        private YouCaiOperation Operat = new YouCaiOperation();//优财方法
        pb_dictype bll_dic = new pb_dictype();

        /// <summary>
        /// 处理优财平台请求业务
        /// </summary>
        /// <param name="ra"></param>
        private void DealInquire_MobileClient(object ra)
        {
            Socket _Socket = (Socket)ra;
            //客户端数据接收
            byte[] _RecData = new byte[1048576];//接收的数据，必须为字节
            //记录接收数据的长度
            List<byte> _GetRecDatas = new List<byte>();
            string recstr = "";
            try
            {
                //接收客户端的请求指令
                while (true)
                {
                    if (_Socket != null && _Socket.Connected)
                    {
                        // A read returns whatever has arrived, up to 1 MiB per call. The bytes are
                        // appended, so a message split across reads is put back together.
                        int _Length = _Socket.Receive(_RecData, _RecData.Length, SocketFlags.None);
                        if (_Length == 0) break;//当客户端掉线时认为此次操作已经失效，跳出接收循环 
                        //处理有效的请求数据
                        for (int i = 0; i < _Length; i++)
                        {
                            _GetRecDatas.Add(_RecData[i]);
                        }
                        // Decodes everything received since the connection opened or since the
                        // last handled message, not just the latest chunk.
                        recstr = Encoding.UTF8.GetString(_GetRecDatas.ToArray());
                        string newRecstr = Operat.Decrypt(recstr);
                        if (newRecstr == "") continue;// not whole until it decrypts: read on
                        //用Jsonhelper 转换成Json对象 
                        JSONObject _Jsonreq = JSONConvert.DeserializeObject(newRecstr);
                        LogFile.WriteLogMessage("接收到的优财传送数据类型为" + _Jsonreq["transCode"] + " 接收的json数据为：" + newRecstr);
                        //获得消息请求来源IP
                        EndPoint _EndPoint = _Socket.RemoteEndPoint;
                        IPEndPoint _IPHost = (IPEndPoint)_EndPoint;
                        //客户端IP
                        string _ClientIP = _IPHost.Address.ToString();
                        string infor = string.Format("消息请求来自优财平台ip:{0}，内容:{1}", _ClientIP, newRecstr);
                        LogFile.WriteLogMessage(infor);
                        // A decrypted message with no `transCode` is logged but gets no reply, and
                        // its bytes are still discarded.
                        if (newRecstr.Contains("transCode"))
                        {
                            switch (_Jsonreq["transCode"].ToString())
                            {
                                case "07100001":
                                    //查询停车场信息
                                    byte[] QueryParkInfomation = Process_YouCai.QueryParkInfo();
                                    Send_YouCaiResult(_Socket, QueryParkInfomation);
                                    break;
                                case "07100003":
                                    //查询停车费
                                    byte[] QueryParkCharge = Process_YouCai.QueryParkCharge(recstr);
                                    Send_YouCaiResult(_Socket, QueryParkCharge);
                                    break;
                                case "07100004":
                                    //收建议停车费
                                    byte[] ReceiveAdviceCharge = Process_YouCai.ReceiveAdviceCharge(recstr);
                                    Send_YouCaiResult(_Socket, ReceiveAdviceCharge);
                                    break;
                                case "07100005":
                                    //查询建议停车费
                                    byte[] ReceiveQueryAdviceCharge = Process_YouCai.ReceiveQueryAdviceCharge(recstr);
                                    Send_YouCaiResult(_Socket, ReceiveQueryAdviceCharge);
                                    break;
                                // Unknown codes get no reply, and the connection stays open for
                                // the next message.
                                default:
                                    break;
                            }
                        }
                        // Starts a fresh collection so the next message is decoded on its own.
                        _GetRecDatas = new List<byte>();
                    }
                    else
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                string str = "监听优财数据请求失败," + ex.ToString();
                LogFile.WriteErrorLogMessage(str);
            }
            finally
            {
                // Closes the socket on every exit: the peer closing (0 bytes read), disconnection,
                // or any exception from parsing, processing or sending.
                _Socket.Close();
            }
        }

        /// <summary>
        /// 发送消息到优财服务器
        /// </summary>
        /// <param name="soc"></param>
        /// <param name="sendbuffer"></param>
        private void Send_YouCaiResult(Socket soc, byte[] sendbuffer)
        {
            // Sends the buffer with a blocking Send. Any send error propagates to the caller's
            // catch and ends that connection.
            EndPoint _IP = soc.RemoteEndPoint;
            soc.Send(sendbuffer);
            LogFile.WriteLogMessage("返回优财平台的地址：" + _IP);
        }
    }
}
