using System;
using System.Data.SqlServerCe;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource;
using Obtato.Seikyu.Converter.Seikyu20.Data.DataSource.DaoImpl.Models;
using Obtato.Seikyu.Converter.Seikyu20.Model;

namespace Obtato.Seikyu.Converter.Seikyu20
{
    /// <summary>
    /// 請求20まで (SQL Server Compact) のデータファイルを調べます。
    /// </summary>
    public static class DataFile20Utility
    {
        /// <summary>
        /// SQL Server Compact のデータファイルの拡張子
        /// </summary>
        private const string SqlCEExtension = ".sdf";

        /// <summary>
        /// 拡張子が SQL Server Compact のデータファイルの場合 true
        /// </summary>
        /// <param name="ext">拡張子 (".sdf" の形)</param>
        public static bool IsDatabaseSqlCE(string ext)
        {
            return string.Equals(ext, SqlCEExtension, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// データファイルのデータのバージョンを読みます。
        /// </summary>
        /// <param name="filePath">データファイルのパス</param>
        /// <returns>バージョン (例 "20.0.1")。行がなければ null</returns>
        public static string GetSeikyuVersion(string filePath)
        {
            using (var connection = Seikyu20DataAccess.CreateConnection(filePath))
            using (var command = new SqlCeCommand("SELECT [DataVersion] FROM [SeikyuVersion] WHERE [ID] = @ID", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@ID", InternalSystemID.SeikyuVersionID);
                return command.ExecuteScalar() as string;
            }
        }

        /// <summary>
        /// データファイルの設定に保存されたパスワード (暗号化した文字列) を読みます。
        /// </summary>
        /// <param name="filePath">データファイルのパス</param>
        /// <returns>パスワード。設定されていなければ null か空文字</returns>
        public static string GetPassword(string filePath)
        {
            using (var connection = Seikyu20DataAccess.CreateConnection(filePath))
            using (var command = new SqlCeCommand("SELECT [Data] FROM [CommonStorage] WHERE [ID] = @ID", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@ID", StorageID.Setting);
                var setting = Storage.ExtractFrom<Setting>(command.ExecuteScalar() as byte[]);
                if (setting == null || setting.DataManagement == null)
                {
                    return null;
                }
                return setting.DataManagement.Password;
            }
        }
    }
}
