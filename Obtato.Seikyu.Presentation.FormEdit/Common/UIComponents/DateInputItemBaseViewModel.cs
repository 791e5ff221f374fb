/*
 * Base view model for date input items that holds a wrapped nullable date and a format string and
 * keeps DisplayString in step with both. Changing the format, the wrapped value, or the wrapper
 * itself reruns UpdateDisplayString. That method formats the date with the Founder's era, or
 * clears the text when the date or Founder is missing. Save marks a TextBox model as
 * date-formatted and stores the format, but does nothing without a model, so subclasses create one
 * first. Disposal unhooks the value handler and drops the parent links.
 */
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using System;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 日付入力項目ベース ViewModel
    /// </summary>
    public class DateInputItemBaseViewModel :
        InputFormItemViewModel,
        IDateFormat,
        IData
    {
        #region ※ プロパティ

        /// <summary>
        /// データ
        /// </summary>
        public ValueWrapper<DateTime?> Data
        {
            get => _data;
            set
            {
                // Replacing the wrapper moves the ValueChanged subscription from the old wrapper
                // to the new one, so later edits through the old wrapper no longer refresh this
                // item's text.
                if (_data != value)
                {
                    if (_data != null)
                    {
                        _data.ValueChanged -= DataValueChanged;
                    }

                    _data = value;
                    NotifyPropertyChanged(_dataChangeArgs);

                    _data.ValueChanged += DataValueChanged;

                    UpdateDisplayString();
                }
            }
        }

        /// <summary>
        /// Starts as an empty wrapper that the constructor subscribes to, so value changes refresh
        /// the display text from construction on.
        /// </summary>
        private ValueWrapper<DateTime?> _data = new ValueWrapper<DateTime?>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DateInputItemBaseViewModel()
        {
            _data.ValueChanged += DataValueChanged;
        }

        /// <summary>
        /// Created once per type and reused for every Data notification.
        /// </summary>
        static readonly System.ComponentModel.PropertyChangedEventArgs _dataChangeArgs =
            ObservableHelper.CreateArgs<DateInputItemBaseViewModel>(x => x.Data);

        /// <summary>
        /// 表示形式
        /// </summary>
        public string FormatString
        {
            get => _formatString;
            set
            {
                // Assigning the same format is ignored, so no notification or display refresh
                // happens.
                if (_formatString != value)
                {
                    _formatString = value;
                    NotifyPropertyChanged(_formatStringChangeArgs);
                    OnFormatStringChanged();
                }
            }
        }
        private string _formatString;
        static readonly System.ComponentModel.PropertyChangedEventArgs _formatStringChangeArgs =
            ObservableHelper.CreateArgs<DateInputItemBaseViewModel>(x => x.FormatString);

        #endregion

        #region ○ 初期化

        /// <summary>
        /// 初期化
        /// </summary>
        public override void Initialize(Model.LayoutControlType controlType)
        {
            base.Initialize(controlType);

            // データ初期値の設定
            HorizontalAlignment = Seikyu.Model.HorizontalAlignment.Left;
            VerticalAlignment = Seikyu.Model.VerticalAlignment.Center;
            // With no date, UpdateDisplayString yields an empty string whatever format is set
            // next.
            Data.Value = null;
            FormatString = "yyyy/MM/dd";
        }

        #endregion

        #region ○ 保存・読込

        /// <summary>
        /// 保存
        /// </summary>
        public override void Save()
        {
            // Without a model there is nothing to write to, so the base Save is skipped as well.
            if (Model == null)
            {
                return;
            }

            base.Save();

            // Only TextBox models carry the format fields; other model types keep just what
            // base.Save wrote.
            if (!(Model is Model.TextBox textBox))
            {
                return;
            }

            // データの設定
            textBox.Data.FormatType = Seikyu.Model.BoxFormatType.Date;
            textBox.Data.FormatString = FormatString;
        }

        /// <summary>
        /// 読込
        /// </summary>
        protected override void Load()
        {
            base.Load();
        }

        #endregion

        #region ○ プロパティ通知イベント ※

        /// <summary>
        /// 表示文字列変化時に呼ばれる
        /// </summary>
        protected override void OnDisplayStringChanged()
        {
            // When this item sits in a LeftAlignPanelViewModel, the panel's display string is
            // rebuilt too, so the panel reflects the new date text.
            if (Parent is LeftAlignPanelViewModel panel)
            {
                // パネルの表示文字列も更新しておく
                panel.UpdateDisplayString();
            }
        }

        #endregion

        #region ○ プロパティ通知イベント

        /// <summary>
        /// データ変化時に呼ばれる
        /// </summary>
        protected virtual void OnDataChanged()
        {
            UpdateDisplayString();
        }

        /// <summary>
        /// 書式変化時に呼ばれる
        /// </summary>
        protected virtual void OnFormatStringChanged()
        {
            UpdateDisplayString();
        }

        /// <summary>
        /// 表示文字列を再生成する
        /// </summary>
        private void UpdateDisplayString()
        {
            // Empty text results when there is no wrapper, no date, or no Founder to supply the
            // era.
            if (Data == null || !Data.Value.HasValue || Founder == null)
            {
                DisplayString = string.Empty;
                return;
            }

            // The date is rendered through FormatHelper with the Founder's era and the current
            // format string.
            DisplayString = Helpers.FormatHelper.DateFormatToDisplayString(Data.Value.Value, Founder.Era, FormatString);
        }

        #endregion

        #region ○ イベントコールバック

        /// <summary>
        /// データ変化イベントのコールバック
        /// </summary>
        private void DataValueChanged(object sender, ValueChangedEventArgs<DateTime?> e)
        {
            UpdateDisplayString();
        }

        #endregion

        #region ○ 破棄

        /// <summary>
        /// InputFormItemViewModelを破棄処理
        /// </summary>
        protected override void OnDispose()
        {
            // Unhooking keeps a wrapper that other objects may still hold from calling into this
            // item after disposal.
            if (_data != null)
            {
                _data.ValueChanged -= DataValueChanged;
            }

            // Parent links are cleared before the base disposal runs.
            Parent = null;
            ParentContent = null;

            base.OnDispose();
        }

        #endregion
    }
}
