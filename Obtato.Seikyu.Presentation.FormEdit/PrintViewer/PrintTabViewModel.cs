/*
 * Print tab of the option panel. It exposes the controller panel stored in Service and a
 * PrintAllPage flag that the constructor sets to true.
 */
using Obtato.Seikyu.Presentation.Dialog;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
    public class PrintTabViewModel : FormEditChildViewModel
    {
        static PropertyChangedEventArgs _PanelChangedEventArgs = ObservableHelper.CreateArgs<PrintTabViewModel>(x => x.ControlPanel);

        /// <summary>
        /// プリントサービス
        /// </summary>
        public PreviewService Service { get; set; }

        /// <summary>
        /// コントローラーパネル
        /// </summary>
        public FrameworkElement ControlPanel
        {
            // Reads through to Service with no null check, so Service must be set before a binding
            // resolves this property.
            get { return Service.ControlerPanel; }
            private set
            {
                // The 'as' cast stores anything that is not a StackPanel as null.
                Service.ControlerPanel = value as StackPanel;
                NotifyPropertyChanged(_PanelChangedEventArgs);
            }
        }

        /// <summary>
        /// ビューモデル初期化する
        /// </summary>
        public PrintTabViewModel()
        {
            DisplayName = "プリンター";

            PrintAllPage = true;

            NotifyPropertyChanged(_PanelChangedEventArgs);
        }

        private bool _printAllPage;
        public bool PrintAllPage
        {
            get { return _printAllPage; }
            set
            {
                // Notifies on every assignment, even of the same value, and names the property as
                // a plain string.
                _printAllPage = value;
                NotifyPropertyChanged("PrintAllPage");
            }
        }
    }
}
