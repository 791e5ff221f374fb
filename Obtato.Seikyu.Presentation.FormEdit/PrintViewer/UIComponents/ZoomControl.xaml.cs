/*
 * Exposes zoom commands and a two-way Scale value for a print preview, all acting on the
 * PreviewPanel of the PreviewService given to the view model. Each command forwards to one panel
 * method. Scale maps the panel's percentage Zoom onto a factor where 1.0 means 100. Zoom changes
 * made by the panel arrive through ZoomSizeChangedHandler and become a Scale property
 * notification, so a bound view stays in step whichever side changed the zoom.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Obtato.Common.Core;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer.UIComponents
{
    /// <summary>
    /// ZoomControl.xaml の相互作用ロジック
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class ZoomControl
    {
        public ZoomControl()
        {
            try
            {
                this.InitializeComponent();
            }
            catch
            {
            }
        }
    }

    class ZoomControlViewModel : FormEditChildViewModel
    {
        public PreviewService Service { get; set; }

        public ICommand FitPageCommand { get; private set; }

        public ICommand FitHightCommand { get; private set; }

        public ICommand FitWidthCommand { get; private set; }

        public ICommand ZoomInCommand { get; private set; }

        public ICommand ZoomOutCommand { get; private set; }

        /// <summary>
        /// Service is assigned before InitializeCommandFunction runs because the commands and the
        /// event subscription all read Service.PreviewPanel.
        /// </summary>
        public ZoomControlViewModel(PreviewService service)
        {
            Service = service;
            InitializeCommandFunction();
        }

        void InitializeCommandFunction()
        {
            FitPageCommand = new SimpleCommand<object, EventToCommandArgs>(x =>
            {
                Service.PreviewPanel.FitToMaxPagesAcross(1);
            });

            FitHightCommand = new SimpleCommand<object, EventToCommandArgs>(arg =>
            {
                Service.PreviewPanel.FitToHeight();
            });

            FitWidthCommand = new SimpleCommand<object, EventToCommandArgs>(arg =>
            {
                Service.PreviewPanel.FitToWidth();
            });

            ZoomInCommand = new SimpleCommand<object, EventToCommandArgs>(arg =>
            {
                Service.PreviewPanel.IncreaseZoom();
            });

            ZoomOutCommand = new SimpleCommand<object, EventToCommandArgs>(arg =>
            {
                Service.PreviewPanel.DecreaseZoom();
            });

            // Without this subscription, zoom changes made by the panel itself, such as by the fit
            // commands, would not reach the view through Scale.
            Service.PreviewPanel.ZoomSizeChangedHandler += ZoomSizeChangeHandler;
        }

        /// <summary>
        /// Both arguments are ignored; the handler only raises the cached Scale notification, which
        /// makes bindings read Zoom from the panel again.
        /// </summary>
        public void ZoomSizeChangeHandler(double value, bool byFitCommand)
        {

            // スケールが変更されたことをビューへ通知
            this.NotifyPropertyChanged(_scaleChangeArgs);
        }

        // スケール値のプロパティ
        public double Scale
        {
            get
            {
                // Converts percent to factor: a Zoom of 150 reads as 1.5.
                return this.Service.PreviewPanel.Zoom / 100.0;
            }
            set
            {
                // Writes only on a real change: a Scale of 1.25 becomes 125 and is skipped if the
                // panel already holds 125.
                if (value * 100 != this.Service.PreviewPanel.Zoom)
                {
                    this.Service.PreviewPanel.Zoom = value * 100;
                    Action action = () =>
                    {
                        this.NotifyPropertyChanged(_scaleChangeArgs);
                    };

                    // With a running application, the notification is queued on the dispatcher and
                    // raised after the current work; without one it is raised at once.
                    if (Application.Current != null)
                    {
                        Application.Current.Dispatcher.BeginInvoke(action);
                    }
                    else
                    {
                        action();
                    }
                }
            }
        }

        #region NotifyPropertyChanged用の引数を作る

        /// <summary>
        /// Built once for all instances from the Scale expression and reused for every
        /// notification.
        /// </summary>
        private static PropertyChangedEventArgs _scaleChangeArgs = ObservableHelper.CreateArgs<ZoomControlViewModel>(x => x.Scale);

        #endregion
    }
}
