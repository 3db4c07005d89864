/*
 * Holds the App.config settings, read once when the class is first used. A missing or non-numeric
 * port makes int.Parse throw during type initialisation, so every later use of ConfigInfo fails
 * with TypeInitializationException. The fields are not readonly, so they can be reassigned at run
 * time.
 */
using System.Configuration;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// The settings of App.config.
    /// </summary>
    public static class ConfigInfo
    {
        public static int RecquestServicePort = int.Parse(ConfigurationManager.AppSettings["RecquestServicePort"]);//接收优财请求的端口
        public static string SendServiceIP = ConfigurationManager.AppSettings["SendServiceIP"];//优财平台IP
        public static int SendServicePort = int.Parse(ConfigurationManager.AppSettings["SendServicePort"]);//优财平台端口
        public static string ParkingAddress = ConfigurationManager.AppSettings["ParkingAddress"];//停车场地址
        public static string YouCaiParkName = ConfigurationManager.AppSettings["YouCaiParkName"];//停车场名称
        public static string YouCaiParkID = ConfigurationManager.AppSettings["YouCaiParkID"];//优财停车场编号
        public static string SendImagePath = ConfigurationManager.AppSettings["SendImagePath"];//图片地址前缀
    }
}
