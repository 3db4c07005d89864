namespace Parking_UploadDataToYouCaiService
{
    public static class Program
    {
        /// <summary>
        /// Starts the service: listens for the YouCai platform's requests on RecquestServicePort.
        /// </summary>
        public static void Main()
        {
            Receive_YouCaiClientMessage receive = new Receive_YouCaiClientMessage();
            receive.Listen_MobileClient();
        }
    }
}
