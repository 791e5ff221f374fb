using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表のレイアウト設定を保持するビューモデルです。
    /// </summary>
    public class TableLayoutArgsViewModel : ViewModelBase
    {
        #region 定義

        /// <summary>
        /// Defines the _isShowFooter
        /// </summary>
        private bool _isShowFooter;

        /// <summary>
        /// Defines the _isShowFooterChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _isShowFooterChangeArgs = ObservableHelper.CreateArgs<TableLayoutArgsViewModel>(x => x.IsShowFooter);

        /// <summary>
        /// Defines the _columnCount
        /// </summary>
        private int _columnCount;

        /// <summary>
        /// Defines the _columnCountChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _columnCountChangeArgs = ObservableHelper.CreateArgs<TableLayoutArgsViewModel>(x => x.ColumnCount);

        /// <summary>
        /// Defines the _footerColumnCount
        /// </summary>
        private int _footerColumnCount;

        /// <summary>
        /// Defines the _footerColumnCountChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _footerColumnCountChangeArgs = ObservableHelper.CreateArgs<TableLayoutArgsViewModel>(x => x.FooterColumnCount);

        /// <summary>
        /// Defines the _rowCount
        /// </summary>
        private int _rowCount;

        /// <summary>
        /// Defines the _rowCountChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _rowCountChangeArgs = ObservableHelper.CreateArgs<TableLayoutArgsViewModel>(x => x.RowCount);

        /// <summary>
        /// Defines the _itemFooterRowCount
        /// </summary>
        private int _itemFooterRowCount;

        /// <summary>
        /// Defines the _itemFooterRowCountChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _itemFooterRowCountChangeArgs = ObservableHelper.CreateArgs<TableLayoutArgsViewModel>(x => x.ItemFooterRowCount);

        #endregion

        #region ビューモデル定義

        /// <summary>
        /// Gets or sets the IsShowFooter
        /// </summary>
        [Hierarchy(StatusType = TargetType.Track)]
        public bool IsShowFooter
        {
            get { return _isShowFooter; }
            set
            {
                // Assigning an equal value raises no notice, so undo tracking and bindings see
                // only real changes.
                if (_isShowFooter != value)
                {
                    _isShowFooter = value;
                    NotifyPropertyChanged(_isShowFooterChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ColumnCount
        /// </summary>
        [Hierarchy(StatusType = TargetType.Track)]
        public int ColumnCount
        {
            get { return _columnCount; }
            set
            {
                // Values are stored as given. No range check is made here, so 0 or negative counts
                // reach callers unchanged.
                if (_columnCount != value)
                {
                    _columnCount = value;
                    NotifyPropertyChanged(_columnCountChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the FooterColumnCount
        /// </summary>
        [Hierarchy(StatusType = TargetType.Track)]
        public int FooterColumnCount
        {
            get { return _footerColumnCount; }
            set
            {
                // This is stored separately from ColumnCount. No relation between the two is
                // enforced here.
                if (_footerColumnCount != value)
                {
                    _footerColumnCount = value;
                    NotifyPropertyChanged(_footerColumnCountChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the RowCount
        /// </summary>
        [Hierarchy(StatusType = TargetType.Track)]
        public int RowCount
        {
            get { return _rowCount; }
            set
            {
                // An equal value raises no notice. The count is not checked here.
                if (_rowCount != value)
                {
                    _rowCount = value;
                    NotifyPropertyChanged(_rowCountChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ItemFooterRowCount
        /// </summary>
        [Hierarchy(StatusType = TargetType.Track)]
        public int ItemFooterRowCount
        {
            get { return _itemFooterRowCount; }
            set
            {
                // An equal value raises no notice. The count is not checked here.
                if (_itemFooterRowCount != value)
                {
                    _itemFooterRowCount = value;
                    NotifyPropertyChanged(_itemFooterRowCountChangeArgs);
                }
            }
        }

        #endregion
    }
}
