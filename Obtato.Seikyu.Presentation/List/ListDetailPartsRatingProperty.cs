/*
 * Holds the star rating for one list row: a value, whether it was set automatically or manually,
 * an edit-mode flag and a secondary score used for ordering. A star click through StarClickCommand
 * is ignored unless edit mode is on. Otherwise its parameter is parsed as an integer and passed to
 * SetRating, which updates the value, raises RatingChanged and re-notifies Status.
 * UpdateRatingDisplay lets callers push new values without raising RatingChanged. RatingCompare
 * orders these objects by value, then treats a manual rating as greater than an automatic one,
 * then compares the score.
 */
namespace Obtato.Seikyu.Presentation.List
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using Unity;
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.ViewModels;
    using Obtato.Seikyu.PresentationCore.Commands;

    public class ListDetailPartsRatingProperty : ViewModelBaseEX
    {
        #region フィールド
        #region PropertyChangedEventArgs

        /// <summary>
        /// Status has no setter, so its args are raised by hand in SetRating and
        /// UpdateRatingDisplay after Value or IsAutoRating change.
        /// </summary>
        private static readonly PropertyChangedEventArgs _isEditModeChangedArgs = ObservableHelper.CreateArgs<ListDetailPartsRatingProperty>(x => x.IsEditMode);
        private static readonly PropertyChangedEventArgs _isAutoRatingChangedArgs = ObservableHelper.CreateArgs<ListDetailPartsRatingProperty>(x => x.IsAutoRating);
        private static readonly PropertyChangedEventArgs _valueChangedArgs = ObservableHelper.CreateArgs<ListDetailPartsRatingProperty>(x => x.Value);
        private static readonly PropertyChangedEventArgs _statusChangedArgs = ObservableHelper.CreateArgs<ListDetailPartsRatingProperty>(x => x.Status);

        #endregion

        #region Bindingフィールド
        // 評価が自動評価か否か
        private bool _isAutoRating;

        // 評価値
        private int _value;

        // 編集モードのON/OFF。デフォルトOFF
        private bool _isEditMode;

        #endregion

        #region Command用フィールド

        /// <summary>
        /// Created on the first read of StarClickCommand.
        /// </summary>
        private SimpleCommand<object, EventToCommandArgs> _starClickCommand;

        #endregion

        #endregion
        #region イベント

        /// <summary>
        /// Raised only by SetRating, not by UpdateRatingDisplay or the property setters.
        /// </summary>
        public event EventHandler<EventArgs> RatingChanged;

        #endregion

        #region プロパティ

        /// <summary>
        /// 評価値
        /// </summary>
        public int Value
        {
            get
            {
                return _value;
            }
            set
            {
                // Unlike the other setters, this one notifies even when the value is unchanged,
                // and it does not refresh Status by itself.
                _value = value;

                NotifyPropertyChanged(_valueChangedArgs);
            }
        }

        /// <summary>
        /// Inverse view of IsEditMode with no field of its own; setting it goes through IsEditMode,
        /// so only IsEditMode's change is notified.
        /// </summary>
        public bool IsReadOnly
        {
            get { return !IsEditMode; }
            set { IsEditMode = !value; }
        }

        /// <summary>
        /// 評価が自動評価か否か
        /// </summary>
        public bool IsAutoRating
        {
            get
            {
                return _isAutoRating;
            }

            set
            {
                if (_isAutoRating == value)
                {
                    return;
                }

                _isAutoRating = value;

                NotifyPropertyChanged(_isAutoRatingChangedArgs);
            }
        }

        /// <summary>
        /// 編集モードのON/OFF。デフォルトOFF
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return _isEditMode;
            }

            set
            {
                if (_isEditMode == value)
                {
                    return;
                }

                _isEditMode = value;

                NotifyPropertyChanged(_isEditModeChangedArgs);
            }
        }

        /// <summary>
        /// Auto-property with no change notification; in this file it is read only as the last
        /// tie-breaker in RatingCompare.
        /// </summary>
        public int FrecencyScore
        {
            get;
            set;
        }


        public string Status
        {
            get
            {
                // Zero renders as "0" with no prefix; any other value gets "A" when automatic or
                // "M" when manual, so Value 3 with IsAutoRating false gives "M3".
                if (this.Value == 0)
                {
                    return this.Value.ToString();
                }
                else
                {
                    string headStr = this.IsAutoRating ? "A" : "M";
                    return headStr + this.Value.ToString();
                }
            }
        }

        #endregion

        public SimpleCommand<object, EventToCommandArgs> StarClickCommand
        {
            get
            {
                // Built on first read and then cached, so every read returns the same instance.
                if (_starClickCommand != null)
                {
                    return _starClickCommand;
                }

                _starClickCommand = new SimpleCommand<object, EventToCommandArgs>(
                    args =>
                    {
                        this.StarClickCommandClick(args);
                    });

                return _starClickCommand;
            }
        }
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ListDetailPartsRatingProperty(int ratingValue, bool isAutoRating, int frecencyScore)
            : this(ratingValue, false, isAutoRating, frecencyScore)
        {            
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ListDetailPartsRatingProperty(int ratingValue, bool isEditMode, bool isAutoRating, int frecencyScore)
        {
            // Assigned through the setters: Value always notifies, while IsEditMode and
            // IsAutoRating notify only when the argument is true, because their fields start
            // false.
            Value = ratingValue;
            IsEditMode = isEditMode;
            IsAutoRating = isAutoRating;
            FrecencyScore = frecencyScore;
            // SetRating logs through this, so any star click relies on it being set here.
            this.Logger = UnitySingleton.Instance.Container.Resolve<Slf.ILogger>();
        }
        #endregion

        #region メソッド
        #region Public

        /// <summary>
        /// マウスイベントの発生に対応する。
        /// </summary>
        private void StarClickCommandClick(EventToCommandArgs args)
        {
            // Clicks on a read-only rating are ignored before the arguments are examined.
            if (!IsEditMode)
            {
                return;
            }

            if (args == null) { return; }

            int rate;
            // The parameter is converted with ToString and parsed, so "4" gives 4; non-numeric
            // text ends the click with no change.
            if (!int.TryParse(args.CommandParameter.ToString(), out rate))
            {
                return;
            }

            this.SetRating(rate);
        }

        /// <summary>
        /// 星を変更する。
        /// </summary>
        public void SetRating(int newRating)
        {
            this.Logger.Info("評価変更");

            // A rating of 0 switches the rating to automatic and keeps the old Value; any other
            // rating becomes a manual value. For example, SetRating(0) after a manual 3 leaves
            // Value 3 and Status "A3".
            IsAutoRating = newRating == 0;
            if (newRating != 0)
            {
                Value = newRating;
            }

            // Subscribers are called before Status is re-notified.
            if (RatingChanged != null)
            {
                RatingChanged(this, EventArgs.Empty);
            }
            NotifyPropertyChanged(_statusChangedArgs);
        }

        /// <summary>
        /// 値を変えた後、StatusのNotifyを呼びたいので
        /// </summary>
        public void UpdateRatingDisplay(int newRating, bool isAuto)
        {
            // Sets both inputs of Status and then notifies it, without raising RatingChanged.
            Value = newRating;
            IsAutoRating = isAuto;
            NotifyPropertyChanged(_statusChangedArgs);
        }

        /// <summary>
        /// Same as the two-argument form, but it also replaces FrecencyScore, which raises no
        /// notification of its own.
        /// </summary>
        public void UpdateRatingDisplay(int newRating, bool isAuto, int frecencyScore)
        {
            Value = newRating;
            IsAutoRating = isAuto;
            FrecencyScore = frecencyScore;
            NotifyPropertyChanged(_statusChangedArgs);
        }

        #endregion
        #endregion
    }


    /// <summary>
    /// Non-generic IComparer over ListDetailPartsRatingProperty objects.
    /// </summary>
    public class RatingCompare : System.Collections.IComparer
    {
        public int Compare(object x, object y)
        {
            // If either argument is null or of another type, the pair counts as equal.
            if (!(x is ListDetailPartsRatingProperty && y is ListDetailPartsRatingProperty))
            {
                return 0;
            }

            // The type check above makes both casts succeed.
            var xProp = x as ListDetailPartsRatingProperty;
            var yProp = y as ListDetailPartsRatingProperty;

            // 値の比較
            if (xProp.Value > yProp.Value)
            {
                // The rating value decides first: 4 against 2 returns 1 whatever the other fields
                // hold.
                return 1;
            }
            else if (xProp.Value < yProp.Value)
            {
                return -1;
            }

            // 手動評価優先
            if (!xProp.IsAutoRating && yProp.IsAutoRating)
            {
                // With equal values, manual 3 against automatic 3 returns 1, so an ascending sort
                // places the manual one after the automatic one.
                return 1;
            }
            else if (xProp.IsAutoRating && !yProp.IsAutoRating)
            {
                return -1;
            }

            // スコアの比較
            if (xProp.FrecencyScore > yProp.FrecencyScore)
            {
                // FrecencyScore decides only when both the value and the kind match.
                return 1;
            }
            else if (xProp.FrecencyScore < yProp.FrecencyScore)
            {
                return -1;
            }

            // Value, kind and score are all equal.
            return 0;
        }
    }
}
