/*
 * Base class for form items that show a string. It holds the value in a ValueWrapper with an
 * optional prefix and suffix, and keeps DisplayString in step with them. Replacing the wrapper,
 * editing its Value, or changing the prefix or suffix all lead to UpdateDisplayString. That method
 * shows nothing for an empty value or a field whose visibility option in ParentContent is off, and
 * otherwise joins prefix, value and suffix. Save writes the format and affixes into a TextBox
 * model only when one already exists.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 文字列編集コントロールの基底クラス
    /// </summary>
    public class StringInputItemBaseViewModel : InputFormItemViewModel, IStringFormat, IData, IDisplayString
    {
        #region Properties

        /// <summary>
        /// 保持文字列を取得します
        /// </summary>
        public ValueWrapper<string> Data
        {
            get
            {
                return this._data;
            }
            set
            {
                if (this._data != value)
                {
                    // The handler is moved from the old wrapper to the new one, so only the
                    // current wrapper's Value edits refresh the display. A null wrapper is
                    // allowed, and it shows nothing.
                    if (_data != null)
                    {
                        this._data.ValueChanged -= DataValueChanged;
                    }
                    this._data = value;
                    this.NotifyPropertyChanged(_dataChangeArgs);
                    if (_data != null)
                    {
                        this._data.ValueChanged += DataValueChanged;
                    }
                    UpdateDisplayString();
                }
            }
        }
        private static PropertyChangedEventArgs _dataChangeArgs = ObservableHelper.CreateArgs<StringInputItemBaseViewModel>(x => x.Data);
        private ValueWrapper<string> _data = new ValueWrapper<string>();

        public StringInputItemBaseViewModel()
        {
            // The initial wrapper comes from the field initializer and never passes through the
            // Data setter, so it has to be subscribed here.
            this._data.ValueChanged += DataValueChanged;
        }

        private string _stringPrefix;

        /// <summary>
        /// プレフィックス文字列
        /// </summary>
        public string StringPrefix
        {
            get
            {
                return _stringPrefix;
            }
            set
            {
                if (_stringPrefix != value)
                {
                    _stringPrefix = value;

                    NotifyPropertyChanged(_stringPrefixChangeArgs);
                    // The notification is raised before the display text is rebuilt from the new
                    // prefix. The suffix setter works the same way.
                    OnStringPrefixChanged();
                }
            }
        }
        private static PropertyChangedEventArgs _stringPrefixChangeArgs = ObservableHelper.CreateArgs<StringInputItemBaseViewModel>(x => x.StringPrefix);

        private string _stringSuffix;

        /// <summary>
        /// サフィックス文字列
        /// </summary>
        public string StringSuffix
        {
            get
            {
                return _stringSuffix;
            }
            set
            {
                if (_stringSuffix != value)
                {
                    _stringSuffix = value;

                    NotifyPropertyChanged(_stringSuffixChangeArgs);
                    OnStringSuffixChanged();
                }
            }
        }
        private static PropertyChangedEventArgs _stringSuffixChangeArgs = ObservableHelper.CreateArgs<StringInputItemBaseViewModel>(x => x.StringSuffix);

        #endregion Properties

        /// <summary>
        /// コントロールを初期化します
        /// </summary>
        /// <param name="controlType"></param>
        public override void Initialize(LayoutControlType controlType)
        {
            base.Initialize(controlType);
            this.HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment.Left;
            this.VerticalAlignment = Obtato.Seikyu.Model.VerticalAlignment.Center;
            this.Data.Value = null;
            // Starting from null, these assignments raise notifications and rebuild the display
            // text, even though the value is null at this point.
            this.StringPrefix = string.Empty;
            this.StringSuffix = string.Empty;
        }

        /// <summary>
        /// データを保存します
        /// </summary>
        public override void Save()
        {
            if (Model == null)
            {
                // No model is created here. Derived classes such as StringBindTextBoxViewModel
                // create one before calling this method.
                return;
            }

            base.Save();

            var text = Model as Obtato.Seikyu.Model.TextBox;
            if (text == null)
            {
                return;
            }
            // Only TextBox models get the format and affixes. Other model types stop after
            // base.Save.
            text.Data.FormatType = Obtato.Seikyu.Model.BoxFormatType.UserDefined;
            text.Data.StringPrefix = this.StringPrefix;
            text.Data.StringSuffix = this.StringSuffix;
        }

        protected override void Load()
        {
            base.Load();
        }

        protected override void OnDisplayStringChanged()
        {
            // A left-aligned panel parent rebuilds its combined text whenever this item's display
            // text changes.
            if (this.Parent is LeftAlignPanelViewModel)
            {
                ((LeftAlignPanelViewModel)this.Parent).UpdateDisplayString();
            }
        }

        protected virtual void OnDataChanged()
        {
            UpdateDisplayString();
        }

        protected virtual void OnStringPrefixChanged()
        {
            UpdateDisplayString();
        }

        protected virtual void OnStringSuffixChanged()
        {
            UpdateDisplayString();
        }

        /// <summary>
        /// 表示文字列を更新します
        /// </summary>
        public void UpdateDisplayString()
        {
            // An empty value also hides the prefix and suffix, so an unfilled field takes up no
            // text at all.
            if (Data == null || string.IsNullOrEmpty(this.Data.Value))
            {
                DisplayString = string.Empty;
                return;
            }

            // A field whose related visibility option is off shows nothing, so the layout matches
            // the printed form; ParentContent is read only for these fields, which need it set.
            if (
                //流し込みフィールドが非表示設定の場合は表示しない
                LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.CustomerCode
                && !ParentContent.IsCustomerCodeVisible
                ||
                LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.CustomerSalesPersonDept
                && !ParentContent.IsCustomerDepartmentVisible
                ||
                LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.CustomerFax
                && !ParentContent.IsCustomerFaxVisible
                || LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.CustomerSalesPersonTitle
                && !ParentContent.IsCustomerPositionVisible
                || LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.CustomerTel
                && !ParentContent.IsCustomerTelVisible
                || LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.CustomerSalesPersonHonor
                && !ParentContent.IsCustomerTitleVisible
                ||
                LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.ProductCode
                && !ParentContent.IsProductCodeVisible
                || LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.DetailTaxKbnString
                && !ParentContent.IsTaxTypeStringVisible

                //送付先が非表示の場合は送付先情報を表示しない
                || ((LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.MailingHouseName
                || LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.MailingHouseTel
                || LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.MailingHouseFAX
                || LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.MailingHouseDepartment
                || LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.MailingHousePosition
                || LayoutControlType == Obtato.Seikyu.Model.LayoutControlType.MailingHouseAddress)
                && !ParentContent.IsMailingHouseVisible)
                )
            {
                // The hidden field's prefix and suffix are dropped along with its value.
                DisplayString = string.Empty;
            }
            else
            {
                // A null prefix or suffix counts as empty. For example, prefix "¥", value "1,000"
                // and suffix "-" give "¥1,000-".
                DisplayString = (StringPrefix == null ? "" : StringPrefix) + Data.Value + (StringSuffix == null ? "" : StringSuffix);
            }
        }

        private void DataValueChanged(object sender, ValueChangedEventArgs<string> e)
        {
            // This handler catches edits to the current wrapper's Value that do not go through the
            // Data setter.
            UpdateDisplayString();
        }

        protected override void OnDispose()
        {
            if (this._data != null)
            {
                // Unsubscribing means the wrapper, which other objects may also hold, no longer
                // keeps a reference to this view model.
                this._data.ValueChanged -= DataValueChanged;
            }
            // The parent references are cleared before base.OnDispose runs.
            Parent = null;
            ParentContent = null;
            base.OnDispose();
        }

    }
}
