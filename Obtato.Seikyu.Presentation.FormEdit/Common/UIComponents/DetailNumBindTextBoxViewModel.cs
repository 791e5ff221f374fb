/*
 * Holds a numeric detail field in the layout editor and turns its value and number-format settings
 * into the text shown on the design surface. Initialize seeds the alignment and format defaults.
 * Save writes those settings and the control type into an ItemBox model, and Load reads them back,
 * so the two must stay in step field for field. Each OnXxxChanged hook calls SetDisplayString,
 * which rebuilds DisplayString from Data, IsDisplayComma, NumberPrefix, NumberNegate and
 * NumberSuffix together rather than patching a single piece.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Linq;
	using System.Text;
	using Obtato.Seikyu.Model;
	using Obtato.Seikyu.Model.Helpers;
	using Obtato.Seikyu.Presentation.Dialog;
	using Obtato.Seikyu.Presentation.FormEdit.Arguments;
	using Obtato.Seikyu.Presentation.FormEdit.Helpers;
	using HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment;
	using VerticalAlignment = Obtato.Seikyu.Model.VerticalAlignment;

	/// <summary>
	/// DisplayString, Model, LayoutControlType and DataType are inherited from
	/// DetailInputFormItemViewModel; this class adds only the numeric value and its four format
	/// settings.
	/// </summary>
	public class DetailNumBindTextBoxViewModel : DetailInputFormItemViewModel, IBindingData, INumFormat, IData
	{
		#region 依存関係プロパティ
		#region Data
		/// <summary>
		/// Data変更通知プロパティ
		/// </summary>
		private ValueWrapper<decimal?> _data = new ValueWrapper<decimal?>();

		/// <summary>
		/// Data変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _dataChangeArgs =
			ObservableHelper.CreateArgs<DetailNumBindTextBoxViewModel>(x => x.Data);

		/// <summary>
		/// Data変更通知プロパティ取得用
		/// </summary>
		public ValueWrapper<decimal?> Data
		{
			get
			{
				return _data;
			}
			set
			{
				// Compares wrapper references, so only swapping in a new ValueWrapper notifies
				// here; changing Data.Value on the existing wrapper, as Initialize does, raises
				// nothing from this setter.
				if (_data != value)
				{
					_data = value;

					NotifyPropertyChanged(_dataChangeArgs);
				}
			}
		}

		/// <summary>
		/// 値変更時フック
		/// </summary>
		protected virtual void OnDataChanged()
		{
			// Rebuilds the whole string, because the sign, the digits and the affixes depend on
			// one another.
			SetDisplayString();
		}
		#endregion

		#region IsDisplayComma
		/// <summary>
		/// IsDisplayComma変更通知プロパティ
		/// </summary>
		private bool _isDisplayComma;

		/// <summary>
		/// IsDisplayComma変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _isDisplayCommaChangeArgs =
			ObservableHelper.CreateArgs<DetailNumBindTextBoxViewModel>(x => x.IsDisplayComma);

		/// <summary>
		/// IsDisplayComma変更通知プロパティ取得用
		/// </summary>
		public bool IsDisplayComma
		{
			get
			{
				return _isDisplayComma;
			}
			set
			{
				if (_isDisplayComma != value)
				{
					_isDisplayComma = value;

					NotifyPropertyChanged(_isDisplayCommaChangeArgs);
				}
			}
		}

		/// <summary>
		/// 値変更時フック
		/// </summary>
		protected virtual void OnIsDisplayCommaChanged()
		{
			SetDisplayString();
		}
		#endregion

		#region NumberPrefix
		/// <summary>
		/// NumberPrefix変更通知プロパティ
		/// </summary>
		private NumberPrefix _numberPrefix;

		/// <summary>
		/// NumberPrefix変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _numberPrefixChangeArgs =
			ObservableHelper.CreateArgs<DetailNumBindTextBoxViewModel>(x => x.NumberPrefix);

		/// <summary>
		/// NumberPrefix変更通知プロパティ取得用
		/// </summary>
		public NumberPrefix NumberPrefix
		{
			get
			{
				return _numberPrefix;
			}
			set
			{
				if (_numberPrefix != value)
				{
					_numberPrefix = value;

					NotifyPropertyChanged(_numberPrefixChangeArgs);
				}
			}
		}

		/// <summary>
		/// 値変更時フック
		/// </summary>
		protected virtual void OnNumberPrefixChanged()
		{
			SetDisplayString();
		}
		#endregion

		#region NumberSuffix
		/// <summary>
		/// NumberSuffix変更通知プロパティ
		/// </summary>
		private NumberSuffix _numberSuffix;

		/// <summary>
		/// NumberSuffix変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _numberSuffixChangeArgs =
			ObservableHelper.CreateArgs<DetailNumBindTextBoxViewModel>(x => x.NumberSuffix);

		/// <summary>
		/// NumberSuffix変更通知プロパティ取得用
		/// </summary>
		public NumberSuffix NumberSuffix
		{
			get
			{
				return _numberSuffix;
			}
			set
			{
				if (_numberSuffix != value)
				{
					_numberSuffix = value;

					NotifyPropertyChanged(_numberSuffixChangeArgs);
				}
			}
		}

		/// <summary>
		/// 値変更時フック
		/// </summary>
		protected virtual void OnNumberSuffixChanged()
		{
			SetDisplayString();
		}
		#endregion

		#region NumberNegate
		/// <summary>
		/// NumberNegate変更通知プロパティ
		/// </summary>
		private NegateFormat _numberNegate;

		/// <summary>
		/// NumberNegate変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _numberNegateChangeArgs =
			ObservableHelper.CreateArgs<DetailNumBindTextBoxViewModel>(x => x.NumberNegate);

		/// <summary>
		/// NumberNegate変更通知プロパティ取得用
		/// </summary>
		public NegateFormat NumberNegate
		{
			get
			{
				return _numberNegate;
			}
			set
			{
				if (_numberNegate != value)
				{
					_numberNegate = value;

					NotifyPropertyChanged(_numberNegateChangeArgs);
				}
			}
		}

		/// <summary>
		/// 値変更時フック
		/// </summary>
		protected virtual void OnNumberNegateChanged()
		{
			SetDisplayString();
		}
		#endregion
		#endregion

		#region 実装メソッド

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="controlType"></param>
		public override void Initialize(LayoutControlType controlType)
		{
			base.Initialize(controlType);

			// A freshly placed box is right-aligned, shows commas, has no prefix or suffix and
			// puts a leading minus on negatives, so it displays values like 1,234 or -1,234.
			this.HorizontalAlignment = HorizontalAlignment.Right;
			this.VerticalAlignment = VerticalAlignment.Center;

			// Clears the value inside the existing wrapper rather than replacing the wrapper;
			// while it is null, SetDisplayString shows the control type's name instead of a
			// number.
			this.Data.Value = null;
			this.IsDisplayComma = true;
			this.NumberPrefix = NumberPrefix.None;
			this.NumberSuffix = NumberSuffix.None;
			this.NumberNegate = NegateFormat.Minus;
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Save()
		{
			// The base Save needs a model to write into, so a missing model is first created as an
			// ItemBox; an existing model of another type is left alone, and the cast below then
			// ends the method early.
			if (this.Model == null)
			{
				_model = new ItemBox();
			}

			base.Save();

			var model = this.Model as ItemBox;
			if (model == null)
			{
				return;
			}

			// The control type is stored by its enum name, and Load parses this same string back
			// with EnumHelper.Parse, so both sides must use the same text form.
			model.Data.Data = this.LayoutControlType.ToString();
			model.Data.FormatType = BoxFormatType.Num;
			model.Data.DataType = BoxDataType.None;
			model.Data.NumberDisplayComma = this.IsDisplayComma;
			model.Data.NumberPrefix = this.NumberPrefix;
			model.Data.NumberSuffix = this.NumberSuffix;
			model.Data.NumberNegate = this.NumberNegate;
		}

		/// <summary>
		/// 読込
		/// </summary>
		protected override void Load()
		{
			base.Load();

			var model = this.Model as ItemBox;
			if (model == null)
			{
				return;
			}

			this.LayoutControlType = EnumHelper.Parse<LayoutControlType>(model.Data.Data);
			// DataType is not stored in the model; it is recomputed from the parsed control type.
			this.DataType = LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);
			this.IsDisplayComma = model.Data.NumberDisplayComma;
			this.NumberPrefix = model.Data.NumberPrefix;
			this.NumberSuffix = model.Data.NumberSuffix;
			this.NumberNegate = model.Data.NumberNegate;
		}

		/// <summary>
		/// 表示文字列設定実行
		/// </summary>
		private void SetDisplayString()
		{
			// A null value leaves no number to format, so the control type's display name is shown
			// as a placeholder.
			if(this.Data.Value == null)
			{
				this.DisplayString = LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);
				return;
			}

			var displayString = new StringBuilder();
			// The prefix comes first, outside any sign or bracket; the literal is a single
			// backslash character.
			displayString.Append(this.NumberPrefix == NumberPrefix.Yen ? "\\" : string.Empty);

			// Zero and positive values get no sign. For negatives, Minus adds '-', Bracket adds
			// '(' and any other NegateFormat value adds nothing.
			if (this.Data.Value < 0)
			{
				displayString.Append(this.NumberNegate == NegateFormat.Minus ? "-" :
					                   this.NumberNegate == NegateFormat.Bracket ? "(" : string.Empty);
			}

			// Digits come from the absolute value because the sign was written above. The '#,0'
			// format groups thousands with the current culture's separator and shows no decimal
			// places, while plain ToString keeps the decimal's digits as stored.
			displayString.Append(this.IsDisplayComma ? string.Format("{0:#,0}", Math.Abs(this.Data.Value.Value)) : Math.Abs(this.Data.Value.Value).ToString());

			if (this.Data.Value < 0)
			{
				// Closes the bracket only for Bracket, to match the opening one.
				displayString.Append(this.NumberNegate == NegateFormat.Bracket ? ")" : string.Empty);
			}

			// Example: -1234567 with the Yen prefix, commas on, Bracket and the Yen suffix gives a
			// backslash, then (1,234,567), then 円. With no prefix, Minus and the Hyphen suffix, it
			// gives -1,234,567-.
			displayString.Append(this.NumberSuffix == NumberSuffix.Yen ? "円" :
				                   this.NumberSuffix == NumberSuffix.Hyphen ? "-" : string.Empty);

			this.DisplayString = displayString.ToString();
		}
		#endregion
	}
}
