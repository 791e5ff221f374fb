/*
 * Supplies the default environment values, computed on every access rather than stored.
 */
using System;
using System.IO;
using Obtato.Seikyu.Model.Properties;

namespace Obtato.Seikyu.Model
{
    /// <summary>
    /// 実行環境の値(既定)。作業ディレクトリはドキュメントフォルダーの Obtato\Seikyu。
    /// </summary>
    public class EnvironmentImpl : IEnvironmentImpl
    {
        /// <summary>作業ディレクトリ</summary>
        public string SeikyuWorkDirectory
        {
            get
            {
                // Two folders nested under the user's Personal folder; nothing here creates them.
                return Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Obtato"), "Seikyu");
            }
        }

        /// <summary>現在のバージョン(メジャー.マイナー、例 "22.0")</summary>
        public string Version
        {
            // The minor part is always 0; only the major number comes from resources.
            get { return Resources.Product_MajorVersion + ".0"; }
        }
    }
}
