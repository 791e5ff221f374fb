using System;

namespace Obtato.Seikyu.PresentationCore.DataConvert
{
    /// <summary>
    /// 旧バージョンのデータとレジストリを現在のバージョンへ変換する。
    /// </summary>
    public interface IConvertManager
    {
        /// <summary>変換処理の進捗変更。引数は変換元バージョンごとの ConvertingNNEventArgs。</summary>
        event EventHandler<EventArgs> ConvertingProcessChanged;

        /// <summary>変換対象のファイルを作業フォルダへ移し、移した先のパスを返す。</summary>
        string MoveFiles(string targetPath);

        /// <summary>データファイルを変換し、変換後のファイルのパスを返す。</summary>
        string DataConvert(string targetPath, string encryptPassword);

        /// <summary>旧バージョンのレジストリ設定を変換する。</summary>
        void RegistryConvert();

        /// <summary>作業フォルダを削除する。</summary>
        void DeleteDirectory(string targetPath);
    }
}
