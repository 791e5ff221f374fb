/*
 * Backs one item row of a table, keeping its row index, an attached data object and a background
 * held in a StripeArgsViewModel. After OnTableChanged the row uses the table's own stripe object,
 * so Background reads and writes go through that shared object. Save and Load move the colours and
 * the stripe flag to and from a TableItemRowInfo model, and Load also copies the background onto
 * each cell. A background change on an ordinary item row is passed on to all footer rows of the
 * table.
 */
using System.ComponentModel;
using System.Windows.Media;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// テーブル項目
    /// </summary>
    public class TableItemRowViewModel
        : TableRowViewModel,
          IBackgroundStripe,
          IBackground
    {
        /// <summary>
        /// 行Index
        /// </summary>
        private int _rowIndex;
        /// <summary>
        /// 行Index変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _rowIndexChangeArgs = ObservableHelper.CreateArgs<TableItemRowViewModel>(x => x.RowIndex);
        /// <summary>
        /// 行Index
        /// </summary>
        [Hierarchy(StatusType = TargetType.Value)]
        public int RowIndex
        {
            get
            {
                return _rowIndex;
            }
            set
            {
                if (_rowIndex != value)
                {
                    _rowIndex = value;
                    NotifyPropertyChanged(_rowIndexChangeArgs);
                }
            }
        }
        /// <summary>
        /// 背景色変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _backgroundChangeArgs
            = ObservableHelper.CreateArgs<TableItemRowViewModel>(x => x.Background);
        /// <summary>
        /// 背景色
        /// </summary>
        [Hierarchy(StatusType = TargetType.Value)]
        public override Brush Background
        {
            // Reads through BackgroundStripe, so a stripe must be assigned, as OnTableChanged
            // does, before Background is read or set.
            get { return BackgroundStripe.Background; }
            set
            {
                // OnBackgroundChanging runs with the old brush before the new one is stored, so
                // overrides see both values. Because the stripe is the table's object, storing the
                // brush changes it for everything that shares that stripe.
                if (BackgroundStripe.Background != value)
                {
                    OnBackgroundChanging(BackgroundStripe.Background, value);
                    BackgroundStripe.Background = value;
                    NotifyPropertyChanged(_backgroundChangeArgs);
                }
            }
        }
        /// <summary>
        /// 背景色ストライプ変更引数
        /// </summary>
        private static PropertyChangedEventArgs _backgroundSripeChangeArgs
            = ObservableHelper.CreateArgs<TableItemRowViewModel>(x => x.BackgroundStripe);

        /// <summary>
        /// 背景色ストライプ
        /// </summary>
        private StripeArgsViewModel _backgroundSripe;
        /// <summary>
        /// 背景色ストライプ
        /// </summary>
        [Hierarchy(StatusType = TargetType.Obj)]
        public StripeArgsViewModel BackgroundStripe
        {
            get
            {
                return _backgroundSripe;
            }
            set
            {
                if (_backgroundSripe != value)
                {
                    _backgroundSripe = value;
                    NotifyPropertyChanged(_backgroundSripeChangeArgs);
                }
            }
        }

        /// <summary>
        /// データ変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _dataChangeArgs
            = ObservableHelper.CreateArgs<TableItemRowViewModel>(x => x.Data);
        /// <summary>
        /// データ
        /// </summary>
        private object _data;

        /// <summary>
        /// データ
        /// </summary>
        public object Data
        {
            get
            {
                return _data;
            }
            set
            {
                if (_data != value)
                {
                    _data = value;
                    NotifyPropertyChanged(_dataChangeArgs);
                }
            }
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // Sets two sections per row and a row height of 1.2 cm, converted to pixels by
            // DoubleHelper.CmToPixcel, after base.Initialize has run.
            TableRowLayout.SectionCount = 2;
            TableRowLayout.RowHeight = DoubleHelper.CmToPixcel(1.2);
        }
        /// <summary>
        /// 保存処理
        /// </summary>
        public override void Save()
        {

            // A missing model is created before base.Save so the base class writes into the same
            // TableItemRowInfo.
            if (Model == null)
            {
                _model = new TableItemRowInfo();
            }
            base.Save();

            var info = Model as TableItemRowInfo;
            // A model of another type keeps only what base.Save wrote.
            if (info == null)
            {
                return;
            }

            // The stripe's background and stripe colours are stored as colour info, together with
            // the stripe flag and the theme flag.
            info.Background = BrushHelper.ToColorInfo(BackgroundStripe.Background);
            info.StripeBackground = BrushHelper.ToColorInfo(BackgroundStripe.Stripe);
            info.UseStripe = BackgroundStripe.IsStripe;
            info.UseBackgroundTheme = IsUseBackgroundTheme;

        }

        /// <summary>
        /// 読み込み処理
        /// </summary>
        protected override void Load()
        {
            base.Load();

            var info = Model as TableItemRowInfo;
            if (info == null)
            {
                return;
            }
            // The values go into BackgroundStripe directly rather than through the Background
            // setter, so OnBackgroundChanging does not run and footer rows keep their colour
            // during a load.
            BackgroundStripe.Background = ColorInfoHelper.ToBrush(info.Background);
            BackgroundStripe.Stripe = ColorInfoHelper.ToBrush(info.StripeBackground);
            BackgroundStripe.IsStripe = info.UseStripe;
            IsUseBackgroundTheme = info.UseBackgroundTheme;
            // Each cell gets the row's background, read back from the stripe just set, and the
            // same theme flag.
            foreach (var cell in TableCells)
            {

                cell.Background = Background;
                cell.IsUseBackgroundTheme = IsUseBackgroundTheme;
            }
        }

        protected override void OnTableChanged()
        {
            base.OnTableChanged();

            // The row takes the table's stripe object by reference, which is why OnDispose
            // compares it with the table's before disposing.
            BackgroundStripe = Table.BackgroundStripe;
        }
        /// <summary>
        /// 背景色変更前処理
        /// </summary>
        /// <param name="oldValue">変更前色</param>
        /// <param name="newValue">変更後色</param>
        protected override void OnBackgroundChanging(Brush oldValue, Brush newValue)
        {
            base.OnBackgroundChanging(oldValue, newValue);
            // Footer rows stop here, so only ordinary item rows copy a new colour onto the footer
            // rows.
            if (this is TableItemFooterRowViewModel || this is ReduceFooterRowViewModel)
            {
                return;
            }
            // Every footer row of the table gets the new brush through its Background setter,
            // which requires Table to be set.
            foreach (var footerRow in Table.TableItemFooterRows)
            {
                footerRow.Background = newValue;
            }
        }
        /// <summary>
        /// 破棄
        /// </summary>
        protected override void OnDispose()
        {
            // The table is read first, because base.OnDispose clears it.
            var table = Table;
            base.OnDispose();
            // Dispose is not called on the stripe when it is the table's own object taken over
            // through OnTableChanged; the reference is only cleared.
            if (BackgroundStripe != null)
            {
                // With no table at disposal time, the stripe counts as the row's own and is
                // disposed.
                if (table == null || !ReferenceEquals(BackgroundStripe, table.BackgroundStripe))
                {
                    BackgroundStripe.Dispose();
                }
                // Clearing goes through the setter, so a change notification is raised for the
                // null value.
                BackgroundStripe = null;
            }
        }
    }
}
