namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    /// <summary>
    /// バックアップファイルの名前と保存先の検証。
    /// </summary>
    public interface IBackupFileNameValidator
    {
        /// <summary>使えるなら true。使えなければメッセージを表示して false。</summary>
        bool Validate(string fileName, string directoryName);
    }
}
