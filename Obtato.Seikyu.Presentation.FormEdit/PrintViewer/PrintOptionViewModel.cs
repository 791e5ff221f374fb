/*
 * Builds the print preview option panel from layout, format and print tab view models resolved
 * from the Unity container, and forwards Service to the print tab. InitializeTab must run before
 * Service or UpdateTab is used, because it creates that tab.
 */
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.BizLogic.DI;
using Unity;
using System.Diagnostics.CodeAnalysis;

namespace Obtato.Seikyu.Presentation.FormEdit.PrintViewer
{
    public class PrintOptionViewModel : OptionPanelViewModel
    {
        /// <summary>
        /// Null until InitializeTab runs, so reading or setting Service before then throws
        /// NullReferenceException.
        /// </summary>
        private PrintTabViewModel _printTabViewModel;

        #region プロパティ

        /// <summary>
        /// プリントサービス
        /// </summary>
        public PreviewService Service
        {
            get
            {
                return _printTabViewModel.Service;
            }

            set
            {
                _printTabViewModel.Service = value;
            }
        }

        #endregion

        #region メソッド
        public override void InitializeTab()
        {
            EnableExpanded = true;

            var layoutTabViewModel = UnitySingleton.Instance.Container.Resolve<LayoutTabViewModel>();
            InitializeChild(layoutTabViewModel);
            LayoutOptionTabs.Add(layoutTabViewModel);

            var formatTabViewModel = UnitySingleton.Instance.Container.Resolve<FormatTabViewModel>();
            InitializeChild(formatTabViewModel);
            LayoutOptionTabs.Add(formatTabViewModel);

            _printTabViewModel = UnitySingleton.Instance.Container.Resolve<PrintTabViewModel>();
            InitializeChild(_printTabViewModel);
            LayoutOptionTabs.Add(_printTabViewModel);
            // Index 2 is the print tab when the list started empty, so that tab opens first.
            CurrentContent = LayoutOptionTabs[2];
        }

        public override void UpdateTab()
        {
            base.UpdateTab();

            this.Service.UpdateFormSelector();
        }

        #endregion
    }
}
