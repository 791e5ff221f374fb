/*
 * Reports a data access failure by showing one fixed error message box through the injected dialog
 * service. Show uses the dispatcher of the calling thread and either opens the dialog straight
 * away or queues it on that dispatcher.
 */
using System.Windows;
using System.Windows.Threading;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource.Core;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation
{
    /// <summary>
    /// データアクセスエラー時のメッセージ通知機能を提供するクラスです。
    /// </summary>
    /// <seealso cref="IDataAccessErrorMessage"/>
    public class DataAccessErrorMessage : IDataAccessErrorMessage
    {
        /// <summary>
        /// ダイアログサービスを取得または設定します。
        /// </summary>
        /// <seealso cref="IDialogService"/>
        [Dependency]
        public IDialogService Dialog { get; set; }

        /// <summary>
        /// メッセージを表示します。
        /// </summary>
        public void Show()
        {
            Dispatcher dispatcher = Dispatcher.CurrentDispatcher;
            if (dispatcher.CheckAccess())
            {
            	this.ShowDialogCore();
            }
            else
            {
                // BeginInvoke queues the dialog without waiting, so Show can return before the
                // message box is closed.
                dispatcher.BeginInvoke(new System.Action(this.ShowDialogCore));
            }
        }

        private void ShowDialogCore()
        {
            this.Dialog.Show(Properties.Resources.Message001_M918, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
