/*
 * Builds the layout editor's top option panel. InitializeTab creates one layout tab view model,
 * initializes it as a child of this panel and appends it to LayoutOptionTabs, then shows the first
 * entry of that list as the current content.
 */
using Obtato.Seikyu.Presentation.FormEdit.Common;

namespace Obtato.Seikyu.Presentation.FormEdit.LayoutEditor
{
    /// <summary>
    /// レイアウトエディタの上部オプション部分。レイアウトタブ (ツールボックス) を持つ。
    /// </summary>
    public class LayoutEditorOptionPanelViewModel : OptionPanelViewModel
    {
        /// <summary>
        /// レイアウトタブを作り、初期タブにする
        /// </summary>
        public override void InitializeTab()
        {
            // レイアウトタブの初期化
            var layoutTabViewModel = new LayoutEditorLayoutTabViewModel();
            InitializeChild(layoutTabViewModel);
            LayoutOptionTabs.Add(layoutTabViewModel);

            // 初期タブ
            CurrentContent = LayoutOptionTabs[0];
        }
    }
}
