/*
 * Shared base for the file-history converters. It holds the history file-name pattern plus logger
 * and service properties that each converter uses but nothing here assigns.
 */
using System;
using Slf;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.PresentationCore.DataConvert;

namespace Obtato.Seikyu.Converter.FileHistoryConvert
{
    public abstract class FileHistoryConvertBase : IFileHistoryConvert
    {
        /// <summary>
        /// {0} takes the version number; for example, 16 gives FileHistory16.dat.
        /// </summary>
        protected const string HISTORY_FILE_NAME = "FileHistory{0}.dat";

        /// <summary>
        /// ロガー
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// ファイルシステムサービス
        /// </summary>
        public IFileSystemService FileSystemService { get; set; }

        /// <summary>
        /// ファイル履歴情報でサービス
        /// </summary>
        public IFileHistoryService FileHistoryService { get; set; }
    }
}
