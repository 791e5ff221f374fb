/*
 * WPF code-behind for a user control that shows candidates in an Infragistics data grid and takes
 * its view model from DataContext. When the grid loads, it ends a performance timing keyed by the
 * candidate title. A double-click runs the select command of the grid's active candidate row.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Infragistics.Windows.DataPresenter;
using Obtato.Common.Core;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    ///     Viewクラスのため
    /// </summary>
    [CoverageExclusive("Viewクラスのため")]
    public partial class CandidateTabView : UserControl
    {
        #region Properties

        /// <summary>
        /// This is null until DataContext holds a CandidateTabViewModel; both handlers below read
        /// it.
        /// </summary>
        public CandidateTabViewModel ViewModel => DataContext as CandidateTabViewModel;

        #endregion Properties

        public CandidateTabView()
        {
            InitializeComponent();
        }

        private void InputCandidateList_Loaded(object sender, RoutedEventArgs e)
        {
            PerformanceLogger.EndTime(ViewModel.CandidateTitle);
        }

        private void InputCandidateList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // 選んだ候補 (最後にクリックした行) を帳票に入れる
            var record = InputCandidateList.ActiveRecord as DataRecord;
            // A null active record or one whose item is not a CandidateItem leaves item null, so
            // the double-click does nothing.
            var item = record == null ? null : record.DataItem as CandidateItem;
            if (item != null)
            {
                item.SelectItemCommand.Execute(null);
            }
        }
    }
}
