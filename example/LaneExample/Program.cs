/*
 * Drives one car through the lane calls against the platform and prints each result to the
 * console: entry, payment query, payment upload through both SendPaymentInfo and DSendPayInfo, a
 * second query, exit, and finally the test() sample. Every call shares one acountNo and one
 * inTime, so the queries, uploads and exit all refer to the same bill and stay.
 */
using System;
using Parking_UploadDataToYouCaiService;

namespace LaneExample
{
    /// <summary>
    /// What the lane software does for one car: entry, payment check, payment, check again, exit.
    /// Usage: LaneExample.exe PLATE AMOUNT [PARKING_LOT_ID]
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // PLATE and AMOUNT are required: a missing one throws IndexOutOfRangeException, and a
            // non-numeric AMOUNT makes int.Parse throw FormatException.
            string plate = args[0];
            int amount = int.Parse(args[1]);
            int parkingLotID = args.Length > 2 ? int.Parse(args[2]) : 1;
            DateTime now = DateTime.Now;
            // The start of the previous hour: at 14:37 this gives 13:00 today, and at 00:20
            // AddHours(-1) gives 23:00 the day before.
            DateTime inTime = now.Date.AddHours(now.Hour - 1);
            // Fourteen digits, the current time to the second, so two runs within the same second
            // share a bill number.
            string acountNo = now.ToString("yyyyMMddHHmmss");
            string message;
            bool isPaySuccess;
            Send_YouCaiServerMseeage lane = new Send_YouCaiServerMseeage();

            lane.SendParkingMessage(new SendDataToYouCai { FunctionNo = "07110001", CarCode = plate, InTime = inTime, ImagePath = "" });
            Console.WriteLine("entry sent");
            Console.WriteLine("YouCaiQueryPay: " + lane.YouCaiQueryPay(acountNo, plate, inTime, amount, parkingLotID));
            bool sent = lane.SendPaymentInfo(acountNo, plate, inTime, now, "01", amount, out isPaySuccess, out message);
            Console.WriteLine("SendPaymentInfo: sent " + sent + ", isPaySuccess " + isPaySuccess + ", message '" + message + "'");
            Console.WriteLine("DSendPayInfo: " + lane.DSendPayInfo(acountNo, plate, inTime, now, "01", amount, out message) + ", message '" + message + "'");
            Console.WriteLine("YouCaiQueryPay: " + lane.YouCaiQueryPay(acountNo, plate, inTime, amount, parkingLotID));
            lane.SendParkingMessage(new SendDataToYouCai { FunctionNo = "07110004", CarCode = plate, InTime = inTime, OutTime = now });
            Console.WriteLine("exit sent");
            lane.test();
            Console.WriteLine("test() sent");
        }
    }
}
