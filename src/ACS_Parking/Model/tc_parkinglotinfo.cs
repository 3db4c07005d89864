namespace ACS_Parking.Model
{
    /// <summary>
    /// 停车场信息
    /// </summary>
    public class tc_parkinglotinfo
    {
        public int CountCw;//总车位数
        /// <summary>
        /// Read apart from CountCw; nothing here keeps it at or below CountCw.
        /// </summary>
        public int PrepCw;//剩余车位数
    }
}
