/*
 * Backs a one-button notice dialog with a fixed title and a fixed message; its only action closes
 * the dialog.
 */
using System.Windows.Input;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.ViewModels
{
    /// <summary>
    /// 動作確認対象外税率ダイアログのビューモデル。
    /// 税率区分テーブルの日付が正しくないときに、その旨を知らせる。
    /// </summary>
    public class WarnTaxRateTypeViewModel : ViewModelBaseEX
    {
        public WarnTaxRateTypeViewModel()
        {
            DisplayName = "税率の確認";
            // The command has no can-execute check and ignores its parameter, so it always closes
            // with a result of true.
            CloseCommand = new SimpleCommand<object, object>(x => RaiseCloseRequest(true));
        }

        /// <summary>表示するメッセージ</summary>
        public string Message
        {
            get { return "税率の設定に動作確認の対象外の日付が含まれています。税率の設定を確認してください。"; }
        }

        /// <summary>閉じる</summary>
        public ICommand CloseCommand { get; private set; }
    }
}
