/*
 * Shows the available output devices in a combo box and keeps the chosen one in the shared
 * context's PrinterName, saving the settings whenever the user picks another. Refresh fills the
 * list again and selects the saved device, else the system default printer, else the first entry.
 * It does this under _isRefreshing, so a selection made by code is not taken as a user choice and
 * is not saved. The control also carries the form name shown under the list and the document that
 * printing and PDF output use.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Obtato.CommonApp.Print.OutputDevice.Controls
{
    /// <summary>
    /// 出力先 (プリンターまたは PDF ファイル) を選ぶコントロール。印刷する帳票の名前と、印刷する文書を持つ。
    /// </summary>
    public class PrintPrinterControl : PrintControlBase
    {
        private readonly ComboBox _writers = new ComboBox();
        private readonly TextBlock _chohyo = new TextBlock { Margin = new Thickness(0, 4, 0, 0), TextWrapping = TextWrapping.Wrap };
        private string _currentChohyo;
        /// <summary>
        /// Set during Refresh so that Writers_SelectionChanged ignores selections made by code.
        /// </summary>
        private bool _isRefreshing;

        public PrintPrinterControl(IPrintControlContext context)
            : base(context)
        {
            var body = new StackPanel();
            body.Children.Add(_writers);
            body.Children.Add(_chohyo);
            SetBody("プリンター", body);
            _writers.SelectionChanged += Writers_SelectionChanged;
            Refresh();
        }

        /// <summary>
        /// 印刷する帳票の名前。印刷ジョブの名前にもなる。
        /// </summary>
        public string CurrentChohyo
        {
            get { return _currentChohyo; }
            set
            {
                _currentChohyo = value;
                _chohyo.Text = string.IsNullOrEmpty(value) ? string.Empty : "帳票: " + value;
            }
        }

        /// <summary>
        /// 印刷する文書 (プレビューに表示中のジョブ)
        /// </summary>
        public OutputDocument CurrentDocument { get; internal set; }

        /// <summary>
        /// PDF ファイルに出力するときの保存先のダイアログ
        /// </summary>
        public PrintFileDialogBase FileDialog { get; set; }

        /// <summary>
        /// Lists the output devices again and selects the saved one, else the system's default printer.
        /// </summary>
        internal override void Refresh()
        {
            _isRefreshing = true;
            try
            {
                var writers = IWriterUtil.GetAllWriters().ToList();
                _writers.ItemsSource = writers;
                var name = Context.PrinterName;
                // A saved name that is no longer listed falls through to the default printer and
                // then to the first entry; with an empty list, name ends up null.
                if (name == null || !writers.Contains(name))
                    name = IWriterUtil.GetDefaultPrinterName();
                if (name == null || !writers.Contains(name))
                    name = writers.FirstOrDefault();
                _writers.SelectedItem = name;
                Context.PrinterName = name;
            }
            finally
            {
                _isRefreshing = false;
            }
        }

        private void Writers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_isRefreshing || _writers.SelectedItem == null)
                return;
            // The items are the strings returned by GetAllWriters, so the cast holds.
            Context.PrinterName = (string)_writers.SelectedItem;
            Context.Save();
        }
    }
}
