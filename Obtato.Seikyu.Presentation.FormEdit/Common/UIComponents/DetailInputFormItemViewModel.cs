/*
 * Defines the view models for the detail input fields of a form layout. The abstract base class
 * holds text-style state (font, size, weight, alignment, colour, font theme and a hide flag) and
 * copies it to and from an ItemBox model in Save and Load. The date-bound subclass adds a date
 * value and a format string, and rebuilds the base's DisplayString whenever either one changes.
 * Each property setter raises change notification only when the value actually differs, using
 * event args cached once per property. Initialize sets the defaults, and Load then overwrites them
 * from a stored model.
 */
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Unity;
using System;
using System.ComponentModel;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.BizLogic;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	public abstract class DetailInputFormItemViewModel : LayoutControlViewModel, ITextStyle, IInputtable, IData
	{
		private bool _isUseHideIfGensenEmpty = false;
		/// <summary>
		/// The event args are built once from the property expression and shared by every instance,
		/// so notifying allocates nothing.
		/// </summary>
		private static PropertyChangedEventArgs _isUseHideIfGensenEmptyChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.IsUseHideIfGensenEmpty);
		/// <summary>
		/// This property is never written to or read from the model by Save or Load in this file;
		/// only HideIfGensenEmpty is stored.
		/// </summary>
		public bool IsUseHideIfGensenEmpty
		{
			get { return _isUseHideIfGensenEmpty; }
			set
			{
				if (_isUseHideIfGensenEmpty != value)
				{
					_isUseHideIfGensenEmpty = value;
					NotifyPropertyChanged(_isUseHideIfGensenEmptyChangeArgs);
				}
			}
		}

		private bool _hideIfGensenEmpty = false;
		private static PropertyChangedEventArgs _hideIfGensenEmptyChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.HideIfGensenEmpty);
		public bool HideIfGensenEmpty
		{
			get { return _hideIfGensenEmpty; }
			set
			{
				if (_hideIfGensenEmpty != value)
				{
					_hideIfGensenEmpty = value;
					NotifyPropertyChanged(_hideIfGensenEmptyChangeArgs);
				}
			}
		}

		/// <summary>
		/// Defaults to true and is not stored in the model by this class.
		/// </summary>
		private bool _isInContainer = true;
		private static PropertyChangedEventArgs _isInContainerChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.IsInContainer);
		public bool IsInContainer
		{
			get { return _isInContainer; }
			set
			{
				if (_isInContainer != value)
				{
					_isInContainer = value;
					NotifyPropertyChanged(_isInContainerChangeArgs);
				}
			}
		}

		/// <summary>
		/// Holds the display text for LayoutControlType. Initialize sets it, and the date subclass
		/// sets it again in Load after it reads the type back.
		/// </summary>
		private string _dataType;
		private static PropertyChangedEventArgs _dataTypeChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.DataType);
		public string DataType
		{
			get { return _dataType; }
			set
			{
				if (_dataType != value)
				{
					_dataType = value;
					NotifyPropertyChanged(_dataTypeChangeArgs);
				}
			}
		}

		private string _displayString;
		private static PropertyChangedEventArgs _displayStringChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.DisplayString);
		public string DisplayString
		{
			get { return _displayString; }
			set
			{
				if (_displayString != value)
				{
					_displayString = value;
					// The hook runs before listeners are told, so overrides see the new value and
					// finish any dependent updates first.
					OnDisplayStringChanged();
					NotifyPropertyChanged(_displayStringChangeArgs);
				}
			}
		}

		/// <summary>
		/// Defaults to true and is not stored in the model by this class.
		/// </summary>
		private bool _isUseTextStyle = true;
		private static PropertyChangedEventArgs _isUseTextStyleChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.IsUseTextStyle);
		public bool IsUseTextStyle
		{
			get { return _isUseTextStyle; }
			set
			{
				if (_isUseTextStyle != value)
				{
					_isUseTextStyle = value;
					NotifyPropertyChanged(_isUseTextStyleChangeArgs);
				}
			}
		}

		private System.Windows.Media.FontFamily _fontFamily;
		private static PropertyChangedEventArgs _fontFamilyChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.FontFamily);
		public System.Windows.Media.FontFamily FontFamily
		{
			get { return _fontFamily; }
			set
			{
				if (_fontFamily != value)
				{
					_fontFamily = value;
					NotifyPropertyChanged(_fontFamilyChangeArgs);
				}
			}
		}

		private double _fontSize;
		private static PropertyChangedEventArgs _fontSizeChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.FontSize);
		/// <summary>
		/// Compared with exact double inequality, so any tiny difference raises a notification.
		/// </summary>
		public double FontSize
		{
			get { return _fontSize; }
			set
			{
				if (_fontSize != value)
				{
					_fontSize = value;
					NotifyPropertyChanged(_fontSizeChangeArgs);
				}
			}
		}

		private bool _isBold;
		private static PropertyChangedEventArgs _isBoldChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.IsBold);
		public bool IsBold
		{
			get { return _isBold; }
			set
			{
				if (_isBold != value)
				{
					_isBold = value;
					NotifyPropertyChanged(_isBoldChangeArgs);
				}
			}
		}

		private bool _isItalic;
		private static PropertyChangedEventArgs _isItalicChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.IsItalic);
		public bool IsItalic
		{
			get { return _isItalic; }
			set
			{
				if (_isItalic != value)
				{
					_isItalic = value;
					NotifyPropertyChanged(_isItalicChangeArgs);
				}
			}
		}

		private bool _isUnderline;
		private static PropertyChangedEventArgs _isUnderlineChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.IsUnderline);
		public bool IsUnderline
		{
			get { return _isUnderline; }
			set
			{
				if (_isUnderline != value)
				{
					_isUnderline = value;
					NotifyPropertyChanged(_isUnderlineChangeArgs);
				}
			}
		}

		private Model.HorizontalAlignment _horizontalAlignment;
		private static PropertyChangedEventArgs _horizontalAlignmentChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.HorizontalAlignment);
		public Model.HorizontalAlignment HorizontalAlignment
		{
			get { return _horizontalAlignment; }
			set
			{
				if (_horizontalAlignment != value)
				{
					_horizontalAlignment = value;
					NotifyPropertyChanged(_horizontalAlignmentChangeArgs);
				}
			}
		}

		private Model.VerticalAlignment _verticalAlignment;
		private static PropertyChangedEventArgs _verticalAlignmentChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.VerticalAlignment);
		public Model.VerticalAlignment VerticalAlignment
		{
			get { return _verticalAlignment; }
			set
			{
				if (_verticalAlignment != value)
				{
					_verticalAlignment = value;
					NotifyPropertyChanged(_verticalAlignmentChangeArgs);
				}
			}
		}

		private System.Windows.Media.Brush _foreground;
		private static PropertyChangedEventArgs _foregroundChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.Foreground);
		/// <summary>
		/// Brushes are compared by reference, so a new brush of the same colour still counts as a
		/// change.
		/// </summary>
		public System.Windows.Media.Brush Foreground
		{
			get { return _foreground; }
			set
			{
				if (_foreground != value)
				{
					_foreground = value;
					NotifyPropertyChanged(_foregroundChangeArgs);
				}
			}
		}

		private bool _isUseFontTheme = false;
		private static PropertyChangedEventArgs _isUseFontThemeChangeArgs = ObservableHelper.CreateArgs<DetailInputFormItemViewModel>(x => x.IsUseFontTheme);
		public bool IsUseFontTheme
		{
			get { return _isUseFontTheme; }
			set
			{
				if (_isUseFontTheme != value)
				{
					_isUseFontTheme = value;
					NotifyPropertyChanged(_isUseFontThemeChangeArgs);
				}
			}
		}

		/// <summary>
		/// base.Initialize must run first, because it sets the LayoutControlType that the final
		/// DataType line reads. The defaults are 12-point MS Mincho in black with no bold, italic
		/// or underline. Alignment is left for subclasses to set.
		/// </summary>
		public override void Initialize(Model.LayoutControlType controlType)
		{
			base.Initialize(controlType);

			FontFamily = new System.Windows.Media.FontFamily("MS Mincho");
			FontSize = 12;

			IsBold = false;
			IsItalic = false;
			IsUnderline = false;

			Foreground = System.Windows.Media.Brushes.Black;

			HideIfGensenEmpty = false;

			// 起動時にLayoutControlTypeが定義される
			DataType = LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);
		}

		public override void Save()
		{
			// With no model there is nothing to write, so this returns before base.Save. The date
			// subclass creates a model first so that this path goes ahead.
			if (this.Model == null)
			{
				return;
			}

			base.Save();

			// Models that are not ItemBox get only the base layout save and no text style.
			var textBox = this.Model as Model.ItemBox;
			if (textBox == null)
			{
				return;
			}

			// FontFamily must be non-null here. Initialize and Load both assign it.
			textBox.FontName = this.FontFamily.Source;
			textBox.FontSize = this.FontSize;

			textBox.IsBold = this.IsBold;
			textBox.IsItalic = this.IsItalic;
			textBox.IsUnderline = this.IsUnderline;

			textBox.HorizontalAlignment = this.HorizontalAlignment;
			textBox.VerticalAlignment = this.VerticalAlignment;

			// The brush is converted to the model's colour form here; Load uses ColorInfoHelper to
			// turn it back into a brush.
			textBox.Color = BrushHelper.ToColorInfo(this.Foreground);

			textBox.HideIfGensenEmpty = this.HideIfGensenEmpty;

			textBox.UseFontTheme = this.IsUseFontTheme;
		}

		/// <summary>
		/// Mirrors Save field for field. A null or non-ItemBox model makes the cast fail, so the
		/// base-loaded state is left alone.
		/// </summary>
		protected override void Load()
		{
			base.Load();

			var textBox = this.Model as Model.ItemBox;
			if (textBox == null)
			{
				return;
			}

			// A new FontFamily is built on every load, so FontFamily change notification always
			// fires.
			this.FontFamily = new System.Windows.Media.FontFamily(textBox.FontName);
			this.FontSize = textBox.FontSize;

			this.IsBold = textBox.IsBold;
			this.IsItalic = textBox.IsItalic;
			this.IsUnderline = textBox.IsUnderline;

			this.HorizontalAlignment = textBox.HorizontalAlignment;
			this.VerticalAlignment = textBox.VerticalAlignment;

			this.Foreground = ColorInfoHelper.ToBrush(textBox.Color);

			this.HideIfGensenEmpty = textBox.HideIfGensenEmpty;

			this.IsUseFontTheme = textBox.UseFontTheme;
		}

		/// <summary>
		/// An empty hook called from the DisplayString setter, for subclasses that must react to
		/// new display text.
		/// </summary>
		protected virtual void OnDisplayStringChanged()
		{ }
	}

	public class DetailDateBindTextBoxViewModel : DetailInputFormItemViewModel, IBindingData, IDateFormat, IData
	{
		/// <summary>
		/// The wrapper starts non-null, so Initialize can set Data.Value straight away. Changing
		/// Data.Value in place does not go through this setter and does not run OnDataChanged.
		/// </summary>
		private ValueWrapper<DateTime?> _data = new ValueWrapper<DateTime?>();
		private static PropertyChangedEventArgs _dataChangeArgs = ObservableHelper.CreateArgs<DetailDateBindTextBoxViewModel>(x => x.Data);
		public ValueWrapper<DateTime?> Data
		{
			get { return _data; }
			set
			{
				if (_data != value)
				{
					_data = value;
					OnDataChanged();
					NotifyPropertyChanged(_dataChangeArgs);
				}
			}
		}

		private string _formatString;
		private static PropertyChangedEventArgs _formatStringChangeArgs = ObservableHelper.CreateArgs<DetailDateBindTextBoxViewModel>(x => x.FormatString);
		public string FormatString
		{
			get { return _formatString; }
			set
			{
				if (_formatString != value)
				{
					_formatString = value;
					OnFormatStringChanged();
					NotifyPropertyChanged(_formatStringChangeArgs);
				}
			}
		}

		public override void Initialize(Model.LayoutControlType controlType)
		{
			base.Initialize(controlType);

			HorizontalAlignment = Obtato.Seikyu.Model.HorizontalAlignment.Left;
			VerticalAlignment = Obtato.Seikyu.Model.VerticalAlignment.Center;

			// This does not refresh DisplayString by itself. The FormatString assignment below
			// does: _formatString starts as null, so setting it runs SetDisplayString, which sees
			// the null date and sets DisplayString to an empty string.
			Data.Value = null;

			FormatString = "yyyy/MM/dd";
		}

		/// <summary>
		/// Unlike the base, a missing model is replaced with a new ItemBox, written straight to the
		/// base's _model field, so base.Save then stores the style.
		/// </summary>
		public override void Save()
		{
			if (this.Model == null)
			{
				this._model = new ItemBox();
			}

			base.Save();

			var itemBox = this.Model as ItemBox;
			if (itemBox == null)
			{
				return;
			}

			// The layout type is saved as its enum member name, and Load parses it back by name.
			// Renaming a member would stop saved layouts from loading.
			itemBox.Data.Data = this.LayoutControlType.ToString();
			itemBox.Data.FormatString = this.FormatString;
			// These boxes are always saved as date-formatted Set data, whatever was stored before.
			itemBox.Data.FormatType = BoxFormatType.Date;
			itemBox.Data.DataType = BoxDataType.Set;
		}

		protected override void Load()
		{
			base.Load();

			var itemBox = this.Model as ItemBox;
			if (itemBox == null)
			{
				return;
			}

			// The stored type replaces the one set by Initialize, so DataType is recomputed on the
			// next line to match it.
			this.LayoutControlType = EnumHelper.Parse<LayoutControlType>(itemBox.Data.Data);

			this.DataType = LayoutControlTypeHelper.ToDisplayString(this.LayoutControlType);

			// Assigning the stored format also reruns SetDisplayString through
			// OnFormatStringChanged.
			this.FormatString = itemBox.Data.FormatString;
		}

		/// <summary>
		/// Runs only when the whole wrapper is replaced, not when its Value changes in place.
		/// </summary>
		protected virtual void OnDataChanged()
		{
			this.SetDisplayString();
		}
		protected virtual void OnFormatStringChanged()
		{
			this.SetDisplayString();
		}

		/// <summary>
		/// A null date gives an empty display string. Otherwise the date is formatted with
		/// FormatString and Founder.Era, so Founder must be set whenever a date is present.
		/// </summary>
		private void SetDisplayString()
		{
			if(this.Data.Value == null)
			{
				this.DisplayString = string.Empty;

				return;
			}

			this.DisplayString = FormatHelper.DateFormatToDisplayString(this.Data.Value.Value, this.Founder.Era, this.FormatString);
		}
	}
}
