/*
 * Holds the option panel's tab children, the tab currently shown, and a flag for whether items may
 * be expanded. The two scalar properties raise change notifications only on a real change, using
 * event args built once per class. UpdateTab refreshes the format tabs among the children, and
 * InitializeTab is an empty hook that derived panels can fill.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    public class OptionPanelViewModel : FormEditChildViewModel
    {
        #region EVENT ARGS

        //項目拡張可否変更
        private static global::System.ComponentModel.PropertyChangedEventArgs _enableExpandedChangeArgs = ObservableHelper.CreateArgs<OptionPanelViewModel>(x => x.EnableExpanded);

        #endregion
        #region FIELDS

        //項目拡張可否
        private bool _enableExpanded = true;
        //表示要素
        private readonly ObservableCollection<FormEditChildViewModel> _layoutOptionTabs = new ObservableCollection<FormEditChildViewModel>();

        #endregion
        #region PROPERTIES

        /// <summary>
        /// 項目拡張可否
        /// </summary>
        public bool EnableExpanded
        {
            get { return _enableExpanded; }
            set
            {
                // A same-value assignment returns early, so no redundant notification is raised.
                // The flag starts as true.
                if (_enableExpanded == value) return;
                _enableExpanded = value;
                NotifyPropertyChanged(_enableExpandedChangeArgs);
            }
        }

        /// <summary>
        /// 表示要素
        /// </summary>
        public ObservableCollection<FormEditChildViewModel> LayoutOptionTabs { get { return _layoutOptionTabs; } }

        //表示中の表示要素
        private FormEditChildViewModel _currentContent;
        //表示中の表示要素変更
        private static global::System.ComponentModel.PropertyChangedEventArgs _currentContentChangeArgs = ObservableHelper.CreateArgs<OptionPanelViewModel>(x => x.CurrentContent);

        /// <summary>
        /// 表示中の表示要素
        /// </summary>
        public FormEditChildViewModel CurrentContent
        {
            get { return _currentContent; }
            set
            {
                // Reassigning the tab already shown raises no notification.
                if (_currentContent == value) return;
                _currentContent = value;
                NotifyPropertyChanged(_currentContentChangeArgs);
            }
        }

        #endregion
        #region METHOD

        /// <summary>
        /// 表示要素の初期化
        /// </summary>
        public virtual void InitializeTab()
        {
        }

        /// <summary>
        /// 表示要素の更新
        /// </summary>
        public virtual void UpdateTab()
        {
            // 各要素を更新
            var formatTabs = LayoutOptionTabs.Where(t => t is FormatTabViewModel).Select(t => t as FormatTabViewModel);
            // Only children that are FormatTabViewModel are updated. Other tab kinds in
            // LayoutOptionTabs are left alone, and an empty list does nothing.
            foreach (var formatTab in formatTabs)
                formatTab.Update();
        }

        #endregion
    }
}
