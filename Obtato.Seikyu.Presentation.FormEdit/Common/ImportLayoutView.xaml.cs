/*
 * Shows a preview of a selected layout and, when OK is clicked, renders that preview into a PNG
 * thumbnail whose bytes go to the view model's Execute. On load the window subscribes to the view
 * model's file-selected event. Each selection replaces the preview with a new page view built for
 * the layout's form type. The OK handler then finds that view's canvas, scales it into a rectangle
 * of at most 150x120 (times FACTOR) and encodes the render.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Obtato.Seikyu.Presentation.FormEdit.LayoutEditor;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// ImportLayoutView.xaml の相互作用ロジック
    /// </summary>
    [Obtato.Common.Core.CoverageExclusive("Viewクラスのため")]
    public partial class ImportLayoutView : Window
    {
        #region 定数
        private const int IMAGE_WIDTH = 150;
        private const int IMAGE_HEIGHT = 120;
        /// <summary>
        /// At 96 DPI one device-independent unit is one pixel, so the bitmap's pixel size equals
        /// the Viewbox's layout size.
        /// </summary>
        private const int Dpi = 96;
        private const int FACTOR = 4;
        #endregion

        /// <summary>
        /// Current preview element; it stays null until a layout is selected, so clicking OK before
        /// that makes GetPrintRoot throw NotSupportedException.
        /// </summary>
        FrameworkElement _layoutView;

        public ImportLayoutView()
        {
            InitializeComponent();
            // DataContext is read only when the window loads, so a view model assigned after that
            // is never subscribed.
            this.Loaded += new RoutedEventHandler(ImportLayoutView_Loaded);
        }

        void ImportLayoutView_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as ImportLayoutViewModel;
            if (vm != null)
            {
                vm.PostLayoutFileSelected += new EventHandler<PostLayoutFileSelectedEventArgs>(vm_PostLayoutFileSelected);
            }
        }

        void vm_PostLayoutFileSelected(object sender, PostLayoutFileSelectedEventArgs args)
        {
            var vm = this.DataContext as ImportLayoutViewModel;
            if (vm != null)
            {
                // The old preview is removed first so the pane holds only one page view at a time.
                LayoutViewPane.Children.Remove(_layoutView);
                _layoutView = CreateThumnailContent(args.Layout);
                LayoutViewPane.Children.Add(_layoutView);
                // Forces a layout pass now, so the canvas has its measured size before
                // CreateBitmap reads Width and Height.
                _layoutView.UpdateLayout();
            }
        }

        /// <summary>
        /// OKボタンがクリックされたイベントを処理します
        /// </summary>
        /// <param name="sender">OKボタン</param>
        /// <param name="args">イベント引数</param>
        void OKButton_Click(object sender, EventArgs args)
        {
            var vm = this.DataContext as ImportLayoutViewModel;
            if (vm != null)
            {
                byte[] bitmap = CreateBitmap();
                vm.Execute(bitmap);
            }
        }

        /// <summary>
        /// サムネイルを作ります
        /// </summary>
        /// <returns>サムネイルデータ</returns>
        private byte[] CreateBitmap()
        {
            // 印刷対象となるFrameworkElementを探します
            var printRoot = GetPrintRoot(_layoutView);
            // コンテンツをトリミングします
            printRoot.ClipToBounds = true;

            int thumWidth = 0;
            int thumHeight = 0;
            //
            // サムネイルサイズを計算する
            // (サムネイルのサイズは150x120以下で縦または横が最大)
            //
            if (printRoot.Width * IMAGE_HEIGHT > printRoot.Height * IMAGE_WIDTH)
            {
                // 横長の書式
                thumWidth = IMAGE_WIDTH;
                // Landscape case: the width is fixed and the height follows the page's aspect
                // ratio. For example, with 600x400, (int)(150 * 0.666...) = 100, since the cast
                // truncates.
                thumHeight = (int)(IMAGE_WIDTH * (printRoot.Height / printRoot.Width));
            }
            else
            {
                // 縦長の書式
                thumWidth = (int)(IMAGE_HEIGHT * (printRoot.Width / printRoot.Height));
                thumHeight = IMAGE_HEIGHT;
            }

            // Multiply by FACTOR to render at four times the pixel count. For example, a 600x400
            // page gives 150x100, which is then rendered at 600x400 at 96 DPI.
            thumWidth *= FACTOR;
            thumHeight *= FACTOR;

            // 書式をビジュアルブラシに
            var brush = new VisualBrush(printRoot);

            // 矩形にビジュアルブラシを紐付け (この矩形をサムネイルへ描画する)
            var rectangle = new Rectangle() { Fill = brush, Width = thumWidth, Height = thumHeight };

            // 矩形をビジュアル化 => ビジュアルを貼る
            var viewBox = new Viewbox();
            viewBox.Child = rectangle;

            // 描画する矩形の大きさ
            viewBox.Measure(new Size(thumWidth, thumHeight));
            viewBox.Arrange(new Rect(0, 0, thumWidth, thumHeight));
            viewBox.UpdateLayout();

            // レンダラーを作ります
            var renderrer = new RenderTargetBitmap(thumWidth, thumHeight, Dpi, Dpi, PixelFormats.Default);
            renderrer.Render(viewBox);

            // PNGエンコーダでレンダラーをエンコードして
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(renderrer));

            // フレーム メモリストリーム
            var stream = new MemoryStream();
            encoder.Save(stream);

            // Saving leaves the position at the end, so it is rewound here or ReadBytes would
            // return nothing.
            stream.Position = 0;

            // イメージデータを BLOB として読み込みます
            using (var binaryReader = new BinaryReader(stream))
            {
                // Disposing the reader also closes the memory stream.
                return binaryReader.ReadBytes((int)stream.Length);
            }
        }

        /// <summary>
        /// サムネイルを作るコンテントを作ります
        /// </summary>
        /// <param name="layout">書式オブジェクト</param>
        /// <returns>サムネイルを作るコンテント</returns>
        private FrameworkElement CreateThumnailContent(LayoutBase layout)
        {
            var content = CreatePageView(layout.FormType);

            // リソースを拾ってくる
            var resources = new FormEditView().Resources.MergedDictionaries.AsEnumerable();
            resources = resources.Union(new LayoutEditorMainAreaView().Resources.MergedDictionaries.AsEnumerable());
            foreach (var resource in resources)
            {
                content.Resources.MergedDictionaries.Add(resource);
            }
            // Only the first page of the layout is previewed and thumbnailed.
            content.DataContext = new LayoutViewModel() { Layout = layout }.Pages[0];

            return content;
        }

        /// <summary>
        /// 印刷対象となるFrameworkElementを取得します
        /// </summary>
        /// <param name="fe">ページインターフェイス</param>
        /// <returns>印刷対象となるFrameworkElement</returns>
        private FrameworkElement GetPrintRoot(FrameworkElement fe)
        {
            // Only these two view types expose a LayoutCanvas to render, and any other element is
            // rejected.
            if (fe is FormSectionsView)
            {
                return (fe as FormSectionsView).LayoutCanvas;
            }
            else if (fe is TilesView)
            {
                return (fe as TilesView).LayoutCanvas;
            }
            else
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// 書式に対するページインターフェイスを作ります
        /// </summary>
        /// <param name="formType">書式タイプ</param>
        /// <returns>書式に対するページインターフェイス</returns>
        private FrameworkElement CreatePageView(FormType formType)
        {
            // Each form type maps to one of two page views, and unlisted types throw, so the
            // preview is never built for them.
            switch (formType)
            {
                case FormType.Quote:
                case FormType.Detailed:
                case FormType.DeliveryInvoice:
                    return new FormSectionsView();
                case FormType.Receipt:
                case FormType.集計表:
                case FormType.AddressList6:
                    return new TilesView();
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
