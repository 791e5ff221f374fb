using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Obtato.Seikyu.BizLogic.Data
{
    /// <summary>
    /// データのパスワード(設定の DataManagement.Password)を暗号化、復号化する。
    /// </summary>
    public interface IEncryptionManager
    {
        /// <summary> 文字列を暗号化した Base64 文字列 </summary>
        string Encrypt(string text);

        /// <summary> Encrypt で暗号化した文字列を復号化する </summary>
        string Decrypt(string text);
    }

    /// <summary>
    /// 暗号化管理。AES (Rijndael) with a key and IV derived from a fixed password and salt, the same
    /// as the version 20 data layer, so passwords kept in older data read back. Five characters are
    /// added before and after the text before encrypting, so the same password gives a different
    /// cipher text each time; a check compares decrypted texts, not cipher texts.
    /// </summary>
    public class EncryptionManager : IEncryptionManager
    {
        /// <summary> 暗号化の際使用するパスワード </summary>
        private const string DEFAULT_PASSWORD = "DEFAULT_PASSWORD_PLACEHOLDER";

        /// <summary> キーを作るための固定の salt </summary>
        private const string SALT = "SALT_PLACEHOLDER";

        private static readonly Dictionary<string, byte[][]> _createdKeyCache = new Dictionary<string, byte[][]>();

        public string Encrypt(string text)
        {
            return EncryptString(text, DEFAULT_PASSWORD);
        }

        /// <summary> A wrong cipher text throws CryptographicException or FormatException. </summary>
        public string Decrypt(string text)
        {
            return DecryptString(text, DEFAULT_PASSWORD);
        }

        private static string EncryptString(string srcString, string password)
        {
            using (var rijndael = new RijndaelManaged())
            {
                byte[] key, iv;
                GenerateKey(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
                rijndael.Key = key;
                rijndael.IV = iv;

                // 先頭と末尾のランダム文字(5桁ずつ)
                var addonHeader = (DateTime.Now.Ticks / 1000 % 100000).ToString("00000");
                var addonTailor = (DateTime.Now.Ticks % 100000).ToString("00000");
                var strBytes = Encoding.UTF8.GetBytes(addonHeader + srcString + addonTailor);

                using (var encryptor = rijndael.CreateEncryptor())
                {
                    var encryptedData = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
                    return Convert.ToBase64String(encryptedData);
                }
            }
        }

        private static string DecryptString(string srcString, string password)
        {
            using (var rijndael = new RijndaelManaged())
            {
                byte[] key, iv;
                GenerateKey(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);
                rijndael.Key = key;
                rijndael.IV = iv;

                var strBytes = Convert.FromBase64String(srcString);
                using (var decryptor = rijndael.CreateDecryptor())
                {
                    var decryptedData = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
                    var outString = Encoding.UTF8.GetString(decryptedData);
                    // 先頭と末尾のランダム文字を除く
                    return outString.Substring(5, outString.Length - 10);
                }
            }
        }

        private static void GenerateKey(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
            lock (_createdKeyCache)
            {
                if (_createdKeyCache.ContainsKey(password))
                {
                    key = _createdKeyCache[password][0];
                    iv = _createdKeyCache[password][1];
                    return;
                }

                var passwordDeriveBytes = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes(SALT));
                key = passwordDeriveBytes.GetBytes(keySize / 8);
                iv = passwordDeriveBytes.GetBytes(blockSize / 8);

                _createdKeyCache.Add(password, new[] { key, iv });
            }
        }
    }
}
