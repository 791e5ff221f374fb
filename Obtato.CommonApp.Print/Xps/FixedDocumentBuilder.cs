/*
 * Builds a FixedDocument from laid-out print pages for preview, printing and PDF output. Each page
 * becomes a fixed page of the page's own size. That fixed page holds a rectangle painted with a
 * VisualBrush of the page, shifted by the offsets converted from millimetres.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;
using Obtato.CommonApp.Print.OutputDevice;

namespace Obtato.CommonApp.Print.Xps
{
    /// <summary>
    /// Turns laid-out print pages into a fixed document, each page painted through a VisualBrush so that
    /// printing and XPS output keep the vector drawing.
    /// </summary>
    internal static class FixedDocumentBuilder
    {
        /// <summary>
        /// WPF units are 1/96 inch and an inch is 25.4 mm, so 1 mm is about 3.78 units; a 10 mm
        /// offset moves the content about 37.8 units.
        /// </summary>
        private const double DipPerMm = 96.0 / 25.4;

        internal static FixedDocument Build(IEnumerable<PrintPage> pages, double offsetLeftMm, double offsetTopMm)
        {
            var document = new FixedDocument();
            foreach (var page in pages)
            {
                // ActualWidth and ActualHeight are only meaningful after layout, so a page not yet
                // measured and arranged is laid out first.
                if (!page.IsMeasureValid || !page.IsArrangeValid)
                    page.UpdateLayout();
                var width = page.ActualWidth;
                var height = page.ActualHeight;

                var fixedPage = new FixedPage { Width = width, Height = height };
                // The brush shows the page's own rectangle from the top left without stretching,
                // so the content keeps its size and only the offset moves it.
                var content = new Rectangle
                {
                    Width = width,
                    Height = height,
                    Fill = new VisualBrush(page)
                    {
                        Stretch = Stretch.None,
                        AlignmentX = AlignmentX.Left,
                        AlignmentY = AlignmentY.Top,
                        ViewboxUnits = BrushMappingMode.Absolute,
                        Viewbox = new Rect(0, 0, width, height),
                    },
                };
                FixedPage.SetLeft(content, offsetLeftMm * DipPerMm);
                FixedPage.SetTop(content, offsetTopMm * DipPerMm);
                fixedPage.Children.Add(content);
                // The fixed page is measured and arranged here so it has a layout before the
                // document is shown or printed.
                fixedPage.Measure(new Size(width, height));
                fixedPage.Arrange(new Rect(0, 0, width, height));

                var pageContent = new PageContent();
                ((IAddChild)pageContent).AddChild(fixedPage);
                document.Pages.Add(pageContent);
            }
            return document;
        }
    }
}
