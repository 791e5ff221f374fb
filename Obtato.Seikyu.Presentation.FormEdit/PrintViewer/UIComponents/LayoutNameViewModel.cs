/*
 * Shows the current layout name by reading it live from the PreviewService passed to the
 * constructor. UpdateLayoutName must be called after the service's name changes so that bindings
 * re-read it.
 */
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer.UIComponents
{
    using System.ComponentModel;

    /// <summary>
    /// 現在のレイアウト名を表示するビューモデル。
    /// </summary>
    class LayoutNameViewModel : FormEditChildViewModel
    {
        private PreviewService _service;
        static PropertyChangedEventArgs _LayoutNameChangeArgs = ObservableHelper.CreateArgs<LayoutNameViewModel>(x => x.LayoutName);

        /// <summary>
        /// レイアウト名。
        /// </summary>
        public string LayoutName
        {
            // Has no null check, so a null service passed to the constructor makes this getter
            // throw.
            get { return _service.LayoutName; }
        }

        /// <summary>
        /// レイアウトの変更通知メソッド。
        /// </summary>
        internal void UpdateLayoutName()
        {
            NotifyPropertyChanged(_LayoutNameChangeArgs);
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="service"></param>
        public LayoutNameViewModel(PreviewService service)
        {
            _service = service;
        }
    }
}
