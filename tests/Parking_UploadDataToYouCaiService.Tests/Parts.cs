/*
 * Starts the platform's server thread and the service's own Main once per test run, then seeds two
 * charge rules. It also gives the tests parameterised SQL on the shared database. Start waits
 * until the platform side signals that it is listening, so tests can send requests as soon as it
 * returns.
 */
using System.Data;
using System.Linq;
using System.Threading;
using MySqlConnector;
using Parking_UploadDataToYouCaiService;
using Util;
using Xunit;
using YouCaiPlatform;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Parking_UploadDataToYouCaiService.Tests
{
    /// <summary>
    /// The service as Program starts it, the platform stand-in's server, and SQL on the test database.
    /// </summary>
    internal static class Parts
    {
        public const string PostPaidPlate = "沪P00001";
        private static bool started;

        public static void Start()
        {
            // The lock plus the started flag make every call after the first return at once, so
            // each test's constructor can call Start safely.
            lock (typeof(Parts))
            {
                if (started)
                    return;
                ManualResetEvent listening = new ManualResetEvent(false);
                new Thread(() => Platform.Serve(new[] { PostPaidPlate }, () => listening.Set())) { IsBackground = true }.Start();
                new Thread(() => Program.Main()) { IsBackground = true }.Start();
                listening.WaitOne();
                // Gives Main a second after the platform starts listening, before the rules are
                // written and the tests begin.
                Thread.Sleep(1000);
                // REPLACE overwrites rules 1 and 1001 on every run, so the charge tests see these
                // values whatever the table held before.
                Exec("REPLACE INTO tc_chargerule VALUES (1, 15, 60, 5.00), (1001, 30, 30, 2.00)");
                started = true;
            }
        }

        public static DataTable Rows(string sql, params object[] values)
        {
            return DbHelperMySQL.Query(sql, Parameters(values)).Tables[0];
        }

        public static void Exec(string sql, params object[] values)
        {
            DbHelperMySQL.ExecuteSql(sql, Parameters(values));
        }

        private static MySqlParameter[] Parameters(object[] values)
        {
            // Value i becomes parameter @pi, so SQL names its placeholders @p0, @p1 and so on, in
            // argument order.
            return values.Select((value, i) => new MySqlParameter("@p" + i, value)).ToArray();
        }
    }
}
