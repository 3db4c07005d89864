namespace PakingVideo_ParkingCharge
{
    /// <summary>
    /// 收费附加信息
    /// </summary>
    public class ChargeClassModelEx
    {
        /// <summary>
        /// Copied into the charge record's ChargeSource by Save_BusinessByCarCode.
        /// </summary>
        public string ChargeSource;//收费来源
    }
}
