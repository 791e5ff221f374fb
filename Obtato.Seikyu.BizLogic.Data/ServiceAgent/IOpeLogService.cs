using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.ServiceAgent
{
    /// <summary>
    /// 操作ログ(起動、終了、画面やメニューの操作)を記録するサービス。
    /// </summary>
    public interface IOpeLogService
    {
        /// <summary> アプリケーションの開始 </summary>
        void BeginApplication();

        /// <summary> アプリケーションの終了 </summary>
        void EndApplication();

        /// <summary> Windows のセッション終了(ログオフ、シャットダウン)によるアプリケーションの終了 </summary>
        void OnSessionEnding();

        /// <summary> 画面(タブ、ダイアログ)の操作 </summary>
        void WriteOpeLogByName(string name, int option = 1);

        /// <summary> メニューの操作 </summary>
        void WriteOpeLogByMenuItemType(MenuItemType menuItemType, int option, bool isAuto = false);

        /// <summary> 事業所データ(データファイル名から拡張子を除いたもの)を開いた、作った </summary>
        void WriteOpeLogByEnterpriseNameId(string enterpriseNameId);

        /// <summary> 帳票の種類の変更 </summary>
        void WriteOpeLogByChangeFormType(FormType from, FormType to);

        /// <summary> 設定の保存(option は登録番号の設定の有無) </summary>
        void WriteOpeLogByBusinessNumber(int option);
    }
}
