/*
 * Keeps a table cell's date value and date format string in step with its input control, in both
 * directions. OnInputControlChanged copies both values from the control while IsLoading is set, so
 * the changing hooks do not write them straight back. Any later assignment runs the hook first,
 * which pushes the new value to the control. Only then is the field stored and PropertyChanged
 * raised, using event args built once in the static constructor.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	public class DateBindTableCellViewModel : TableCellViewModel, IBindingData, IDateFormat, IData
	{
		/// <summary>
		/// These are static, so every instance reuses one args object for each change notification
		/// instead of building a new one.
		/// </summary>
		private static PropertyChangedEventArgs _dataFormChangeArgs;

		private static PropertyChangedEventArgs _formatStringChangeArgs;

		private ValueWrapper<DateTime?> _data = new ValueWrapper<DateTime?>();

		private string _formatString;

		public ValueWrapper<DateTime?> Data
		{
			get
			{
				return this._data;
			}
			set
			{
				if (this._data != value)
				{
					// The hook runs before the field is replaced, so it still receives the old
					// value alongside the new one.
					this.OnDataChanging(this._data, value);
					this._data = value;
					this.NotifyPropertyChanged(DateBindTableCellViewModel._dataFormChangeArgs);
				}
			}
		}

		public string FormatString
		{
			get
			{
				return this._formatString;
			}
			set
			{
				if (this._formatString != value)
				{
					this.OnFormatStringChanging(this._formatString, value);
					this._formatString = value;
					this.NotifyPropertyChanged(DateBindTableCellViewModel._formatStringChangeArgs);
				}
			}
		}

		static DateBindTableCellViewModel()
		{
			// Builds the lambda x => x.Data by hand from the property's getter and passes it to
			// ObservableHelper.CreateArgs; the second block does the same for FormatString.
			ParameterExpression parameterExpression = Expression.Parameter(typeof(DateBindTableCellViewModel), "x");
			DateBindTableCellViewModel._dataFormChangeArgs = ObservableHelper.CreateArgs<DateBindTableCellViewModel>(Expression.Lambda<Func<DateBindTableCellViewModel, object>>(Expression.Property(parameterExpression, typeof(DateBindTableCellViewModel).GetMethod("get_Data", new Type[0])), new ParameterExpression[]
			{
				parameterExpression
			}));
			ParameterExpression parameterExpression2 = Expression.Parameter(typeof(DateBindTableCellViewModel), "x");
			DateBindTableCellViewModel._formatStringChangeArgs = ObservableHelper.CreateArgs<DateBindTableCellViewModel>(Expression.Lambda<Func<DateBindTableCellViewModel, object>>(Expression.Property(parameterExpression2, typeof(DateBindTableCellViewModel).GetMethod("get_FormatString", new Type[0])), new ParameterExpression[]
			{
				parameterExpression2
			}));
		}

		protected override void OnInputControlChanged()
		{
			base.OnInputControlChanged();
			IDateFormat dateFormat = this.InputControl as IDateFormat;
			if (dateFormat == null)
			{
				// A control that does not implement IDateFormat leaves this cell's current Data
				// and FormatString as they are.
				return;
			}
			base.IsLoading = true;
			this.Data = dateFormat.Data;
			this.FormatString = dateFormat.FormatString;
			base.IsLoading = false;
		}

		protected virtual void OnDataChanging(ValueWrapper<DateTime?> oldValue, ValueWrapper<DateTime?> newValue)
		{
			if (base.IsLoading)
			{
				return;
			}
			IDateFormat dateFormat = this.InputControl as IDateFormat;
			if (dateFormat != null)
			{
				dateFormat.Data = newValue;
			}
		}

		protected virtual void OnFormatStringChanging(string oldValue, string newValue)
		{
			if (base.IsLoading)
			{
				return;
			}
			IDateFormat dateFormat = this.InputControl as IDateFormat;
			if (dateFormat != null)
			{
				dateFormat.FormatString = newValue;
			}
		}
	}
}
