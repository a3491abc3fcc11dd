using System;
using System.Security.Cryptography;
using System.Text;

namespace RalleVan.Common
{
    /// <summary>
    /// AES with a fixed key and IV of this program's own, so that the remembered credentials of an
    /// earlier run can be read back. Each string is kept as Base64 on one line.
    /// </summary>
    public class SimpleAES
    {
        private static readonly byte[] Key = Convert.FromBase64String("r/zRxoNIhsfIj90pgu5kkCIqoNXf0XG+ODreZ90lUg4=");
        private static readonly byte[] Vector = Convert.FromBase64String("KDiyGKuauQqNDdaNy0/l4Q==");

        public string EncryptToString(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                byte[] plain = Encoding.UTF8.GetBytes(text);
                return Convert.ToBase64String(aes.EncryptCbc(plain, Vector));
            }
        }

        public string DecryptString(string encrypted)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Key;
                return Encoding.UTF8.GetString(aes.DecryptCbc(Convert.FromBase64String(encrypted), Vector));
            }
        }
    }
}
