// Stand-in for the YouCai payment platform, which cannot be had here. It is not part of the
// parking system. It uses the service's cipher and settings (src/App.config).
//   YouCaiPlatform.exe serve [post-paid plate ...]  plays the platform's server on SendServicePort
//   YouCaiPlatform.exe send '<json request>'         sends one request to the service and prints the answer
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using ACS_Parking.Commons;
using Parking_UploadDataToYouCaiService;
using Util;

namespace YouCaiPlatform
{
    public static class Platform
    {
        private static readonly YouCaiOperation Operat = new YouCaiOperation();
        private static readonly HashSet<string> carsIn = new HashSet<string>();
        private static readonly Dictionary<string, decimal> paidByAcountNo = new Dictionary<string, decimal>();

        public static void Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "send")
            {
                string answer = Request(args[1]);
                Console.WriteLine(answer == "" ? "no answer" : answer);
            }
            else if (args.Length >= 1 && args[0] == "serve")
                Serve(new HashSet<string>(args.Skip(1)), null);
            else
                Console.WriteLine("usage: YouCaiPlatform.exe serve [post-paid plate ...] | send '<json request>'");
        }

        /// <summary>
        /// Sends one request to the service at RecquestServicePort and returns the decrypted answer, "" for none.
        /// </summary>
        public static string Request(string json)
        {
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                socket.ReceiveTimeout = 3000;
                socket.Connect(IPAddress.Loopback, ConfigInfo.RecquestServicePort);
                socket.Send(Operat.GetJsonDataFormat(json));
                byte[] buffer = new byte[65536];
                try
                {
                    return Operat.Decrypt(Encoding.UTF8.GetString(buffer, 0, socket.Receive(buffer)));
                }
                catch (SocketException)
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Answers the lane calls on SendServicePort, one request a connection, until the process ends.
        /// </summary>
        public static void Serve(ICollection<string> postPaidPlates, Action listening)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, ConfigInfo.SendServicePort);
            listener.Start();
            Console.WriteLine("YouCai platform stand-in listening on port " + ConfigInfo.SendServicePort);
            if (listening != null)
                listening();
            while (true)
            {
                using (Socket socket = listener.AcceptSocket())
                {
                    byte[] buffer = new byte[65536];
                    string request = Operat.Decrypt(Encoding.UTF8.GetString(buffer, 0, socket.Receive(buffer)));
                    string answer = request == "" ? "" : Answer(JSONConvert.DeserializeObject(request), postPaidPlates);
                    Console.WriteLine("request: " + request + Environment.NewLine + "answer:  " + answer);
                    if (answer != "")
                        socket.Send(Operat.GetJsonDataFormat(answer));
                }
            }
        }

        private static string Answer(JSONObject request, ICollection<string> postPaidPlates)
        {
            string mediaNo = Convert.ToString(request["mediaNo"]);
            string acountNo = Convert.ToString(request["acountNo"]);
            decimal paid;
            paidByAcountNo.TryGetValue(acountNo, out paid);
            switch (Convert.ToString(request["transCode"]))
            {
                case "07110001":
                    carsIn.Add(mediaNo);
                    return JSONConvert.GetJson(new InparkResult { result = "00", payType = postPaidPlates.Contains(mediaNo) ? "01" : "00" });
                case "07110002":
                    return JSONConvert.GetJson(new QueryPaymentResult { result = "00", payType = "00", acountNo = acountNo,
                        paidAmount = paid.ToString(), payTime = DateTime.Now.ToString("yyyyMMddHHmmss") });
                case "07110003":
                    if (!carsIn.Contains(mediaNo))
                        return JSONConvert.GetJson(new PaymentInfoResult { result = "01", rsv1 = "no entry of " + mediaNo });
                    paidByAcountNo[acountNo] = paid + Convert.ToDecimal(request["amount"]);
                    return JSONConvert.GetJson(new PaymentInfoResult { result = "00" });
                case "07110004":
                    return JSONConvert.GetJson(new SendCarOutResult { result = carsIn.Remove(mediaNo) ? "00" : "01" });
                default:
                    return JSONConvert.GetJson(new PaymentInfoResult { result = "01" });
            }
        }
    }
}
