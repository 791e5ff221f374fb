/*
 * Holds the view-model state of a table footer row for reduced-tax items: a footer type, a text
 * and a nullable price, each raising a change notification only when its value changes. It builds
 * on TableItemRowViewModel and extends its Initialize, OnTableChanged and OnBackgroundChanging.
 * Its background lives in the stripe object the row takes from its table.
 */
using System.ComponentModel;
using System.Windows.Media;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.BizLogic.Conversion;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 軽減税率対象フッタ
    /// </summary>
    public class ReduceFooterRowViewModel
        : TableItemRowViewModel,
          ITableItemFooterRowLayout,
          ITableRowLayout
    {
        /// <summary>
        /// 請求行フッタタイプ
        /// </summary>
        private ItemFooterType _itemFooterType;

        /// <summary>
        /// 請求行フッタタイプ変更引数
        /// </summary>
        private static PropertyChangedEventArgs _itemFooterTypeChangeArgs
            = ObservableHelper.CreateArgs<ReduceFooterRowViewModel>(x => x.ItemFooterType);

        /// <summary>
        /// 請求行フッタタイプ
        /// </summary>
        [Hierarchy(StatusType = TargetType.Value)]
        public ItemFooterType ItemFooterType
        {
            get
            {
                return _itemFooterType;
            }
            set
            {
                if (_itemFooterType != value)
                {
                    _itemFooterType = value;
                    NotifyPropertyChanged(_itemFooterTypeChangeArgs);
                }
            }
        }

        /// <summary>
        /// テキスト
        /// </summary>
        private string _text;
        /// <summary>
        /// テキスト変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _textChangeArgs = ObservableHelper.CreateArgs<ReduceFooterRowViewModel>(x => x.Text);
        /// <summary>
        /// テキスト
        /// </summary>
        [Hierarchy(StatusType = TargetType.Value)]
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                if (_text != value)
                {
                    _text = value;
                    NotifyPropertyChanged(_textChangeArgs);
                }
            }
        }

        /// <summary>
        /// 値
        /// </summary>
        private decimal? _price;
        /// <summary>
        /// 値変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _priceChangeArgs
            = ObservableHelper.CreateArgs<FormItemRowDataViewModel>(x => x.Price);
        /// <summary>
        /// 値
        /// </summary>
        [Hierarchy(StatusType = TargetType.Value)]
        public decimal? Price
        {
            get { return _price; }
            set
            {
                // Nullable comparison: null against null counts as equal, but null against 0
                // differs, so clearing a price to null raises a notification.
                if (_price != value)
                {
                    _price = value;
                    NotifyPropertyChanged(_priceChangeArgs);
                }
            }
        }
        /// <summary>
        /// 背景色変更時引数
        /// </summary>
        private static PropertyChangedEventArgs _backgroundChangeArgs
            = ObservableHelper.CreateArgs<ReduceFooterRowViewModel>(x => x.Background);
        /// <summary>
        /// 背景色
        /// </summary>
        [Hierarchy(StatusType = TargetType.Value)]
        public override System.Windows.Media.Brush Background
        {
            // Only the setter is overridden, so reads still go through the inherited getter, which
            // returns BackgroundStripe.Background. Setting calls OnBackgroundChanging with the
            // current and the new brush. TableItemRowViewModel's version returns early for this
            // type, so the colour is not pushed to the table's footer rows. The notification is
            // raised even when the brush is the same.
            set
            {
                OnBackgroundChanging(Background, value);
                NotifyPropertyChanged(_backgroundChangeArgs);
            }
        }
        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize()
        {
            // base.Initialize runs first and sets the two-section layout and the 1.2 cm row
            // height. The lines after it reset the footer's own values to no footer type, empty
            // text, and no background or text style.
            base.Initialize();
            ItemFooterType = ItemFooterType.None;
            Text = string.Empty;
            IsUseBackground = false;
            IsUseTextStyle = false;
        }
        /// <summary>
        /// 表変更処理
        /// </summary>
        protected override void OnTableChanged()
        {
            // The base call takes over the table's BackgroundStripe before the row switches to the
            // table-row panel layout.
            base.OnTableChanged();
            IsUseTableRowPanel = true;
        }
    }
}
