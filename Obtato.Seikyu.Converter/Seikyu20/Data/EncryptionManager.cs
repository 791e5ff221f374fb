/*
 * Encrypts and decrypts strings with Rijndael, using a key and IV derived from a password, and
 * wraps each plaintext in five-digit time-derived text on both sides so equal inputs give
 * different ciphertexts. Encrypt and Decrypt use the built-in default password, while the static
 * EncryptString and DecryptString accept any password. IsNecessaryPassword and IsSuccessful look
 * for system.dat in a folder and try to decrypt it to the verification text, recording an accepted
 * password. Derived keys are cached per password in a static dictionary shared by all instances.
 */
using System;
using Unity;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections.Generic;

namespace Obtato.Seikyu.Converter.Seikyu20.Data
{
    /// <summary>
    /// 暗号化管理
    /// </summary>
    public class EncryptionManager : IEncryptionManager
    {
		private const string DEFAULT_PASSWORD = "DEFAULT_PASSWORD_PLACEHOLDER";//暗号化の際使用するデフォルトのパスワード
        private const string SYSDAT_FILE = "system.dat"; //パスワード確認のため文字列をエンコードしたファイル名
        private const string VERIFICATION_TEXT = "success"; // パスワードが正しいか判定するために使用する文字列

        private const string ERROR_MESSAGE_DIRECTORY_NOT_FOUND = "作業フォルダーが見つかりませんでした。";
        private const string WARNING_MESSAGE_DECRYPTION_FAILED = "復号化に失敗しました。{0}";

        /// <summary>
        /// Unity fills this by property injection when the instance is resolved through the
        /// container; the error and warning paths below call it, so it must be set before they run.
        /// </summary>
        [Dependency]
        public Slf.ILogger Logger { get; set; }

		public string Encrypt(string text)
		{
			return EncryptString(text, DEFAULT_PASSWORD);
		}

		public string Decrypt(string text)
		{
			return DecryptString(text, DEFAULT_PASSWORD);
		}

        /// <summary>
        /// 文字列をAESで暗号化したBase64文字列
        /// </summary>
        /// <param name="srcString">暗号化する文字列</param>
        /// <param name="password">暗号化に使用するパスワード</param>
        /// <returns>暗号化された文字列</returns>
        public static string EncryptString(string srcString, string password)
        {
            string outString = null;

			using (var rijndael = new RijndaelManaged())
            {
				// KeySize and BlockSize are read from the new RijndaelManaged, 256 and 128 bits by
				// default, so GenerateKey yields a 32-byte key and a 16-byte IV.
				byte[] key, iv;
				// パスワードから共有キーと初期化ベクトルを作成
				GenerateKey(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);

                //秘密鍵を指定する
                rijndael.Key = key;
                //初期化ベクトルを指定する
                rijndael.IV = iv;

                // 先頭のランダム文字数
                long msecs = DateTime.Now.Ticks / 1000 % 100000;
                // Both add-ons are taken modulo 100000 and formatted as five zero-padded digits,
                // so each is always exactly five ASCII characters; a remainder of 42 becomes
                // 00042. Encrypting abc could give 00042abc12345, 13 UTF-8 bytes, which PKCS7
                // padding fills to one 16-byte block that Base64 turns into 24 characters.
                string addonHeader = msecs.ToString("00000");
                // 末尾のランダム文字数
                string addonTailor = ((DateTime.Now.Ticks) % 100000).ToString("00000");
                // srcString に対して、付加する
                string newString = addonHeader + srcString + addonTailor;
                // 文字列をバイト型配列に変換する
                byte[] strBytes = Encoding.UTF8.GetBytes(newString);

                // Rijndael共通鍵暗号オブジェクトを作成
				using (var encryptor = rijndael.CreateEncryptor())
                {
                    // バイト型配列を暗号化する
                    byte[] encryptedData = encryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);
					//バイト型配列を文字列に変換して返す
					outString = Convert.ToBase64String(encryptedData);
                }
            }
			return outString;
        }

        /// <summary>
        /// AESで暗号化された文字列を復号化
        /// </summary>
        /// <param name="srcString">復号化する文字列</param>
        /// <param name="password">復号化に使用するパスワード</param>
        /// <returns>復号化された文字列</returns>
        public static string DecryptString(string srcString, string password)
        {
            string outString = null;

            // Rijndaelオブジェクトを作成
			using (var rijndael = new RijndaelManaged())
            {
				byte[] key, iv;
				// パスワードから共有キーと初期化ベクトルを作成
				GenerateKey(password, rijndael.KeySize, out key, rijndael.BlockSize, out iv);

				rijndael.Key = key;
				rijndael.IV = iv;

                // Input that is not valid Base64 throws FormatException here, before any
                // decryption; IsSuccessful does not catch it.
                byte[] strBytes = Convert.FromBase64String(srcString);

                // Rijndael共通鍵暗号オブジェクトを作成
				using (var decryptor = rijndael.CreateDecryptor())
                {
                    // バイト型配列を復号化する
					byte[] decryptedData = decryptor.TransformFinalBlock(strBytes, 0, strBytes.Length);

					// バイト型配列を文字列に変換して返す
					outString = Encoding.UTF8.GetString(decryptedData);
					// 暗号化時「先頭のランダム文字数 + srcString + 末尾のランダム文字数」を
					// 暗号化させているので、復号化には「srcString」の部分をサブストリングを作る
					outString = outString.Substring(5, outString.Length - 10);
                }
            }
            // With the wrong key the padding check usually throws CryptographicException, and a
            // decrypted text shorter than ten characters makes the Substring throw
            // ArgumentOutOfRangeException. For 00042abc12345, Substring(5, 3) keeps abc.
            return outString;
        }

        /// <summary>
        /// パスワードからキーを生成する
        /// </summary>
        /// <param name="password">キーを生成するパスワード</param>
        /// <param name="keySize">キーのサイズ（bit)</param>
        /// <param name="key">暗号化するためのキー</param>
        /// <param name="blockSize">初期化ベクトルのサイズ(bit)</param>
        /// <param name="iv">初期化ベクトル</param>
        private static void GenerateKey(string password, int keySize, out byte[] key, int blockSize, out byte[] iv)
        {
			// The lock makes the lookup and the insert atomic, because the dictionary is static
			// and shared across threads and instances. A password seen before gets back the same
			// arrays stored at its first derivation.
			lock (_createdKeyCache)
			{
				if (_createdKeyCache.ContainsKey(password))
				{
					key = _createdKeyCache[password][0];
					iv = _createdKeyCache[password][1];
					return;
				}

				// 固定のsalt
				var passwordDeriveBytes = new Rfc2898DeriveBytes(password, Encoding.UTF8.GetBytes("SALT_PLACEHOLDER"));
				// The key is drawn first and the IV comes from the next bytes of the same
				// derivation stream, so swapping these two calls would change both values and stop
				// existing text from decrypting.
				key = passwordDeriveBytes.GetBytes(keySize / 8);
				iv = passwordDeriveBytes.GetBytes(blockSize / 8);

				// Entries are never removed, so the cache grows by one entry per distinct
				// password.
				_createdKeyCache.Add(password, new[] { key, iv });
			}
        }

        public EncryptionManager()
        {
			// Password is private and is written only here, when IsNecessaryPassword finds no
			// system.dat, and when IsSuccessful accepts a password.
			Password = DEFAULT_PASSWORD;
        }

        private string Password { get; set; }

        /// <summary>
        /// パスワードが必要かどうかを確認する。
        /// </summary>
        /// <returns>パスワードが必要ならTrue, 不要ならFalse</returns>
		/// <remarks>11のみで使用する。13以降は、DBの[設定]のパスワードで確認してください。</remarks>
		[Obsolete("11 のみで使用する。13 以降は、DBの[設定]のパスワードで確認してください。")]
        public bool IsNecessaryPassword(string targetDataDirectory)
        {
            try
            {
                if (!Directory.Exists(targetDataDirectory))
                {
                    // A missing folder is turned into an exception so it reaches the same catch,
                    // which logs and rethrows every failure as DataException with the
                    // folder-not-found message.
                    throw new Exception();
                }
                var isNecessary = File.Exists(Path.Combine(targetDataDirectory, SYSDAT_FILE));
                if (!isNecessary)
                {
                    Password = DEFAULT_PASSWORD;
                }
                return isNecessary;
            }
            catch (Exception)
            {
                Logger.Error(ERROR_MESSAGE_DIRECTORY_NOT_FOUND);
                throw new DataException(ERROR_MESSAGE_DIRECTORY_NOT_FOUND);
            }
        }

        /// <summary>
        /// パスワードが正しいかどうかをを確認する。
        /// </summary>
        /// <param name="password">確認するパスワード</param>
		/// <remarks>11のみで使用する。13以降は、DBの[設定]のパスワードで確認してください。</remarks>
        /// <returns>パスワードが正しければTrue, 一致しなければFalse</returns>
		[Obsolete("11 のみで使用する。13 以降は、DBの[設定]のパスワードで確認してください。")]
        public bool IsSuccessful(string password, string targetDataDirectory)
        {
            // パスワードが不要な場合は認証しない
            if (!IsNecessaryPassword(targetDataDirectory))
            {
                // A false result here means there is no system.dat, which the return value alone
                // cannot tell apart from a wrong password.
                return false;
            }

            string verification;
            // Only CryptographicException is caught; a read failure or a FormatException from
            // DecryptString propagates to the caller.
            try
            {
                // ファイルからエンコードされた文字列を読み込む
                var encryptString = File.ReadAllText(Path.Combine(targetDataDirectory, SYSDAT_FILE));
                // 読み込んだ文字列と引数で受け取ったパスワードで復号化を行う
                verification = DecryptString(encryptString, password);
            }
            catch (CryptographicException e)
            {
                // パスワードが間違っていたら復号に失敗するので
                Logger.Warn(e, WARNING_MESSAGE_DECRYPTION_FAILED, e.Message);
                return false;
            }

            // 復号化が成功し、設定されている文字列であれば認証成功、パスワードを保持
            if (verification == VERIFICATION_TEXT)
            {
                // The password is stored only when decryption yields exactly the verification
                // text; any other decrypted text returns false.
                Password = password;
                return true;
            }

            return false;
        }

        private static Dictionary<string, byte[][]> _createdKeyCache = new Dictionary<string,byte[][]>();
    }
}
