using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ACS_Parking.Commons;
using Xunit;

namespace Parking_UploadDataToYouCaiService.Tests
{
    /// <summary>
    /// The lane calls, with the platform stand-in's server as their peer.
    /// </summary>
    public class LaneTests
    {
        /// <summary>
        /// A fresh lane object for each test, because xUnit creates a new instance of the class for
        /// every test.
        /// </summary>
        private readonly Send_YouCaiServerMseeage lane = new Send_YouCaiServerMseeage();
        /// <summary>
        /// A fixed 08:00 today, so stored rows can be matched exactly on Crdtm.
        /// </summary>
        private readonly DateTime inTime = DateTime.Today.AddHours(8);
        private bool isPaySuccess;
        private string message;

        public LaneTests()
        {
            // Runs before every test, since xUnit calls the constructor once per test.
            Parts.Start();
        }

        [Fact]
        public void Entry_PostPaidUserIsStored()
        {
            // Clears rows left by earlier runs, so the count of exactly 1 below holds on a rerun.
            Parts.Exec("DELETE FROM tc_youcaipayafter WHERE CarCode IN (@p0, 'L00001')", Parts.PostPaidPlate);
            lane.SendParkingMessage(new SendDataToYouCai { FunctionNo = "07110001", CarCode = Parts.PostPaidPlate, InTime = inTime });
            // L00001 enters the same way as the post-paid plate but is expected to leave no
            // tc_youcaipayafter row; only the post-paid plate's entry, stored at inTime, should.
            Assert.True(lane.SendInParkingMessage("L00001", inTime, "", false));
            Assert.Equal(1, Parts.Rows("SELECT * FROM tc_youcaipayafter WHERE CarCode=@p0 AND Crdtm=@p1", Parts.PostPaidPlate, inTime).Rows.Count);
            Assert.Equal(0, Parts.Rows("SELECT * FROM tc_youcaipayafter WHERE CarCode='L00001'").Rows.Count);
        }

        [Fact]
        public void QueryPay_UnpaidUntilThePaymentIsUploaded()
        {
            lane.SendInParkingMessage("L00002", inTime, "", false);
            QueryPaymentResult result = lane.SendQueryPay("AL0002", "L00002", inTime);
            // Before any upload, the query for a fresh bill is expected to report "0" paid.
            Assert.Equal(new[] { "00", "00", "AL0002", "0" }, new[] { result.result, result.payType, result.acountNo, result.paidAmount });
            // 0 paid does not cover a fee of 500; after the upload of 500 on the next line it
            // does.
            Assert.False(lane.YouCaiQueryPay("AL0002", "L00002", inTime, 500, 1));
            lane.SendPaymentInfo("AL0002", "L00002", inTime, DateTime.Now, "01", 500, out isPaySuccess, out message);
            Assert.True(lane.YouCaiQueryPay("AL0002", "L00002", inTime, 500, 1));
            QueryPaymentResult inTwoReads = null;
            // The answer reaches the lane in two writes 300 ms apart, so the result holds "300"
            // only if the lane reads on until the whole answer is in.
            WithPlatformAnswer("{\"result\":\"00\",\"payType\":\"00\",\"paidAmount\":\"300\"}", () => inTwoReads = lane.SendQueryPay("AL0008", "L00008", inTime));
            Assert.Equal("300", inTwoReads.paidAmount);
            bool paid = true;
            // An answer with no paidAmount must count as unpaid.
            WithPlatformAnswer("{\"result\":\"00\",\"payType\":\"00\"}", () => paid = lane.YouCaiQueryPay("AL0008", "L00008", inTime, 500, 1));
            Assert.False(paid);
        }

        [Fact]
        public void PaymentUpload_AcceptedForACarThatCameIn_ElseThePlatformsMessage()
        {
            lane.SendInParkingMessage("L00003", inTime, "", false);
            Assert.True(lane.SendPaymentInfo("AL0003", "L00003", inTime, DateTime.Now, "01", 500, out isPaySuccess, out message));
            Assert.True(isPaySuccess);
            Assert.True(lane.DSendPayInfo("AL0003", "L00003", inTime, DateTime.Now, "01", 500, out message));
            // For a plate that never entered, SendPaymentInfo still returns true because the
            // upload went through, but isPaySuccess is false.
            Assert.True(lane.SendPaymentInfo("AL0004", "L99999", inTime, DateTime.Now, "01", 500, out isPaySuccess, out message));
            Assert.False(isPaySuccess);
            Assert.False(lane.DSendPayInfo("AL0004", "L99999", inTime, DateTime.Now, "01", 500, out message));
            Assert.Equal("no entry of L99999", message);
        }

        [Fact]
        public void Exit_IsSentToThePlatform()
        {
            lane.SendInParkingMessage("L00005", inTime, "", false);
            lane.SendParkingMessage(new SendDataToYouCai { FunctionNo = "07110004", CarCode = "L00005", InTime = inTime, OutTime = DateTime.Now });
            // The car has already left through SendParkingMessage, so the send succeeds but the
            // platform's result is not success.
            Assert.True(lane.SendCarOutInfo("L00005", inTime, DateTime.Now, out isPaySuccess));
            Assert.False(isPaySuccess);
            // After a fresh entry the same exit call does succeed.
            lane.SendInParkingMessage("L00005", inTime, "", false);
            lane.SendCarOutInfo("L00005", inTime, DateTime.Now, out isPaySuccess);
            Assert.True(isPaySuccess);
        }

        [Fact]
        public void Test_SendsItsSampleAndReadsTheAnswer()
        {
            Assert.Contains("\"transCode\":\"07100003\"", WithPlatformAnswer("{\"result\":\"01\"}", () => lane.test()));
        }

        [Fact]
        public void QueryPay_PaidTotalMustCoverFeeAndReceivedCharges()
        {
            // Removes earlier charge records, so the only one counted is the record inserted
            // below.
            Parts.Exec("DELETE FROM tc_chargerecordinfo WHERE CarCode='L00006'");
            lane.SendInParkingMessage("L00006", inTime, "", false);
            lane.SendPaymentInfo("AL0006", "L00006", inTime, DateTime.Now, "01", 500, out isPaySuccess, out message);
            Assert.True(lane.YouCaiQueryPay("AL0006", "L00006", inTime, 500, 1));
            // With 500 paid, a fee of 500 is covered and 501 is not.
            Assert.False(lane.YouCaiQueryPay("AL0006", "L00006", inTime, 501, 1));
            // Adds 100 already received in lot 1 at the same entry time.
            Parts.Exec("INSERT INTO tc_chargerecordinfo (CarCode, ParkingLotID, Crdtm, ChargeTime, FactMoney) VALUES ('L00006', 1, @p0, @p0, 100)", inTime);
            // The fee plus what was received must not exceed the amount paid: 500 + 100 = 600
            // exceeds 500, while 400 + 100 = 500 does not.
            Assert.False(lane.YouCaiQueryPay("AL0006", "L00006", inTime, 500, 1));
            Assert.True(lane.YouCaiQueryPay("AL0006", "L00006", inTime, 400, 1));
            // The record is in lot 1, so in lot 2 nothing counts as received and 500 is covered
            // again.
            Assert.True(lane.YouCaiQueryPay("AL0006", "L00006", inTime, 500, 2));
        }

        [Fact]
        public void TransportFailure_CallsReturnFalse()
        {
            // Port 0 lets the system pick a free port; stopping the listener at once leaves that
            // port refusing connections.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            closed.Stop();
            // Every call must report the failed connection as false or null rather than throw.
            OnPlatformPort(((IPEndPoint)closed.LocalEndpoint).Port, () =>
            {
                Assert.False(lane.SendInParkingMessage("L00007", inTime, "", false));
                Assert.Null(lane.SendQueryPay("AL0007", "L00007", inTime));
                Assert.False(lane.YouCaiQueryPay("AL0007", "L00007", inTime, 0, 1));
                Assert.False(lane.SendPaymentInfo("AL0007", "L00007", inTime, DateTime.Now, "01", 500, out isPaySuccess, out message));
                Assert.False(lane.DSendPayInfo("AL0007", "L00007", inTime, DateTime.Now, "01", 500, out message));
                Assert.False(lane.SendCarOutInfo("L00007", inTime, DateTime.Now, out isPaySuccess));
            });
        }

        /// <summary>
        /// Runs call against a platform that answers one request in two writes; returns the request.
        /// </summary>
        private static string WithPlatformAnswer(string answer, Action call)
        {
            YouCaiOperation operat = new YouCaiOperation();
            // Listens on a free port chosen by the system, so no fixed port has to be free.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task<string> received = Task.Run(() =>
            {
                // Accepts exactly one connection and reads the request with a single Receive.
                using (Socket socket = listener.AcceptSocket())
                {
                    byte[] buffer = new byte[65536];
                    string request = operat.Decrypt(Encoding.UTF8.GetString(buffer, 0, socket.Receive(buffer)));
                    byte[] reply = operat.GetJsonDataFormat(answer);
                    // Sends the first 5 bytes, waits, then sends the rest, so a reader that stops
                    // after one Receive gets only part of the answer; the encrypted reply must be
                    // longer than 5 bytes.
                    socket.Send(reply, 0, 5, SocketFlags.None);
                    Thread.Sleep(300);
                    socket.Send(reply, 5, reply.Length - 5, SocketFlags.None);
                    return request;
                }
            });
            OnPlatformPort(((IPEndPoint)listener.LocalEndpoint).Port, call);
            // Stopping the listener makes a still-waiting AcceptSocket throw, so if call never
            // connected, received.Result throws instead of hanging.
            listener.Stop();
            return received.Result;
        }

        private static void OnPlatformPort(int port, Action action)
        {
            int platformPort = ConfigInfo.SendServicePort;
            // Points the lane at the given port for the duration of the action.
            ConfigInfo.SendServicePort = port;
            try
            {
                action();
            }
            finally
            {
                // Restored in finally, so a failed assertion inside action does not leave later
                // tests pointed at the wrong port.
                ConfigInfo.SendServicePort = platformPort;
            }
        }
    }
}
