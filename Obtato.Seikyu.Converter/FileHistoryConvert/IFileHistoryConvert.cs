/*
 * Declares the contracts for converting file history data for each release from 16 to 22. All of
 * them share a settable logger, file system service and file history service. Each release adds
 * one conversion method with no parameters, so its inputs come only from those properties.
 */
using Slf;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;

namespace Obtato.Seikyu.Converter.FileHistoryConvert
{
    /// <summary>
    /// 履歴データ変換の共通インターフェース
    /// </summary>
    public interface IFileHistoryConvert
    {
        /// <summary>
        /// ロガー
        /// </summary>
        ILogger Logger { get; set; }

        /// <summary>
        /// ファイルシステムサービス
        /// </summary>
        IFileSystemService FileSystemService { get; set; }

        /// <summary>
        /// ファイル履歴情報サービス
        /// </summary>
        IFileHistoryService FileHistoryService { get; set; }
    }

    /// <summary>バージョン 16 用履歴データ変換</summary>
    public interface IFileHistoryConvertTo16 : IFileHistoryConvert
    {
        /// <summary>
        /// Takes no arguments and returns nothing; all input reaches it through the shared
        /// properties.
        /// </summary>
        void ConvertTo16();
    }

    /// <summary>バージョン 17 用履歴データ変換</summary>
    public interface IFileHistoryConvertTo17 : IFileHistoryConvert
    {
        /// <summary>
        /// Each per-release interface extends only IFileHistoryConvert, so one class may implement
        /// several steps.
        /// </summary>
        void ConvertTo17();
    }

    /// <summary>バージョン 18 用履歴データ変換</summary>
    public interface IFileHistoryConvertTo18 : IFileHistoryConvert
    {
        void ConvertTo18();
    }

    /// <summary>バージョン 19 用履歴データ変換</summary>
    public interface IFileHistoryConvertTo19 : IFileHistoryConvert
    {
        void ConvertTo19();
    }

    /// <summary>バージョン 20 用履歴データ変換</summary>
    public interface IFileHistoryConvertTo20 : IFileHistoryConvert
    {
        void ConvertTo20();
    }

    /// <summary>バージョン 21 用履歴データ変換</summary>
    public interface IFileHistoryConvertTo21 : IFileHistoryConvert
    {
        void ConvertTo21();
    }

    /// <summary>バージョン 22 用履歴データ変換</summary>
    public interface IFileHistoryConvertTo22 : IFileHistoryConvert
    {
        void ConvertTo22();
    }
}
