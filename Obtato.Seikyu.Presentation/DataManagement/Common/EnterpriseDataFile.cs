/*
 * Checks whether an enterprise data file can be opened for exclusive read/write, from the cheapest
 * check to the costliest. It checks existence first, then the read-only attribute, then an actual
 * open that shares with no one. The first failing check decides the result.
 */
using System;
using System.IO;

namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    /// <summary>
    /// 事業所データファイルを開けるかどうかを調べる
    /// </summary>
    public static class EnterpriseDataFile
    {
        /// <summary>
        /// 事業所データファイルを開けない理由
        /// </summary>
        public enum ErrorType
        {
            /// <summary>開ける</summary>
            NoError,
            /// <summary>ファイルが無い</summary>
            NotFound,
            /// <summary>読み取り専用で書き込めない</summary>
            ReadOnly,
            /// <summary>統合に対応していないデータ</summary>
            MergeUnspported,
            /// <summary>他のプログラムが開いている (共有されている)</summary>
            Shared,
        }

        /// <summary>
        /// 事業所データファイルを開けるかどうかを調べる。
        /// </summary>
        /// <param name="fileFullPath">事業所データファイルのフルパス</param>
        /// <returns>開けない理由。開けるときは NoError</returns>
        public static ErrorType GetErrorType(string fileFullPath)
        {
            // This runs before GetAttributes, which would throw for a missing file.
            if (string.IsNullOrEmpty(fileFullPath) || !File.Exists(fileFullPath))
            {
                return ErrorType.NotFound;
            }

            // The attribute check reports read-only without opening the file.
            if ((File.GetAttributes(fileFullPath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
            {
                return ErrorType.ReadOnly;
            }

            // Opening with FileShare.None fails if any other handle is open. The stream is
            // disposed at once, so no lock is kept after the method returns.
            try
            {
                // 書き込みで、他に開いている者がいない状態で開けるか
                using (new FileStream(fileFullPath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
            }
            catch (UnauthorizedAccessException)
            {
                // Denied write access is reported the same way as the read-only attribute.
                return ErrorType.ReadOnly;
            }
            catch (IOException)
            {
                // Any other I/O failure while opening is reported as Shared.
                return ErrorType.Shared;
            }

            return ErrorType.NoError;
        }
    }
}
