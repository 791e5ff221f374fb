/*
 * Holds a section count and a row height for a table's row layout, and raises PropertyChanged only
 * when a value actually changes. Each property reuses one static PropertyChangedEventArgs, built
 * once through ObservableHelper.CreateArgs from a property expression.
 */
using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表の行レイアウト設定を保持するビューモデルです。
    /// </summary>
    public class TableRowLayoutArgsViewModel : ViewModelBase
    {
        #region 定義

        /// <summary>
        /// Defines the _sectionCount
        /// </summary>
        private int _sectionCount;

        /// <summary>
        /// Defines the _sectionCountChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _sectionCountChangeArgs = ObservableHelper.CreateArgs<TableRowLayoutArgsViewModel>(x => x.SectionCount);

        /// <summary>
        /// Defines the _rowHeight
        /// </summary>
        private double _rowHeight;

        /// <summary>
        /// Defines the _rowHeightCountChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _rowHeightCountChangeArgs = ObservableHelper.CreateArgs<TableRowLayoutArgsViewModel>(x => x.RowHeight);

        #endregion

        #region ビューモデル定義

        /// <summary>
        /// Gets or sets the SectionCount
        /// </summary>
        [Hierarchy(StatusType = TargetType.Track)]
        public int SectionCount
        {
            get { return _sectionCount; }
            set
            {
                // If the value is unchanged, no event is raised. For example, setting 3 when it is
                // already 3 notifies no one.
                if (_sectionCount != value)
                {
                    _sectionCount = value;
                    NotifyPropertyChanged(_sectionCountChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the RowHeight
        /// </summary>
        [Hierarchy(StatusType = TargetType.Track)]
        public double RowHeight
        {
            get { return _rowHeight; }
            set
            {
                // The comparison is exact for doubles, so 10.0 and 10.0000001 count as a change.
                // Because NaN != NaN is true, assigning NaN over NaN notifies every time.
                if (_rowHeight != value)
                {
                    _rowHeight = value;
                    // Despite the field name, these args are created from the RowHeight
                    // expression, so listeners see the RowHeight property change.
                    NotifyPropertyChanged(_rowHeightCountChangeArgs);
                }
            }
        }

        #endregion
    }
}
