/*
 * The final page of the CSV import popup has no state of its own: its close button only forwards
 * to the parent CsvImportPopupViewModel's CloseWindowCommand with a null parameter, so it works
 * only while hosted by that popup.
 */
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.CsvImport
{
    /// <summary>
    /// CsvImportPopupPage5ViewModel
    /// </summary>
    public class CsvImportPopupPage5ViewModel : ChildViewModelBase
    {
        #region プロパティ

        public SimpleCommand<object, object> CloseButtonCommand { get; set; }

        #endregion

        #region コンストラクタ

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public CsvImportPopupPage5ViewModel()
        {
            // 閉じるボタンが押された場合のコマンド
            CloseButtonCommand = new SimpleCommand<object, object>(OnClose);
        }

        #endregion

        #region コマンド実行
        
        /// <summary>
        /// 閉じるボタンが押された場合のコマンド
        /// </summary>
        private void OnClose(object sender)
        {
            (Parent as CsvImportPopupViewModel).CloseWindowCommand.Execute(null);
        }

        #endregion 

    }
}
