using System;
using System.Linq;
using System.Text;

namespace Evtalor.Cryptography
{
    /// <summary>
    /// Password form kept in settings XML and the Store (Base64Cryptography). The first encrypted
    /// byte records how the text was turned into bytes: transcoded to UTF-16 (1) or UTF-8 (0), so
    /// DecryptPassword reads both.
    /// </summary>
    public static class LegacyEncryption
    {
        public static string EncryptPassword(string password, bool transcode = true)
        {
            if (password == null) return null;
            var encoding = transcode ? Encoding.Unicode : Encoding.UTF8;
            var data = new[] { transcode ? (byte)1 : (byte)0 }.Concat(encoding.GetBytes(password)).ToArray();
            return Base64Cryptography.EncodeToBase64(data);
        }
        public static string DecryptPassword(string encryptedPassword)
        {
            if (string.IsNullOrEmpty(encryptedPassword)) return encryptedPassword;
            var data = Base64Cryptography.DecodeFromBase64(encryptedPassword);
            if (data.Length == 0) return string.Empty;
            var encoding = data[0] == 1 ? Encoding.Unicode : Encoding.UTF8;
            return encoding.GetString(data, 1, data.Length - 1);
        }
    }
}
