/*
 * Holds a numeric table cell's value and its display settings (comma grouping, prefix, suffix and
 * negative-number format), and keeps them in step with the cell's input control when that control
 * implements INumFormat. Each property setter calls a changing hook before it stores the value.
 * The hook forwards the new value to the control, and then the setter raises PropertyChanged with
 * a cached argument object. When the input control is replaced, OnInputControlChanged copies the
 * control's five values into the cell with IsLoading set, which makes every hook return early so
 * nothing is written back.
 */
using System;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using System.ComponentModel;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// NumForK2 利用不可
    /// </summary>
    public class NumTableCellViewModel : TableCellViewModel, IStaticText, INumFormat, IData
    {
        public NumTableCellViewModel()
        { }

        // 数値型データの変更があったか
        private ValueWrapper<Nullable<decimal>> _data = new ValueWrapper<Nullable<decimal>>();
        /// <summary>
        /// 数値型データ
        /// </summary>
        public ValueWrapper<Nullable<decimal>> Data
        {
            get { return this._data; }
            // The hook runs while the field still holds the old wrapper, so the input control gets
            // the new wrapper before this cell stores it and notifies. Assigning Data.Value on the
            // current wrapper only reads this property, so it neither reaches the hook nor raises
            // this notification.
            set
            {
                if (this._data != value)
                {
                    this.OnDataChanging(this._data, value);
                    this._data = value;
                    this.NotifyPropertyChanged(NumTableCellViewModel._dataFormChangeArgs);
                }
            }
        }
        /// <summary>
        /// Created once for the type and passed on every Data notification, so no new event
        /// argument object is built per change.
        /// </summary>
        private static PropertyChangedEventArgs _dataFormChangeArgs = ObservableHelper.CreateArgs<NumTableCellViewModel>(x => x.Data);

        // カンマ設定の変更があったか
        private bool _isDisplayComma;
        /// <summary>
        /// カンマ設定
        /// </summary>
        public bool IsDisplayComma
        {
            get { return this._isDisplayComma; }
            set
            {
                // Equal values return early, so setting the current value again neither pushes it
                // to the control nor notifies the view; the other setters in this class follow the
                // same pattern.
                if (this._isDisplayComma != value)
                {
                    this.OnIsDisplayCommaChanging(this._isDisplayComma, value);
                    this._isDisplayComma = value;
                    this.NotifyPropertyChanged(NumTableCellViewModel._isDisplayCommaChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _isDisplayCommaChangeArgs = ObservableHelper.CreateArgs<NumTableCellViewModel>(x => x.IsDisplayComma);

        // プレフィックスの変更があったか
        private NumberPrefix _numberPrefix;
        /// <summary>
        /// プレフィックス
        /// </summary>
        public NumberPrefix NumberPrefix
        {
            get { return this._numberPrefix; }
            set
            {
                if (this._numberPrefix != value)
                {
                    this.OnNumberPrefixChanging(this._numberPrefix, value);
                    this._numberPrefix = value;
                    this.NotifyPropertyChanged(NumTableCellViewModel._numberPrefixChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _numberPrefixChangeArgs = ObservableHelper.CreateArgs<NumTableCellViewModel>(x => x.NumberPrefix);

        // サフィックスの変更があったか
        private NumberSuffix _numberSuffix;
        /// <summary>
        /// サフィックス
        /// </summary>
        public NumberSuffix NumberSuffix
        {
            get { return this._numberSuffix; }
            set
            {
                if (this._numberSuffix != value)
                {
                    this.OnNumberSuffixChanging(this._numberSuffix, value);
                    this._numberSuffix = value;
                    this.NotifyPropertyChanged(NumTableCellViewModel._numberSuffixChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _numberSuffixChangeArgs = ObservableHelper.CreateArgs<NumTableCellViewModel>(x => x.NumberSuffix);

        // 負数設定の変更があったか
        private NegateFormat _numberNegate;
        /// <summary>
        /// 負数設定
        /// </summary>
        public NegateFormat NumberNegate
        {
            get { return this._numberNegate; }
            set
            {
                if (this._numberNegate != value)
                {
                    this.OnNumberNegateChanging(this._numberNegate, value);
                    this._numberNegate = value;
                    this.NotifyPropertyChanged(NumTableCellViewModel._numberNegateChangeArgs);
                }
            }
        }
        private static PropertyChangedEventArgs _numberNegateChangeArgs = ObservableHelper.CreateArgs<NumTableCellViewModel>(x => x.NumberNegate);


        // 入力値が変更された
        protected override void OnInputControlChanged()
        {
            // The base handling runs first, and the values below are then read from the newly
            // assigned control.
            base.OnInputControlChanged();

            // 数値フォーマットを定義していない場合は何もしない
            var numFormat = InputControl as INumFormat;
            // If the new control does not implement INumFormat, the cell keeps the values it
            // already held rather than resetting them.
            if (numFormat == null)
            {
                return;
            }

            // ロード中であることを通知
            IsLoading = true;
            // While IsLoading is true, each of these setters still raises PropertyChanged for the
            // cell, but its hook returns at once, so values read from the control are not written
            // back. For example, a control with IsDisplayComma true makes this cell's
            // IsDisplayComma true and notifies the view without touching the control.
            this.Data = numFormat.Data;
            this.IsDisplayComma = numFormat.IsDisplayComma;
            this.NumberPrefix = numFormat.NumberPrefix;
            this.NumberSuffix = numFormat.NumberSuffix;
            this.NumberNegate = numFormat.NumberNegate;
            // ロード終了
            IsLoading = false;
        }
        // 値を変更
        protected virtual void OnDataChanging(ValueWrapper<Nullable<decimal>> oldValue, ValueWrapper<Nullable<decimal>> newValue)
        {
            // ロード中の場合は何もしない
            // (これをしないとQTextBoxのInputFormatの値がNullのときBindingエラーが発生する)
            if (IsLoading)
            {
                return;
            }

            // 数値フォーマットを定義していない場合は何もしない
            var numFormat = InputControl as INumFormat;
            // Every hook checks the loading flag first and the control type second, so a cell
            // without a numeric-format control ignores edits without error.
            if (numFormat == null)
            {
                return;
            }

            // Reached only outside loading and with an INumFormat control; the control receives
            // the new wrapper before this cell stores it.
            numFormat.Data = newValue;
        }
        // カンマ設定を変更
        protected virtual void OnIsDisplayCommaChanging(bool oldValue, bool newValue)
        {
            // ロード中の場合は何もしない
            // (これをしないとQTextBoxのInputFormatの値がNullのときBindingエラーが発生する)
            if (IsLoading)
            {
                return;
            }

            // 数値フォーマットを定義していない場合は何もしない
            var numFormat = InputControl as INumFormat;
            if (numFormat == null)
            {
                return;
            }

            // Forwards the comma setting to the control before the setter stores it here.
            numFormat.IsDisplayComma = newValue;
        }
        // プレフィックスを変更
        protected virtual void OnNumberPrefixChanging(NumberPrefix oldValue, NumberPrefix newValue)
        {
            // ロード中の場合は何もしない
            // (これをしないとQTextBoxのInputFormatの値がNullのときBindingエラーが発生する)
            if (IsLoading)
            {
                return;
            }

            // 数値フォーマットを定義していない場合は何もしない
            var numFormat = InputControl as INumFormat;
            if (numFormat == null)
            {
                return;
            }

            // Forwards the prefix to the control before the setter stores it here.
            numFormat.NumberPrefix = newValue;
        }
        // サフィックスを変更
        protected virtual void OnNumberSuffixChanging(NumberSuffix oldValue, NumberSuffix newValue)
        {
            // ロード中の場合は何もしない
            // (これをしないとQTextBoxのInputFormatの値がNullのときBindingエラーが発生する)
            if (IsLoading)
            {
                return;
            }

            // 数値フォーマットを定義していない場合は何もしない
            var numFormat = InputControl as INumFormat;
            if (numFormat == null)
            {
                return;
            }

            // Forwards the suffix to the control before the setter stores it here.
            numFormat.NumberSuffix = newValue;
        }
        // 負数設定を変更
        protected virtual void OnNumberNegateChanging(NegateFormat oldValue, NegateFormat newValue)
        {
            // ロード中の場合は何もしない
            // (これをしないとQTextBoxのInputFormatの値がNullのときBindingエラーが発生する)
            if (IsLoading)
            {
                return;
            }

            // 数値フォーマットを定義していない場合は何もしない
            var numFormat = InputControl as INumFormat;
            if (numFormat == null)
            {
                return;
            }

            // Forwards the negative-number format to the control before the setter stores it here.
            numFormat.NumberNegate = newValue;
        }
    }
}
