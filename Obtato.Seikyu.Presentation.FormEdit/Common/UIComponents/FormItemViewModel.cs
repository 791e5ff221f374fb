/*
 * Holds the state of a placed form item: position, size, stacking order, tab order, minimum size,
 * layout-use flags and first-page or last-page visibility. Every property setter ignores an equal
 * value and otherwise raises a change notification using event args built once per property in the
 * static constructor. X, Y, Z, Height and Width also ask the parent content's current page to
 * recalculate its margin after each change. Initialize sets defaults from the control type, while
 * Save and Load copy position, Z and page visibility to and from the model; callers run Initialize
 * before the item is first used and Load when a model exists.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	/// <summary>
	/// Placed item with position, size, stacking order, tab order and first-page or last-page
	/// visibility. Changes to geometry or Z ask the current page to recalculate its margin.
	/// </summary>
	public abstract class FormItemViewModel : LayoutControlViewModel, ILayout, ISelectable
	{
		/// <summary>
		/// Change args are static, so all instances share one object per property; they are
		/// assigned in the static constructor rather than inline.
		/// </summary>
		private static PropertyChangedEventArgs _screenZIndexChangeArgs;

		/// <summary>
		/// Tab order is kept only in memory; neither Save nor Load touches it.
		/// </summary>
		private int _tabIndex;

		private static PropertyChangedEventArgs _tabIndexChangeArgs;

		/// <summary>
		/// The four IsUse flags start true and are not reset by Initialize or Load, so they keep
		/// whatever a caller last set.
		/// </summary>
		private bool _isUseLayout = true;

		private bool _isUseCoordinate = true;

		private bool _isUseHeight = true;

		private bool _isUseWidth = true;

		private static PropertyChangedEventArgs _isUseLayoutChangeArgs;

		private static PropertyChangedEventArgs _isUseCoordinateChangeArgs;

		private static PropertyChangedEventArgs _isUseHeightChangeArgs;

		private static PropertyChangedEventArgs _isUseWidthChangeArgs;

		/// <summary>
		/// Also starts true and, like the other IsUse flags, is never written to or read from the
		/// model here.
		/// </summary>
		private bool _isUsePageOnly = true;

		private static PropertyChangedEventArgs _isUsePageOnlyChangeArgs;

		/// <summary>
		/// Stays 0 until Initialize or Load sets it to the 0.5 cm default in pixels.
		/// </summary>
		private double _minHeight;

		private static PropertyChangedEventArgs _minHeightChangeArgs;

		private double _minWidth;

		private static PropertyChangedEventArgs _minWidthChangeArgs;

		/// <summary>
		/// X and Y are in the same units the model stores, copied across unchanged in Save and
		/// Load.
		/// </summary>
		private double _x;

		private static PropertyChangedEventArgs _xChangeArgs;

		private double _y;

		private static PropertyChangedEventArgs _yChangeArgs;

		/// <summary>
		/// Raw stacking value as saved; the value the screen uses is ScreenZIndex.
		/// </summary>
		private int _z;

		private static PropertyChangedEventArgs _zChangeArgs;

		private double _height;

		private static PropertyChangedEventArgs _heightChangeArgs;

		private double _width;

		private static PropertyChangedEventArgs _widthChangeArgs;

		/// <summary>
		/// Defaults to false and is reset to false by Initialize before any model values are
		/// loaded.
		/// </summary>
		private bool _isFirstPageOnly;

		private static PropertyChangedEventArgs _isFirstPageOnlyChangeArgs;

		private bool _isLastPageOnly;

		private static PropertyChangedEventArgs _isLastPageOnlyChangeArgs;

		/// <summary>
		/// Stacking value for display, derived from Z and the supply-form flag. Only Z itself is
		/// saved to the model.
		/// </summary>
		public int ScreenZIndex
		{
			get
			{
				// IsSupplyForm comes from the base class; OnIsSupplyFormChanged re-raises
				// ScreenZIndex when it flips.
				if (this.IsSupplyForm)
				{
					// -2047483648 sits just above int.MinValue (-2147483648), so supply-form items
					// always stack below every ordinary item while keeping their relative Z order.
					// Example: Z = 5 gives -2047483643. A Z below -100000000 would overflow and
					// wrap to a large positive value.
					return -2047483648 + this.Z;
				}
				// Ordinary items stack by Z directly, so Z = 5 gives 5.
				return this.Z;
			}
		}

		/// <summary>
		/// Unlike the geometry properties, changing tab order does not trigger a page margin
		/// recalculation.
		/// </summary>
		public int TabIndex
		{
			get
			{
				return this._tabIndex;
			}
			set
			{
				if (this._tabIndex != value)
				{
					this._tabIndex = value;
					this.NotifyPropertyChanged(FormItemViewModel._tabIndexChangeArgs);
				}
			}
		}

		/// <summary>
		/// A plain flag with notification only; nothing in this class reads it.
		/// </summary>
		public bool IsUseLayout
		{
			get
			{
				return this._isUseLayout;
			}
			set
			{
				if (this._isUseLayout != value)
				{
					this._isUseLayout = value;
					this.NotifyPropertyChanged(FormItemViewModel._isUseLayoutChangeArgs);
				}
			}
		}

		public bool IsUseCoordinate
		{
			get
			{
				return this._isUseCoordinate;
			}
			set
			{
				if (this._isUseCoordinate != value)
				{
					this._isUseCoordinate = value;
					this.NotifyPropertyChanged(FormItemViewModel._isUseCoordinateChangeArgs);
				}
			}
		}

		public bool IsUseHeight
		{
			get
			{
				return this._isUseHeight;
			}
			set
			{
				if (this._isUseHeight != value)
				{
					this._isUseHeight = value;
					this.NotifyPropertyChanged(FormItemViewModel._isUseHeightChangeArgs);
				}
			}
		}

		public bool IsUseWidth
		{
			get
			{
				return this._isUseWidth;
			}
			set
			{
				if (this._isUseWidth != value)
				{
					this._isUseWidth = value;
					this.NotifyPropertyChanged(FormItemViewModel._isUseWidthChangeArgs);
				}
			}
		}

		/// <summary>
		/// Notification only; this class does not use it to decide visibility.
		/// </summary>
		public bool IsUsePageOnly
		{
			get
			{
				return this._isUsePageOnly;
			}
			set
			{
				if (this._isUsePageOnly != value)
				{
					this._isUsePageOnly = value;
					this.NotifyPropertyChanged(FormItemViewModel._isUsePageOnlyChangeArgs);
				}
			}
		}

		/// <summary>
		/// Nothing here clamps Height or Width to these minimums; the value is only published for
		/// binding.
		/// </summary>
		public double MinHeight
		{
			get
			{
				return this._minHeight;
			}
			set
			{
				if (this._minHeight != value)
				{
					this._minHeight = value;
					this.NotifyPropertyChanged(FormItemViewModel._minHeightChangeArgs);
				}
			}
		}

		public double MinWidth
		{
			get
			{
				return this._minWidth;
			}
			set
			{
				if (this._minWidth != value)
				{
					this._minWidth = value;
					this.NotifyPropertyChanged(FormItemViewModel._minWidthChangeArgs);
				}
			}
		}

		/// <summary>
		/// Changing X notifies first and then recalculates the page margin, so bound views see the
		/// new value even when no page is available.
		/// </summary>
		[Hierarchy(StatusType = TargetType.Property)]
		public double X
		{
			get
			{
				return this._x;
			}
			set
			{
				// Doubles are compared exactly, so any difference, however small, counts as a
				// change and causes a recalculation.
				if (this._x != value)
				{
					this._x = value;
					this.NotifyPropertyChanged(FormItemViewModel._xChangeArgs);
					// Each geometry setter triggers its own recalculation, so moving an item in
					// both X and Y recalculates the margin twice.
					this.InfomControlPositionChangeToPage();
				}
			}
		}

		[Hierarchy(StatusType = TargetType.Property)]
		public double Y
		{
			get
			{
				return this._y;
			}
			set
			{
				if (this._y != value)
				{
					this._y = value;
					this.NotifyPropertyChanged(FormItemViewModel._yChangeArgs);
					this.InfomControlPositionChangeToPage();
				}
			}
		}

		/// <summary>
		/// Z changes raise three things in order: Z, ScreenZIndex, then the page margin
		/// recalculation.
		/// </summary>
		[Hierarchy(StatusType = TargetType.Property)]
		public int Z
		{
			get
			{
				return this._z;
			}
			set
			{
				if (this._z != value)
				{
					this._z = value;
					this.NotifyPropertyChanged(FormItemViewModel._zChangeArgs);
					// ScreenZIndex is computed from Z and has no setter, so it must be raised by
					// hand whenever Z changes.
					this.NotifyPropertyChanged(FormItemViewModel._screenZIndexChangeArgs);
					this.InfomControlPositionChangeToPage();
				}
			}
		}

		/// <summary>
		/// Height and Width also feed the margin recalculation, since resizing can change the area
		/// an item covers.
		/// </summary>
		[Hierarchy(StatusType = TargetType.Property)]
		public double Height
		{
			get
			{
				return this._height;
			}
			set
			{
				if (this._height != value)
				{
					this._height = value;
					this.NotifyPropertyChanged(FormItemViewModel._heightChangeArgs);
					this.InfomControlPositionChangeToPage();
				}
			}
		}

		[Hierarchy(StatusType = TargetType.Property)]
		public double Width
		{
			get
			{
				return this._width;
			}
			set
			{
				if (this._width != value)
				{
					this._width = value;
					this.NotifyPropertyChanged(FormItemViewModel._widthChangeArgs);
					this.InfomControlPositionChangeToPage();
				}
			}
		}

		/// <summary>
		/// Neither page-only flag triggers a recalculation, and nothing here stops both from being
		/// true at once.
		/// </summary>
		[Hierarchy(StatusType = TargetType.Property)]
		public bool IsFirstPageOnly
		{
			get
			{
				return this._isFirstPageOnly;
			}
			set
			{
				if (this._isFirstPageOnly != value)
				{
					this._isFirstPageOnly = value;
					this.NotifyPropertyChanged(FormItemViewModel._isFirstPageOnlyChangeArgs);
				}
			}
		}

		[Hierarchy(StatusType = TargetType.Property)]
		public bool IsLastPageOnly
		{
			get
			{
				return this._isLastPageOnly;
			}
			set
			{
				if (this._isLastPageOnly != value)
				{
					this._isLastPageOnly = value;
					this.NotifyPropertyChanged(FormItemViewModel._isLastPageOnlyChangeArgs);
				}
			}
		}

		/// <summary>
		/// Builds each property's change args from an expression equivalent to x =&gt;
		/// (object)x.Property, looking up the getter by its "get_" name. If a property is renamed
		/// without updating the string, GetMethod returns null and building the expression throws,
		/// which fails type initialization for the whole class.
		/// </summary>
		static FormItemViewModel()
		{
			ParameterExpression parameterExpression = Expression.Parameter(typeof(FormItemViewModel), "x");
			// ScreenZIndex has no setter, so these args are raised by hand from the Z setter and
			// from OnIsSupplyFormChanged.
			FormItemViewModel._screenZIndexChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(FormItemViewModel).GetMethod("get_ScreenZIndex", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression
			}));
			ParameterExpression parameterExpression2 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._tabIndexChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression2, typeof(FormItemViewModel).GetMethod("get_TabIndex", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression2
			}));
			ParameterExpression parameterExpression3 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._isUseLayoutChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression3, typeof(FormItemViewModel).GetMethod("get_IsUseLayout", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression3
			}));
			ParameterExpression parameterExpression4 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._isUseCoordinateChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression4, typeof(FormItemViewModel).GetMethod("get_IsUseCoordinate", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression4
			}));
			ParameterExpression parameterExpression5 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._isUseHeightChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression5, typeof(FormItemViewModel).GetMethod("get_IsUseHeight", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression5
			}));
			ParameterExpression parameterExpression6 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._isUseWidthChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression6, typeof(FormItemViewModel).GetMethod("get_IsUseWidth", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression6
			}));
			ParameterExpression parameterExpression7 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._isUsePageOnlyChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression7, typeof(FormItemViewModel).GetMethod("get_IsUsePageOnly", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression7
			}));
			ParameterExpression parameterExpression8 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._minHeightChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression8, typeof(FormItemViewModel).GetMethod("get_MinHeight", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression8
			}));
			ParameterExpression parameterExpression9 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._minWidthChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression9, typeof(FormItemViewModel).GetMethod("get_MinWidth", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression9
			}));
			ParameterExpression parameterExpression10 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._xChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression10, typeof(FormItemViewModel).GetMethod("get_X", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression10
			}));
			ParameterExpression parameterExpression11 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._yChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression11, typeof(FormItemViewModel).GetMethod("get_Y", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression11
			}));
			ParameterExpression parameterExpression12 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._zChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression12, typeof(FormItemViewModel).GetMethod("get_Z", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression12
			}));
			ParameterExpression parameterExpression13 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._heightChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression13, typeof(FormItemViewModel).GetMethod("get_Height", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression13
			}));
			ParameterExpression parameterExpression14 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._widthChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression14, typeof(FormItemViewModel).GetMethod("get_Width", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression14
			}));
			ParameterExpression parameterExpression15 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._isFirstPageOnlyChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression15, typeof(FormItemViewModel).GetMethod("get_IsFirstPageOnly", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression15
			}));
			ParameterExpression parameterExpression16 = Expression.Parameter(typeof(FormItemViewModel), "x");
			FormItemViewModel._isLastPageOnlyChangeArgs = ObservableHelper.CreateArgs<FormItemViewModel>(Expression.Lambda<Func<FormItemViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression16, typeof(FormItemViewModel).GetMethod("get_IsLastPageOnly", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression16
			}));
		}

		/// <summary>
		/// Protected because the class is abstract; derived item types create instances and then
		/// call Initialize.
		/// </summary>
		protected FormItemViewModel()
		{
		}

		/// <summary>
		/// Base runs first so the type is set before the size defaults are taken from it. The
		/// minimum size is 0.5 cm on each side, converted to pixels.
		/// </summary>
		public override void Initialize(LayoutControlType controlType)
		{
			base.Initialize(controlType);
			// Both page-only flags are cleared so a reused instance starts visible on every page.
			this.IsFirstPageOnly = false;
			this.IsLastPageOnly = false;
			this.MinHeight = DoubleHelper.CmToPixcel(0.5);
			this.MinWidth = DoubleHelper.CmToPixcel(0.5);
			// Size comes from the control type; if the item is already on a page, these setters
			// each recalculate its margin.
			this.Height = LayoutControlTypeHelper.ToControlHeight(controlType);
			this.Width = LayoutControlTypeHelper.ToControlWidth(controlType);
		}

		/// <summary>
		/// Height, Width, TabIndex and the IsUse flags are not written to the model here, so only
		/// position, Z, page visibility and the supply-form flag persist through this method.
		/// </summary>
		public override void Save()
		{
			// With no model, nothing is written, and the base Save is skipped as well.
			if (this.Model == null)
			{
				return;
			}
			// The null check is repeated here because the base returning early does not stop the
			// assignments that follow.
			base.Save();
			// Only these five values are copied; size and minimum size are not written by this
			// method.
			this.Model.X = this.X;
			this.Model.Y = this.Y;
			this.Model.Z = this.Z;
			this.Model.ShowOnlyFirstPage = this.IsFirstPageOnly;
			this.Model.ShowOnlyLastPage = this.IsLastPageOnly;
		}

		/// <summary>
		/// Every setter fires during load, including the margin recalculation for X, Y and Z,
		/// whenever a value differs from the current one.
		/// </summary>
		protected override void Load()
		{
			base.Load();
			// Load reads Model without a null check, so it can only be called once Model is set.
			this.X = this.Model.X;
			this.Y = this.Model.Y;
			this.Z = this.Model.Z;
			this.IsFirstPageOnly = this.Model.ShowOnlyFirstPage;
			this.IsLastPageOnly = this.Model.ShowOnlyLastPage;
			// The minimum size is not stored in the model and is always reset to 0.5 cm on load.
			this.MinHeight = DoubleHelper.CmToPixcel(0.5);
			this.MinWidth = DoubleHelper.CmToPixcel(0.5);
		}

		/// <summary>
		/// The base hook runs first, then ScreenZIndex is re-raised because its value depends on
		/// IsSupplyForm.
		/// </summary>
		protected override void OnIsSupplyFormChanged()
		{
			base.OnIsSupplyFormChanged();
			this.NotifyPropertyChanged(FormItemViewModel._screenZIndexChangeArgs);
		}

		/// <summary>
		/// Recalculation is skipped while the item has no parent content or no current page, for
		/// example before it is placed.
		/// </summary>
		private void InfomControlPositionChangeToPage()
		{
			// Both ParentContent and its CurrentPage must exist; otherwise the change is simply
			// not reported to any page.
			if (base.ParentContent == null || base.ParentContent.CurrentPage == null)
			{
				return;
			}
			// The page recomputes its margin from its items' current values, which by this point
			// already include the new one.
			base.ParentContent.CurrentPage.RecalcMargin();
		}
	}
}
