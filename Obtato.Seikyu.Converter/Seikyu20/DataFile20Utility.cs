using System;
using System.Data.SqlServerCe;
using System.Text.RegularExpressions;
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
        /// データファイルの拡張子 (".SD" とメジャーバージョン)
        /// </summary>
        private static readonly Regex DataFileExtension = new Regex(@"^\.SD(?<version>[0-9]+)$", RegexOptions.IgnoreCase);

        /// <summary>
        /// SQL Server Compact を使った最後のバージョン (21 から SQLite)
        /// </summary>
        private const int LastSqlCEVersion = 20;

        /// <summary>
        /// 拡張子が SQL Server Compact のデータファイル (請求20まで: .SD15 ～ .SD20) の場合 true
        /// </summary>
        /// <param name="ext">拡張子 (".SD20" の形)</param>
        public static bool IsDatabaseSqlCE(string ext)
        {
            var match = DataFileExtension.Match(ext ?? string.Empty);
            return match.Success && int.Parse(match.Groups["version"].Value) <= LastSqlCEVersion;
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
