/*
 * Holds the message for the waiting dialog and opens it through the concrete DialogService. The
 * message is set before the dialog is shown, so it appears with its text.
 */
using System.ComponentModel;
using Unity;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.Dialog
{
    /// <summary>
    /// 「処理中です。しばらくお待ちください」ダイアログのビューモデル。
    /// ShowDialog で表示し、処理が終わったら RaiseCloseRequest で閉じる。
    /// </summary>
    public class WaitingViewModel : ViewModelBaseEX
    {
        /// <summary>
        /// The cached args are shared by all instances.
        /// </summary>
        private static readonly PropertyChangedEventArgs _waitingMessageChangeArgs =
            ObservableHelper.CreateArgs<WaitingViewModel>(x => x.WaitingMessage);

        /// <summary>
        /// The message starts empty, not null, so the view has text to bind before the first call.
        /// </summary>
        private string _waitingMessage = string.Empty;

        /// <summary>
        /// ダイアログの表示 (待機ダイアログは画面側の型を使うので、実装クラスのまま受け取る)
        /// </summary>
        [Dependency]
        public DialogService DialogService { get; set; }

        /// <summary>表示するメッセージ。</summary>
        public string WaitingMessage
        {
            get { return _waitingMessage; }
            private set
            {
                // Setting the same message twice raises no notice.
                if (_waitingMessage == value)
                {
                    return;
                }
                _waitingMessage = value;
                NotifyPropertyChanged(_waitingMessageChangeArgs);
            }
        }

        /// <summary>メッセージを表示してダイアログを開く(閉じられるまで戻らない)。</summary>
        /// <param name="message">表示するメッセージ。</param>
        /// <param name="ownerViewModel">親画面のビューモデル。</param>
        public void ShowDialog(string message, ViewModelBaseEX ownerViewModel)
        {
            WaitingMessage = message;
            // The method returns only after the dialog has been closed.
            DialogService.ShowWaitingDialog(this, ownerViewModel);
        }
    }
}
