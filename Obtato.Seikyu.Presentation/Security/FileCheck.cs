/*
 * Accepts a file only when its signing certificate has the same subject and issuer as the
 * certificate of the running program's entry assembly. GetSigner returns null when the file is
 * missing, unsigned or unsupported, and either null makes Verify return false.
 */
using System;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// ファイルがこのプログラムと同じ発行元のものかを検証する
    /// </summary>
    public static class FileCheck
    {
        /// <summary>
        /// ファイルの署名の証明書が、このプログラム自身の署名の証明書と同じ発行先・発行元かどうかを検証する。
        /// </summary>
        /// <param name="filePath">検証するファイル</param>
        /// <returns>同じなら true。どちらかに署名が無い、ファイルが無い場合は false</returns>
        public static bool Verify(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return false;
            }

            // With no entry assembly, null is passed in, GetSigner returns null, and the result is
            // false.
            var own = GetSigner(Assembly.GetEntryAssembly() != null ? Assembly.GetEntryAssembly().Location : null);
            var target = GetSigner(filePath);
            if (own == null || target == null)
            {
                return false;
            }

            // The names are compared as exact strings, so an equal Subject with a different Issuer
            // still gives false.
            return own.Subject == target.Subject && own.Issuer == target.Issuer;
        }

        private static X509Certificate GetSigner(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return null;
            }
            try
            {
                return X509Certificate.CreateFromSignedFile(filePath);
            }
            catch (CryptographicException)
            {
                // 署名が無い
                return null;
            }
            catch (PlatformNotSupportedException)
            {
                return null;
            }
        }
    }
}
