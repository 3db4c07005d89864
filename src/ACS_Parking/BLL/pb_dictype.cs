namespace ACS_Parking.BLL
{
    /// <summary>
    /// 数据字典
    /// </summary>
    public class pb_dictype
    {
    }
}
