/*
 * Holds the state of one drag in the layout editor: the dragged element, its view model, the
 * template for the drag image, the start position and the click offset. All values are fixed at
 * construction except InitialMouseOffset, which has an internal setter and can be updated while
 * the drag is in progress.
 */
using System.Windows;
using System.Windows.Controls;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    /// <summary>
    /// LayouEditorControlのドラッグ中データ保持をするための引数定義クラスです
    /// </summary>
    internal class LayoutEditorControlDragArgs
    {
        #region プロパティ

        /// <summary>
        /// 現在ドラッグされているUI要素
        /// </summary>
        internal UIElement DragedElement { get; private set; }

        /// <summary>
        /// 現在ドラッグされているUI要素のViewModel
        /// </summary>
        internal ChildViewModelBase DragedData { get; private set; }

        /// <summary>
        /// ドラッグ中に表示する画像のDataTemplate
        /// </summary>
        internal DataTemplate AdornerTemplate { get; private set; }

        /// <summary>
        /// ドラッグ開始位置
        /// </summary>
        internal Point InitialMousePosition { get; private set; }

        /// <summary>
        /// 要素をクリックした際、要素の原点とクリック点の座標差分
        /// </summary>
        internal Vector InitialMouseOffset { get; set; }

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dragedElement">ドラッグされているUI要素</param>
        /// <param name="dragedData">ドラッグされているUI要素のViewModel</param>
        /// <param name="adornerTemplate">ドラッグ中に表示する画像のDataTemplate</param>
        /// <param name="initialMousePosition">ドラッグ開始位置</param>
        /// <param name="initialMouseOffset">要素の原点とクリック点の座標差分</param>
        internal LayoutEditorControlDragArgs(UIElement dragedElement,
            ChildViewModelBase dragedData,
            DataTemplate adornerTemplate,
            Point initialMousePosition,
            Vector initialMouseOffset)
        {
            // No argument is checked, so a null element, view model or template is stored as is.
            this.DragedElement = dragedElement;
            this.DragedData = dragedData;
            this.AdornerTemplate = adornerTemplate;
            // Point and Vector are structs, so the position and offset are copied here and later
            // changes to the caller's variables do not affect this object.
            this.InitialMousePosition = initialMousePosition;
            this.InitialMouseOffset = initialMouseOffset;
        }
    }
}
