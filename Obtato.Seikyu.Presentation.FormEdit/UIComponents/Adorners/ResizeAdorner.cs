/*
 * Places a ResizeChrome over a ContentControl as the adorner's only visual child. The chrome's
 * DataContext is the adorned item, so the chrome's bindings refer to that item. ArrangeOverride
 * stretches the chrome over the adorner's full bounds.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Obtato.Common.Core;

namespace Obtato.Seikyu.Presentation.FormEdit.UIComponents.Adorners
{
    [CoverageExclusive("Viewクラスのため")]
    public class ResizeAdorner: Adorner
    {
        private VisualCollection _visuals;

        private ResizeChrome chrome;

        /// <summary>
        /// Together with GetVisualChild, this reports the chrome held in _visuals so WPF renders
        /// it.
        /// </summary>
        protected override int VisualChildrenCount
        {
            get { return _visuals.Count; }
        }


        public ResizeAdorner(ContentControl designerItem)
            : base(designerItem)
        {
            chrome = new ResizeChrome();
            _visuals = new VisualCollection(this);
            _visuals.Add(chrome);
            chrome.DataContext = designerItem;
        }


        #region override Method
        //Arrangeのオーバーライド
        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            chrome.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }


        protected override Visual GetVisualChild(int index)
        {
            return _visuals[index];
        } 
        #endregion
    }
}
