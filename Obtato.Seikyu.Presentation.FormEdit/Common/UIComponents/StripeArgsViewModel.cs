/*
 * Bindable fill settings: a background brush, a flag for whether stripes are shown and the stripe
 * line brush. Each setter stores the value and raises PropertyChanged through a cached args object
 * only when it differs from the current one.
 */
using System.ComponentModel;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;
using System.Windows.Media;
using System.Windows;


namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// The three values are independent: setting IsStripe false keeps the Stripe brush, so it is
    /// still there if the flag is turned back on.
    /// </summary>
    public class StripeArgsViewModel : ViewModelBase
    {
        #region Background 変更通知プロパティ
        /// <summary>
        /// Starts null; no default background is supplied.
        /// </summary>
        private Brush _background;

        /// <summary>
        /// Background 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _backgroundChangeArgs =
            ObservableHelper.CreateArgs<StripeArgsViewModel>(x => x.Background);
        /// <summary>
        /// 背景色を表す値
        /// </summary>
        public Brush Background
        {
            get { return this._background; }
            set
            {
                // Assigning the same instance is ignored; a different Brush object notifies, even
                // one with an equal colour.
                if (this._background != value)
                {
                    this._background = value;
                    this.NotifyPropertyChanged(_backgroundChangeArgs);
                }
            }
        }
        #endregion

        #region IsStripe 変更通知プロパティ

        /// <summary>
        /// Starts false, so a new instance is not striped.
        /// </summary>
        private bool _isStripe;

        /// <summary>
        /// IsStripe 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _isStripeChangeArgs =
            ObservableHelper.CreateArgs<StripeArgsViewModel>(x => x.IsStripe);
        /// <summary>
        /// ストライプかどうかを表す値
        /// </summary>
        public bool IsStripe
        {
            get { return this._isStripe; }
            set
            {
                if (this._isStripe != value)
                {
                    this._isStripe = value;
                    // Notifies only IsStripe; bindings on Stripe or Background are not refreshed
                    // by this change.
                    this.NotifyPropertyChanged(_isStripeChangeArgs);
                }
            }
        }
        #endregion

        #region Stripe 変更通知プロパティ
        /// <summary>
        /// Starts null, so turning IsStripe on before assigning a brush leaves no stripe brush in
        /// this object.
        /// </summary>
        private Brush _stripe;

        /// <summary>
        /// Stripe 変更通知プロパティ変更時パラメータ用検証結果変更用データキャッシュ
        /// </summary>
        private static PropertyChangedEventArgs _stripeChangeArgs =
            ObservableHelper.CreateArgs<StripeArgsViewModel>(x => x.Stripe);
        /// <summary>
        /// ストライプの線の色を表す値
        /// </summary>
        public Brush Stripe
        {
            get { return this._stripe; }
            set
            {
                if (this._stripe != value)
                {
                    this._stripe = value;
                    this.NotifyPropertyChanged(_stripeChangeArgs);
                }
            }
        }
        #endregion
    }
}
