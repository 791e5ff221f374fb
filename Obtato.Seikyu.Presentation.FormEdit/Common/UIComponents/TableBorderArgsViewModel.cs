using System.ComponentModel;
using System.Windows;
using System.Xml.Serialization;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 表の罫線設定を保持するビューモデルです。
    /// </summary>
    public class TableBorderArgsViewModel : ViewModelBase
    {
        #region 定義

        /// <summary>
        /// Defines the _headerTopLine
        /// </summary>
        private LineArgsViewModel _headerTopLine;

        /// <summary>
        /// Defines the _headerTopLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _headerTopLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.HeaderTopLine);

        /// <summary>
        /// Defines the _headerBottomLine
        /// </summary>
        private LineArgsViewModel _headerBottomLine;

        /// <summary>
        /// Defines the _headerBottomLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _headerBottomLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.HeaderBottomLine);

        /// <summary>
        /// Defines the _itemHorizontalLine
        /// </summary>
        private LineArgsViewModel _itemHorizontalLine;

        /// <summary>
        /// Defines the _itemHorizontalLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _itemHorizontalLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.ItemHorizontalLine);

        /// <summary>
        /// Defines the _footerTopLine
        /// </summary>
        private LineArgsViewModel _footerTopLine;

        /// <summary>
        /// Defines the _footerTopLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _footerTopLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.FooterTopLine);

        /// <summary>
        /// Defines the _footerBottomLine
        /// </summary>
        private LineArgsViewModel _footerBottomLine;

        /// <summary>
        /// Defines the _footerBottomLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _footerBottomLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.FooterBottomLine);

        /// <summary>
        /// Defines the _leftLine
        /// </summary>
        private LineArgsViewModel _leftLine;

        /// <summary>
        /// Defines the _leftLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _leftLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.LeftLine);

        /// <summary>
        /// Defines the _rightLine
        /// </summary>
        private LineArgsViewModel _rightLine;

        /// <summary>
        /// Defines the _rightLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _rightLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.RightLine);

        /// <summary>
        /// Defines the _verticalLine
        /// </summary>
        private LineArgsViewModel _verticalLine;

        /// <summary>
        /// Defines the _verticalLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _verticalLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.VerticalLine);

        /// <summary>
        /// Defines the _leftTopArcLine
        /// </summary>
        private LineArgsViewModel _leftTopArcLine;

        /// <summary>
        /// Defines the _leftTopArcLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _leftTopArcLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.LeftTopArcLine);

        /// <summary>
        /// Defines the _rightTopArcLine
        /// </summary>
        private LineArgsViewModel _rightTopArcLine;

        /// <summary>
        /// Defines the _rightTopArcLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _rightTopArcLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.RightTopArcLine);

        /// <summary>
        /// Defines the _leftBottomArcLine
        /// </summary>
        private LineArgsViewModel _leftBottomArcLine;

        /// <summary>
        /// Defines the _leftBottomArcLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _leftBottomArcLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.LeftBottomArcLine);

        /// <summary>
        /// Defines the _rightBottomArcLine
        /// </summary>
        private LineArgsViewModel _rightBottomArcLine;

        /// <summary>
        /// Defines the _rightBottomArcLineChangeArgs
        /// </summary>
        private static PropertyChangedEventArgs _rightBottomArcLineChangeArgs = ObservableHelper.CreateArgs<TableBorderArgsViewModel>(x => x.RightBottomArcLine);

        #endregion

        #region ビューモデル定義

        /// <summary>
        /// Gets or sets the HeaderTopLine
        /// </summary>
        public LineArgsViewModel HeaderTopLine
        {
            // Change notification here fires only when a different LineArgsViewModel instance is
            // assigned. Edits made inside the current instance raise nothing from this class, so
            // listeners must watch that instance itself. The same rule holds for every line
            // property below.
            get { return _headerTopLine; }
            set
            {
                // This is reference equality, not value equality. Assigning a new instance with
                // identical settings still notifies, while assigning the same instance again does
                // not. Null may be assigned and clears the line.
                if (!ReferenceEquals(_headerTopLine, value))
                {
                    _headerTopLine = value;
                    NotifyPropertyChanged(_headerTopLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the HeaderBottomLine
        /// </summary>
        public LineArgsViewModel HeaderBottomLine
        {
            get { return _headerBottomLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_headerBottomLine, value))
                {
                    _headerBottomLine = value;
                    NotifyPropertyChanged(_headerBottomLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the ItemHorizontalLine
        /// </summary>
        public LineArgsViewModel ItemHorizontalLine
        {
            get { return _itemHorizontalLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_itemHorizontalLine, value))
                {
                    _itemHorizontalLine = value;
                    NotifyPropertyChanged(_itemHorizontalLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the FooterTopLine
        /// </summary>
        public LineArgsViewModel FooterTopLine
        {
            get { return _footerTopLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_footerTopLine, value))
                {
                    _footerTopLine = value;
                    NotifyPropertyChanged(_footerTopLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the FooterBottomLine
        /// </summary>
        public LineArgsViewModel FooterBottomLine
        {
            get { return _footerBottomLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_footerBottomLine, value))
                {
                    _footerBottomLine = value;
                    NotifyPropertyChanged(_footerBottomLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the LeftLine
        /// </summary>
        public LineArgsViewModel LeftLine
        {
            get { return _leftLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_leftLine, value))
                {
                    _leftLine = value;
                    NotifyPropertyChanged(_leftLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the RightLine
        /// </summary>
        public LineArgsViewModel RightLine
        {
            get { return _rightLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_rightLine, value))
                {
                    _rightLine = value;
                    NotifyPropertyChanged(_rightLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the VerticalLine
        /// </summary>
        public LineArgsViewModel VerticalLine
        {
            get { return _verticalLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_verticalLine, value))
                {
                    _verticalLine = value;
                    NotifyPropertyChanged(_verticalLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the LeftTopArcLine
        /// </summary>
        public LineArgsViewModel LeftTopArcLine
        {
            get { return _leftTopArcLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_leftTopArcLine, value))
                {
                    _leftTopArcLine = value;
                    NotifyPropertyChanged(_leftTopArcLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the RightTopArcLine
        /// </summary>
        public LineArgsViewModel RightTopArcLine
        {
            get { return _rightTopArcLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_rightTopArcLine, value))
                {
                    _rightTopArcLine = value;
                    NotifyPropertyChanged(_rightTopArcLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the LeftBottomArcLine
        /// </summary>
        public LineArgsViewModel LeftBottomArcLine
        {
            get { return _leftBottomArcLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_leftBottomArcLine, value))
                {
                    _leftBottomArcLine = value;
                    NotifyPropertyChanged(_leftBottomArcLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// Gets or sets the RightBottomArcLine
        /// </summary>
        public LineArgsViewModel RightBottomArcLine
        {
            get { return _rightBottomArcLine; }
            set
            {
                // As with HeaderTopLine, only swapping the instance raises the notice.
                if (!ReferenceEquals(_rightBottomArcLine, value))
                {
                    _rightBottomArcLine = value;
                    NotifyPropertyChanged(_rightBottomArcLineChangeArgs);
                }
            }
        }

        #endregion
       
    }
}
