/*
 * Holds a plate number, a message text and a channel number, defaulting to empty strings and zero.
 */
namespace Parking_UploadDataToYouCaiService
{
    public class YouCaiPayAfterMessageToClient
    {
        public string CarCode = "";//车牌号
        public string Message = "";//消息
        public int ChannelId = 0;//通道号
    }
}
