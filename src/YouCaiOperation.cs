/*
 * Wraps an `EncryptDecrypt` instance that turns outgoing JSON text into encrypted UTF-8 bytes and
 * incoming encrypted text back into JSON. Neither method lets an error escape. Errors are logged,
 * and failure shows up as a null array or an empty string.
 */
using System;
using System.Linq;
using System.Text;
using encrypt_decrypt_net;
using Util;

namespace Parking_UploadDataToYouCaiService
{
    public class YouCaiOperation
    {
        private EncryptDecrypt encrypt = new EncryptDecrypt();

        /// <summary>
        /// 加密优财JSON数据
        /// </summary>
        /// <param name="Json">JSON数据字符串</param>
        /// <returns>加密后的数据</returns>
        public byte[] GetJsonDataFormat(string Json)
        {
            // Null or empty JSON returns null without calling the encryptor.
            if (Json == null || Json == "")
            {
                return null;
            }
            byte[] _JsonDataFormat = null;
            try
            {
                string _JsonEncrypt = "";
                encrypt.Encrypt(Json, out _JsonEncrypt);
                _JsonDataFormat = Encoding.UTF8.GetBytes(_JsonEncrypt);                
            }
            catch (FormatException exFormat)
            { LogFile.WriteLogMessage("解密优财数据失败！"+exFormat); }            
            catch (Exception ex)
            { LogFile.WriteLogMessage("加密优财JSON数据失败！"+ex); }
            return _JsonDataFormat;
        }

        /// <summary>
        /// 解密优财JSON数据
        /// </summary>
        /// <param name="result">JSON数据字符串</param>
        /// <returns>解密后的数据</returns>
        public string Decrypt(string result)
        {
            string _DecryptJsonData = "";
            try
            {
                // Removes line breaks first, so ciphertext the sender split across lines still
                // decrypts as one string.
                if (result.Contains("\n"))
                {
                    result = result.Replace("\n", "");
                }
                if (result.Contains("\r"))
                {
                    result = result.Replace("\r", "");
                }
                
                string _ret = "";
                encrypt.Decrypt(result, out _ret);
                // A null or empty result is reported as "", which the socket receiver treats as
                // "message not complete yet" and keeps reading.
                if (_ret != "" && _ret != null)
                {
                    _DecryptJsonData = _ret;
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteLogMessage("解密优财JSON数据失败！" + ex);
            }
            return _DecryptJsonData;
        }
    }
}
