/*
 * Turns an ordered list of request values into the signature string that the payment API requests
 * carry.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Clients.Method.Handlers
{
    public static class SignatureHandler
    {
        /// <summary>
        /// Values are joined in argument order and any whose ToString is empty are skipped, so
        /// callers must pass them in the order the server expects. A null value throws in ToString.
        /// </summary>
        public static string GetSignature(params object[] values)
        {
            // Объединение значимых параметров в строку для формирования подписи
            var signatureString = string.Join(string.Empty, values.Select(item => item.ToString()).Where(item => !string.IsNullOrEmpty(item)));
            // Сконвертация строки в байт массив
            byte[] signatureBytes = Encoding.UTF8.GetBytes(signatureString);
            using (MD5 md5 = MD5.Create())
            {
                byte[] hashBytes = md5.ComputeHash(signatureBytes);
                // Создаем строку для хранения шестнадцатеричного представления хэша
                StringBuilder hashStringBuilder = new StringBuilder();
                for (int i = 0; i < hashBytes.Length; i++)
                {
                    hashStringBuilder.Append(hashBytes[i].ToString("x2"));
                }
                // The 16-byte MD5 digest becomes 32 lowercase hex characters, which are
                // Base64-encoded as ASCII into 44 characters ending in one '='.
                return Convert.ToBase64String(Encoding.ASCII.GetBytes(hashStringBuilder.ToString()));
            }
        }
    }
}
