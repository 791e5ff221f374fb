/*
 * Code-behind for a list item control that ties mouse gestures on its grid to the row's
 * selectCheck checkbox. A right click checks the box, and entering the row with the left button
 * held toggles it, so dragging across rows flips each row passed over.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Obtato.Common.Core;


namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
    [CoverageExclusive("Viewクラスのため")]
    public partial class FormListContentsItemView : UserControl
    {

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FormListContentsItemView()
            : base()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// 右クリックされたら、該当行のチェックボックスにチェックを入れる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParentGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // IsChecked is a nullable bool, so comparing it to false leaves an indeterminate
            // (null) box unchanged. Only an unchecked box becomes checked, and a box that is
            // already checked stays checked rather than toggling.
            if (selectCheck.IsChecked == false)
            {
                // チェック状態
                selectCheck.IsChecked = true;
            }
        }

        /// <summary>
        /// 左クリックドラッグされたら、該当行のチェック状態を逆転させる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ParentGrid_MouseEnter(object sender, MouseEventArgs e)
        {
            // Only an entry with the left button down counts as a drag. Negating null gives null,
            // so an indeterminate box stays indeterminate, and re-entering the same row during one
            // drag flips it back.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // チェック状態を逆にセットする
                selectCheck.IsChecked = !selectCheck.IsChecked;
            }
        }
    }
}
