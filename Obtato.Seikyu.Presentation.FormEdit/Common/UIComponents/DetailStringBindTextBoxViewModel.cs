/*
 * Holds a bound text field whose text in the layout editor wraps the value in a user-entered
 * prefix and suffix. Initialize left-aligns the box, clears the value and sets both affixes to
 * empty strings. Save writes the control type, a UserDefined format and the two affixes into an
 * ItemBox, and Load restores them and derives DataType from the type. The Data, StringPrefix and
 * StringSuffix hooks all rebuild DisplayString through SetDisplayString, because the result
 * depends on all three.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using Obtato.Seikyu.Model;
	using Obtato.Seikyu.Model.Helpers;
	using Obtato.Seikyu.Presentation.Dialog;
	using Obtato.Seikyu.Presentation.FormEdit.Arguments;
	using Obtato.Seikyu.Presentation.FormEdit.Helpers;
	using HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment;
	using VerticalAlignment = Obtato.Seikyu.Model.VerticalAlignment;

	public class DetailStringBindTextBoxViewModel : DetailInputFormItemViewModel, IBindingData, IStringFormat, IData
	{
		#region 依存関係プロパティ
		#region Data
		/// <summary>
		/// Data変更通知プロパティ
		/// </summary>
		private ValueWrapper<string> _data = new ValueWrapper<string>();

		/// <summary>
		/// Data変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _dataChangeArgs =
			ObservableHelper.CreateArgs<DetailStringBindTextBoxViewModel>(x => x.Data);

		/// <summary>
		/// Data変更通知プロパティ取得用
		/// </summary>
		public ValueWrapper<string> Data
		{
			get
			{
				return _data;
			}
			set
			{
				// Compares wrapper references, so assigning Data.Value on the same wrapper does
				// not notify here.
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
			SetDisplayString();
		}
		#endregion

		#region StringPrefix
		/// <summary>
		/// StringPrefix変更通知プロパティ
		/// </summary>
		private string _stringPrefix;

		/// <summary>
		/// StringPrefix変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _stringPrefixChangeArgs =
			ObservableHelper.CreateArgs<DetailStringBindTextBoxViewModel>(x => x.StringPrefix);

		/// <summary>
		/// StringPrefix変更通知プロパティ取得用
		/// </summary>
		public string StringPrefix
		{
			get
			{
				return _stringPrefix;
			}
			set
			{
				// Strings compare by value, so assigning the same text again raises no
				// notification.
				if (_stringPrefix != value)
				{
					_stringPrefix = value;

					NotifyPropertyChanged(_stringPrefixChangeArgs);
				}
			}
		}

		/// <summary>
		/// 値変更時フック
		/// </summary>
		protected virtual void OnStringPrefixChanged()
		{
			SetDisplayString();
		}
		#endregion

		#region StringSuffix
		/// <summary>
		/// StringSuffix変更通知プロパティ
		/// </summary>
		private string _stringSuffix;

		/// <summary>
		/// StringSuffix変更通知プロパティ
		/// </summary>
		private static PropertyChangedEventArgs _stringSuffixChangeArgs =
			ObservableHelper.CreateArgs<DetailStringBindTextBoxViewModel>(x => x.StringSuffix);

		/// <summary>
		/// StringSuffix変更通知プロパティ取得用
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
				}
			}
		}

		/// <summary>
		/// 値変更時フック
		/// </summary>
		protected virtual void OnStringSuffixChanged()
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

			this.HorizontalAlignment = HorizontalAlignment.Left;
			this.VerticalAlignment = VerticalAlignment.Center;

			this.Data.Value = null;
			// Both affixes start as empty rather than null, so a model saved straight after
			// Initialize carries empty affixes.
			this.StringPrefix = string.Empty;
			this.StringSuffix = string.Empty;
		}

		/// <summary>
		/// 保存
		/// </summary>
		public override void Save()
		{
			if (this.Model == null)
			{
				// The base Save needs a model, so an ItemBox is created before it runs; a model of
				// another type makes the cast below return early.
				_model = new ItemBox();
			}

			base.Save();

			var model = this.Model as ItemBox;
			if (model == null)
			{
				return;
			}

			model.Data.Data = this.LayoutControlType.ToString();
			model.Data.FormatType = BoxFormatType.UserDefined;
			model.Data.DataType = BoxDataType.None;
			model.Data.StringPrefix = this.StringPrefix;
			model.Data.StringSuffix = this.StringSuffix;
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
			this.DataType = LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);
			// If the model holds null affixes, SetDisplayString still works through its ??
			// fallbacks.
			this.StringPrefix = model.Data.StringPrefix;
			this.StringSuffix = model.Data.StringSuffix;
		}

		/// <summary>
		/// 表示文字列設定実行
		/// </summary>
		private void SetDisplayString()
		{
			// An empty value shows nothing at all, not even the prefix or the suffix.
			if (string.IsNullOrEmpty(this.Data.Value))
			{
				this.DisplayString = string.Empty;
				return;
			}

			// Example: prefix "ID-", value "42" and suffix " pcs" give "ID-42 pcs"; a null prefix
			// or suffix counts as empty.
			this.DisplayString = (this.StringPrefix ?? "") + this.Data.Value + (this.StringSuffix ?? "");
		}
		#endregion
	}
}
