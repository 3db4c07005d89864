/*
 * Drives the running service through the platform's request codes and checks each answer and the
 * rows it writes to the shared database. Each test sets up its own plates with ParkCar, which
 * clears the plate first, so reruns start from the same state. Most requests go through
 * Platform.Request. RequestInTwoReads instead opens a raw socket to check that a split request is
 * still answered and that a bad one is met with a closed connection. The last test calls the
 * request processor's time helpers directly.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ACS_Parking.Commons;
using Util;
using Xunit;
using YouCaiPlatform;

namespace Parking_UploadDataToYouCaiService.Tests
{
    /// <summary>
    /// The platform's requests, sent to the listening service.
    /// </summary>
    public class ServiceTests
    {
        public ServiceTests()
        {
            // Every test instance calls Start, but only the first call does the work.
            Parts.Start();
        }

        [Fact]
        public void ParkInfo_AnswersTheParkRow_Or01WithoutOne()
        {
            Parts.Exec("DELETE FROM tc_parkinglotinfo");
            // With no park rows, the park-info request 07100001 answers 01.
            Assert.Equal("01", JSONConvert.JsonDeserialize<ReturnParkInfo>(Platform.Request("{\"transCode\":\"07100001\"}")).result);
            // The answer's 120 and 45 come from the row whose ParentId is '0', not from the '1'
            // row.
            Parts.Exec("INSERT INTO tc_parkinglotinfo (ParentId, CountCw, PrepCw) VALUES ('1', 9, 9), ('0', 120, 45)");
            ReturnParkInfo answer = JSONConvert.JsonDeserialize<ReturnParkInfo>(Platform.Request("{\"transCode\":\"07100001\"}"));
            Assert.Equal(new[] { "00", "Station Road Car Park", "1 Station Road", "120", "45" },
                new[] { answer.result, answer.parkName, answer.addr, answer.totalSpace, answer.surplusSpace });
            // When the request is split after five bytes, it must still get 00.
            Assert.Equal("00", JSONConvert.JsonDeserialize<ReturnParkInfo>(RequestInTwoReads("{\"transCode\":\"07100001\"}")).result);
        }

        [Fact]
        public void ParkCharge_FeeOfACarInThePark()
        {
            ParkCar("沪T00001", 150, 1);
            ReturnQueryParkCharge answer = Charge("{\"transCode\":\"07100003\",\"mediaNo\":\"沪T00001\"}");
            // Under rule 1, the expected 1500.00 equals three units of 5.00, counted in
            // hundredths, with settType 00.
            Assert.Equal(new[] { "00", "沪T00001", "1500.00", "00" }, new[] { answer.result, answer.mediaNo, answer.amount, answer.settType });
            // A stay of 150 minutes is 9000 seconds, and the range allows ten seconds for the
            // round trip.
            Assert.InRange(int.Parse(answer.timeCount), 9000, 9010);
        }

        [Fact]
        public void ParkCharge_FreeTimeUnitsAndRefusals()
        {
            ParkCar("沪T00002", 10, 1);
            ParkCar("沪T00003", 61, 1001);
            // Ten minutes under rule 1 charges 0.
            Assert.Equal("0", Charge("{\"transCode\":\"07100003\",\"mediaNo\":\"沪T00002\"}").amount);
            ReturnQueryParkCharge longUser = Charge("{\"transCode\":\"07100003\",\"mediaNo\":\"沪T00003\"}");
            // Sixty-one minutes under rule 1001 gives 600.00, which is three units of 2.00, with
            // settType 01.
            Assert.Equal(new[] { "600.00", "01" }, new[] { longUser.amount, longUser.settType });
            // An unknown plate answers 02. A request with no mediaNo answers 01 and carries no
            // amount.
            Assert.Equal("02", Charge("{\"transCode\":\"07100003\",\"mediaNo\":\"沪T99999\"}").result);
            ReturnQueryParkCharge noMediaNo = Charge("{\"transCode\":\"07100003\"}");
            Assert.Equal("01", noMediaNo.result);
            Assert.Null(noMediaNo.amount);
        }

        [Fact]
        public void AdviceCharge_StoresTheNoticeAndTheChargeRecord()
        {
            ParkCar("沪T00004", 60, 1);
            // The notice amount 500 is stored as 5 in both the notice table and the charge record.
            Assert.Equal("00", Result(Notice("沪T00004", "AC0004", "500")));
            Assert.Equal(5m, Parts.Rows("SELECT Amount FROM tc_youcaichargeinfo WHERE CarCode=@p0 AND AcountNo=@p1", "沪T00004", "AC0004").Rows[0][0]);
            Assert.Equal(5m, Parts.Rows("SELECT FactMoney FROM tc_chargerecordinfo WHERE CarCode=@p0 AND BarCode=@p1", "沪T00004", "AC0004").Rows[0][0]);
        }

        [Fact]
        public void AdviceCharge_RepeatGets03_EmptyFieldGets01()
        {
            ParkCar("沪T00005", 60, 1);
            Assert.Equal("00", Result(Notice("沪T00005", "AC0005", "500")));
            // Repeating the same acountNo for the same plate answers 03 and adds no second row to
            // either table.
            Assert.Equal("03", Result(Notice("沪T00005", "AC0005", "500")));
            Assert.Equal(1, Parts.Rows("SELECT ID FROM tc_chargerecordinfo WHERE CarCode='沪T00005'").Rows.Count);
            Assert.Equal(1, Parts.Rows("SELECT ID FROM tc_youcaichargeinfo WHERE CarCode='沪T00005'").Rows.Count);
            // An empty amount or an empty mediaNo answers 01.
            Assert.Equal("01", Result(Notice("沪T00005", "AC0006", "")));
            Assert.Equal("01", Result(Notice("", "AC0007", "500")));
        }

        [Fact]
        public void QueryAdviceCharge_FindsChargeRecordOrNotice()
        {
            ParkCar("沪T00006", 60, 1);
            // T00007 has no in-record, so only its notice row can back the query, while T00006 is
            // parked as in the earlier notice test.
            Clear("沪T00007");
            Result(Notice("沪T00006", "AC0008", "500"));
            Result(Notice("沪T00007", "AC0009", "500"));
            Assert.Equal("00", Result("{\"transCode\":\"07100005\",\"acountNo\":\"AC0008\",\"mediaNo\":\"沪T00006\"}"));
            Assert.Equal("00", Result("{\"transCode\":\"07100005\",\"acountNo\":\"AC0009\",\"mediaNo\":\"沪T00007\"}"));
            // An acountNo that was never sent in a notice answers 01.
            Assert.Equal("01", Result("{\"transCode\":\"07100005\",\"acountNo\":\"AC0010\",\"mediaNo\":\"沪T00006\"}"));
        }

        [Fact]
        public void RequestWithoutTransCode_GetsNoAnswer()
        {
            // Without a transCode, Platform.Request returns an empty string. Over the raw socket
            // the service closes the connection, so Receive reads zero bytes.
            Assert.Equal("", Platform.Request("{\"mediaNo\":\"沪T00001\"}"));
            Assert.Null(RequestInTwoReads("not json"));
        }

        [Fact]
        public void StopTimeForms_AndBadTimeText()
        {
            ProcessRequests_YouCaiServer process = new ProcessRequests_YouCaiServer();
            DateTime inTime = new DateTime(2026, 12, 1, 8, 0, 0);
            // Stays under an hour show minutes only, under a day show hours and minutes, and
            // longer ones add days, as 27 hours gives 1天3小时0分钟.
            Assert.Equal("45分钟", process.Get_StopTime(inTime.AddMinutes(45), inTime));
            Assert.Equal("2小时5分钟", process.Get_StopTime(inTime.AddMinutes(125), inTime));
            Assert.Equal("1天3小时0分钟", process.Get_StopTime(inTime.AddHours(27), inTime));
            Assert.Equal(new DateTime(2026, 12, 13, 14, 5, 6), process.GetTimeByString("20261213140506"));
            // Text in any form other than yyyyMMddHHmmss, such as this dashed one, falls back to
            // the current time.
            Assert.InRange(process.GetTimeByString("2026-12-13 14:05"), DateTime.Now.AddMinutes(-1), DateTime.Now);
        }

        private static void Clear(string carCode)
        {
            // Removes the plate's in-record, charge records and notices, so each test starts with
            // none.
            foreach (string table in new[] { "tc_usercrdtm_in", "tc_chargerecordinfo", "tc_youcaichargeinfo" })
                Parts.Exec("DELETE FROM " + table + " WHERE CarCode=@p0", carCode);
        }

        private static void ParkCar(string carCode, int minutesAgo, int chargeRuleID)
        {
            Clear(carCode);
            // Crdtm is set minutesAgo before now, and the charge answers measure the stay from it.
            Parts.Exec("INSERT INTO tc_usercrdtm_in (CarCode, Crdtm, ChargeRuleID, ChannelID, ParkingLotID, Serial) VALUES (@p0, @p1, @p2, 1, 1, 'S1')",
                carCode, DateTime.Now.AddMinutes(-minutesAgo), chargeRuleID);
        }

        private static ReturnQueryParkCharge Charge(string request)
        {
            return JSONConvert.JsonDeserialize<ReturnQueryParkCharge>(Platform.Request(request));
        }

        private static string Notice(string mediaNo, string acountNo, string amount)
        {
            // Builds a payment notice 07100004 with fixed times an hour apart and parkCount 3600;
            // only the plate, acountNo and amount vary.
            return "{\"transCode\":\"07100004\",\"acountNo\":\"" + acountNo + "\",\"mediaNo\":\"" + mediaNo + "\",\"amount\":\"" + amount
                + "\",\"inputTime\":\"20261213080000\",\"currentTime\":\"20261213090000\",\"payTime\":\"20261213090000\",\"parkCount\":\"3600\""
                + ",\"payType\":\"01\",\"payAcountNo\":\"WX1\",\"datasrc\":\"YouCai\",\"parkNo\":\"01\"}";
        }

        /// <summary>
        /// Sends the request in two writes and returns the answer; null when the service closes the connection without one.
        /// </summary>
        private static string RequestInTwoReads(string json)
        {
            YouCaiOperation operat = new YouCaiOperation();
            byte[] request = operat.GetJsonDataFormat(json);
            using (Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
            {
                // Receive gives up after three seconds instead of blocking if the service neither
                // answers nor closes.
                socket.ReceiveTimeout = 3000;
                socket.Connect(IPAddress.Loopback, ConfigInfo.RecquestServicePort);
                // The first five bytes go alone, and the pause lets them arrive before the rest,
                // so the service must join two reads into one message.
                socket.Send(request, 0, 5, SocketFlags.None);
                Thread.Sleep(300);
                socket.Send(request, 5, request.Length - 5, SocketFlags.None);
                byte[] buffer = new byte[65536];
                // A single Receive is taken as the whole answer. Zero bytes means the service
                // closed without answering; otherwise the text is decrypted by the same
                // YouCaiOperation that framed the request.
                int length = socket.Receive(buffer);
                return length == 0 ? null : operat.Decrypt(Encoding.UTF8.GetString(buffer, 0, length));
            }
        }

        private static string Result(string request)
        {
            // Notice and notice-query answers are both read as ReturnAdviceCharge, and only result
            // is used.
            return JSONConvert.JsonDeserialize<ReturnAdviceCharge>(Platform.Request(request)).result;
        }
    }
}
