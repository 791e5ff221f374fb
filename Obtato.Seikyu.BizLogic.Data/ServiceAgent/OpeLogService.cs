using Obtato.Seikyu.Model;
using Slf;
using Unity;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 操作ログを記録するサービス。Each operation is one line in the application log, marked
    /// "[操作ログ]"; EndApplication and OnSessionEnding close the application's entries once.
    /// </summary>
    public class OpeLogService : IOpeLogService
    {
        private const string FORMAT = "[操作ログ] {0}";

        private bool _isRunning;

        [Dependency]
        public ILogger Logger { get; set; }

        public void BeginApplication()
        {
            this._isRunning = true;
            this.Write("アプリケーション開始");
        }

        public void EndApplication()
        {
            this.End("アプリケーション終了");
        }

        public void OnSessionEnding()
        {
            this.End("セッション終了によるアプリケーション終了");
        }

        public void WriteOpeLogByName(string name, int option = 1)
        {
            this.Write(string.Format("画面 <{0}> オプション <{1}>", name, option));
        }

        public void WriteOpeLogByMenuItemType(MenuItemType menuItemType, int option, bool isAuto = false)
        {
            this.Write(string.Format("メニュー <{0}> オプション <{1}>{2}", menuItemType, option, isAuto ? " 自動" : string.Empty));
        }

        public void WriteOpeLogByEnterpriseNameId(string enterpriseNameId)
        {
            this.Write(string.Format("事業所データ <{0}>", enterpriseNameId));
        }

        public void WriteOpeLogByChangeFormType(FormType from, FormType to)
        {
            this.Write(string.Format("帳票の種類の変更 <{0}> → <{1}>", from, to));
        }

        public void WriteOpeLogByBusinessNumber(int option)
        {
            this.Write(string.Format("設定 登録番号 オプション <{0}>", option));
        }

        // The end is written only after a begin and only once, so a session ending after the
        // window has closed adds nothing.
        private void End(string message)
        {
            if (!this._isRunning)
            {
                return;
            }
            this._isRunning = false;
            this.Write(message);
        }

        private void Write(string message)
        {
            this.Logger.Info(FORMAT, message);
        }
    }
}
