using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using System.Windows;

namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    /// <summary>
    /// Defines the <see cref="ToolBoxItemDragArgs" />
    /// </summary>
    internal class ToolBoxItemDragArgs
    {
        /// <summary>
        /// Gets the DraggingElement
        /// </summary>
        internal UIElement DraggingElement { get; private set; }
        /// <summary>
        /// Gets the DraggingData
        /// </summary>
        internal DragSourceControlViewModel DraggingData { get; private set; }
        /// <summary>
        /// Gets the ViewModelToDrop
        /// </summary>
        internal LayoutControlViewModel ViewModelToDrop { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolBoxItemDragArgs"/> class.
        /// </summary>
        /// <param name="draggingElement">The draggingElement<see cref="UIElement"/></param>
        /// <param name="draggingData">The draggingData<see cref="DragSourceControlViewModel"/></param>
        internal ToolBoxItemDragArgs(UIElement draggingElement, DragSourceControlViewModel draggingData)
        {
            DraggingElement = draggingElement;
            DraggingData = draggingData;
            // ViewModelToDrop is built once, when the args are created. Without drag data it stays
            // null, so readers must check it before use.
            if (DraggingData != null)
            {
                ViewModelToDrop = LayoutControlTypeHelper.ToViewModel(DraggingData.LayoutControlType);
            }
        }
    }
}
