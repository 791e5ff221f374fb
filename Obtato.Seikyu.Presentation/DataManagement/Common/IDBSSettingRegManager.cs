namespace Obtato.Seikyu.Presentation.DataManagement.Common
{
    /// <summary>
    /// バックアップの保存先をオンラインドライブ(DBS)にするかどうかの設定。
    /// </summary>
    public interface IDBSSettingRegManager
    {
        /// <summary>保存先をオンラインドライブにするかどうか(読めなければ false)。</summary>
        bool GetValue();

        /// <summary>保存先をオンラインドライブにするかどうかを保存する。</summary>
        void SetValue(bool isDBS);

        /// <summary>保存先のフォルダ。</summary>
        string GetBackupDirectory(bool isDBS);
    }
}
