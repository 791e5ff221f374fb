namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// オンラインドライブ(データの預け入れ、ログイン設定)のサービス。
    /// </summary>
    public interface IDBSService
    {
        /// <summary> オンラインドライブ(連携サービス)を起動する </summary>
        void StartObtatoDrive();

        /// <summary> ログイン設定がされているかどうか </summary>
        bool CheckLoginSetting();

        /// <summary> バックアップファイルをオンラインドライブに送る </summary>
        void SendBackupFile(string fileName);

        /// <summary> 自動バックアップのファイルをオンラインドライブに送る </summary>
        void SendAutoBackupFile(string fileName);

        /// <summary> 操作不能(データファイルが読み取り専用)の警告を表示する </summary>
        void ShowReadOnlyWarning(string message);

        /// <summary> 操作不能(データファイルが読み取り専用)の警告を owner(ウィンドウ)の上に表示する </summary>
        void ShowReadOnlyWarning(object owner, string message);
    }
}
