using System;
using Slf;
using Obtato.Seikyu.BizLogic.DI;

namespace Obtato.Seikyu.Converter.DataConvert
{
    /// <summary>
    /// Template for one upgrade step. DataConvert stores the inputs, lets the subclass prepare a
    /// working copy, then runs the subclass's conversion on that copy. Subclasses rely on the
    /// properties being set in this order.
    /// </summary>
    internal abstract class DataConvertBase : IDataConvertBase
    {
        /// <summary>
        ///     実際にコンバートを行います。
        /// </summary>
        /// <param name="businessName"> 担当者名 </param>
        /// <param name="targetPath"> コンバートを行うファイルのパス </param>
        /// <param name="password"> パスワード </param>
        public void DataConvert(string businessName, string targetPath, string password)
        {
            // Only null or empty is rejected here. A path that does not exist is left for
            // CreateTemporaryFile to report.
            if (string.IsNullOrEmpty(targetPath))
            {
                throw new ArgumentNullException("targetPath");
            }
            // These values are stored before either abstract step runs, because both subclass
            // steps read them from the properties instead of taking parameters.
            BusinessName = businessName;
            TargetPath = targetPath;
            Password = password;
            // This must run before ExecuteDataConvert: it sets ConvertedFilePath as a side effect,
            // and the conversion opens that path.
            ConvertedFolderPath = CreateTemporaryFile();
            // Runs only after the working folder has been created successfully; a failure in
            // CreateTemporaryFile propagates and skips the conversion.
            ExecuteDataConvert();
        }

        /// <summary>
        ///     器の中で作業を行うためのファイルを作製します。
        /// </summary>
        /// <returns> 作製された一時フォルダのパス </returns>
        public abstract string CreateTemporaryFile();

        /// <summary>
        ///     実際にコンバートを実行します。
        /// </summary>
        public abstract void ExecuteDataConvert();

        /// <summary>
        ///     ロガー
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        ///     コンバートを行うファイルのパス
        /// </summary>
        public string TargetPath { get; set; }

        /// <summary>
        ///     コンバートを行う担当者
        /// </summary>
        public string BusinessName { get; set; }

        /// <summary>
        ///     コンバートを行うファイルのパスワード
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        ///     コンバート作業中のフォルダ。CreateTemporaryFileで作成したものが入る。
        /// </summary>
        public string ConvertedFolderPath { get; set; }

        /// <summary>
        ///     コンバートを行うファイル
        /// </summary>
        public string ConvertedFilePath { get; set; }
    }
}
