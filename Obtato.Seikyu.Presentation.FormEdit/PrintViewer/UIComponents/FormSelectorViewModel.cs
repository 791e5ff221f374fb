/*
 * Decides whether the form selector shows. It is Visible only for Founder's Detailed and 集計表 form
 * types, and Collapsed, taking no layout space, for every other type.
 */
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer.UIComponents
{
    using System.ComponentModel;
    using System.Windows;

    /// <summary>
    /// 書式の選択を行うビューモデル。
    /// </summary>
    class FormSelectorViewModel : FormEditChildViewModel
    {
        /// <summary>
        /// FormSelectorVisibility has no setter, and its value changes only when Founder.FormType
        /// does.
        /// </summary>
        static PropertyChangedEventArgs _FormSelectorVisibilityChangeArgs = ObservableHelper.CreateArgs<FormSelectorViewModel>(x => x.FormSelectorVisibility);

        /// <summary>
        /// サービス。
        /// </summary>
        public PreviewService Service { get; set; }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="founder"></param>
        public FormSelectorViewModel(FormEditViewModel founder)
        {
            // Founder is set here because FormSelectorVisibility reads Founder.FormType without a
            // null check.
            Founder = founder;
        }

        /// <summary>
        /// 表示状態を取得する。
        /// </summary>
        public Visibility FormSelectorVisibility
            => (Founder.FormType == Model.FormType.Detailed || Founder.FormType == Model.FormType.集計表)
            ? Visibility.Visible
            : Visibility.Collapsed;
    }
}
