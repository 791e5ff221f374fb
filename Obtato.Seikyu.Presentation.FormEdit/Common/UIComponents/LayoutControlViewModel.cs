/*
 * Mirrors a LayoutControlBase model for the layout editor, exposing its IsSupplyForm flag as a
 * view-model property with change notification. Assigning Model pulls values in through Load, and
 * Save pushes them back. Derived classes extend both by overriding, and can react to IsSupplyForm
 * through OnIsSupplyFormChanged. Each property raises PropertyChanged only when its value changes,
 * except Focus, which raises it every time it is set.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	/// <summary>
	/// An override of Load or Save that skips the base call stops IsSupplyForm from being copied
	/// between this view-model and the model.
	/// </summary>
	public abstract class LayoutControlViewModel : FormChildViewModel, ISelectable
	{
		/// <summary>
		/// These static event-args objects are shared by every instance and built once, in the
		/// static constructor.
		/// </summary>
		private static PropertyChangedEventArgs _isSelectedChangeArgs;

		private bool _isSelected;

		/// <summary>
		/// Unlike the other event-args fields, this one is per instance and is created in the
		/// instance constructor.
		/// </summary>
		private PropertyChangedEventArgs _focusChangeArgs;

		protected LayoutControlBase _model;

		private static PropertyChangedEventArgs _modelChangeArgs;

		private LayoutControlType _layoutControlType;

		private static PropertyChangedEventArgs _layoutControlTypeChangeArgs;

		private bool _isSupplyForm;

		private static PropertyChangedEventArgs _isSupplyFormChangeArgs;

		private bool _focus;

		public bool IsSelected
		{
			get
			{
				return this._isSelected;
			}
			set
			{
				// Setting the same value again raises nothing.
				if (this._isSelected != value)
				{
					this._isSelected = value;
					this.NotifyPropertyChanged(LayoutControlViewModel._isSelectedChangeArgs);
				}
			}
		}

		public LayoutControlBase Model
		{
			get
			{
				return this._model;
			}
			set
			{
				// Assigning a different model reloads every view-model value from it before Model
				// itself is raised, so listeners see consistent state. Setting null skips Load and
				// leaves the view-model values as they were.
				if (this._model != value)
				{
					this._model = value;
					if (value != null)
					{
						this.Load();
					}
					this.NotifyPropertyChanged(LayoutControlViewModel._modelChangeArgs);
				}
			}
		}

		public LayoutControlType LayoutControlType
		{
			get
			{
				return this._layoutControlType;
			}
			set
			{
				if (this._layoutControlType != value)
				{
					this._layoutControlType = value;
					this.NotifyPropertyChanged(LayoutControlViewModel._layoutControlTypeChangeArgs);
				}
			}
		}

		[Hierarchy(StatusType = TargetType.LayoutControl)]
		public bool IsSupplyForm
		{
			get
			{
				return this._isSupplyForm;
			}
			set
			{
				if (this._isSupplyForm != value)
				{
					this._isSupplyForm = value;
					// The hook runs before PropertyChanged, so any work in a derived class
					// finishes before listeners see the new value.
					this.OnIsSupplyFormChanged();
					this.NotifyPropertyChanged(LayoutControlViewModel._isSupplyFormChangeArgs);
				}
			}
		}

		public bool Focus
		{
			get
			{
				return this._focus;
			}
			set
			{
				// Focus acts as a one-shot pulse. Listeners that read it during the notification
				// see the value just set. It then falls back to false with no second notification,
				// so setting true again raises the event again.
				this._focus = value;
				this.NotifyPropertyChanged(this._focusChangeArgs);
				this._focus = false;
			}
		}

		/// <summary>
		/// Each cached args object is built from an expression tree equivalent to x =&gt;
		/// (object)x.Property, with the getter looked up by name.
		/// </summary>
		static LayoutControlViewModel()
		{
			ParameterExpression parameterExpression = Expression.Parameter(typeof(LayoutControlViewModel), "x");
			LayoutControlViewModel._isSelectedChangeArgs = ObservableHelper.CreateArgs<LayoutControlViewModel>(Expression.Lambda<Func<LayoutControlViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(LayoutControlViewModel).GetMethod("get_IsSelected", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression
			}));
			ParameterExpression parameterExpression2 = Expression.Parameter(typeof(LayoutControlViewModel), "x");
			LayoutControlViewModel._modelChangeArgs = ObservableHelper.CreateArgs<LayoutControlViewModel>(Expression.Lambda<Func<LayoutControlViewModel, object>>(Expression.Property(parameterExpression2, typeof(LayoutControlViewModel).GetMethod("get_Model", new Type[0])), new ParameterExpression[]
			{
				parameterExpression2
			}));
			ParameterExpression parameterExpression3 = Expression.Parameter(typeof(DragSourceControlViewModel), "x");
			LayoutControlViewModel._layoutControlTypeChangeArgs = ObservableHelper.CreateArgs<DragSourceControlViewModel>(Expression.Lambda<Func<DragSourceControlViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression3, typeof(DragSourceControlViewModel).GetMethod("get_LayoutControlType", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression3
			}));
			ParameterExpression parameterExpression4 = Expression.Parameter(typeof(LayoutControlViewModel), "x");
			LayoutControlViewModel._isSupplyFormChangeArgs = ObservableHelper.CreateArgs<LayoutControlViewModel>(Expression.Lambda<Func<LayoutControlViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression4, typeof(LayoutControlViewModel).GetMethod("get_IsSupplyForm", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression4
			}));
		}

		protected LayoutControlViewModel()
		{
			// The type stays None until Initialize sets the real one.
			this._layoutControlType = LayoutControlType.None;
			ParameterExpression parameterExpression = Expression.Parameter(typeof(LayoutControlViewModel), "vm");
			this._focusChangeArgs = ObservableHelper.CreateArgs<LayoutControlViewModel>(Expression.Lambda<Func<LayoutControlViewModel, object>>(Expression.Convert(Expression.Property(parameterExpression, typeof(LayoutControlViewModel).GetMethod("get_Focus", new Type[0])), typeof(object)), new ParameterExpression[]
			{
				parameterExpression
			}));
		}

		public virtual void Initialize(LayoutControlType controlType)
		{
			this.LayoutControlType = controlType;
			// Resetting IsSupplyForm from true raises its notification and runs the hook. Model is
			// left untouched.
			this.IsSupplyForm = false;
		}

		public virtual void Save()
		{
			// With no model there is nothing to write to, so saving quietly does nothing.
			if (this.Model == null)
			{
				return;
			}
			this.Model.IsSupplyForm = this.IsSupplyForm;
		}

		protected virtual void Load()
		{
			// Model is read without a null check because the Model setter calls Load only for a
			// non-null value. This assignment goes through the property's equality guard, so
			// loading a different flag value also runs OnIsSupplyFormChanged.
			this.IsSupplyForm = this.Model.IsSupplyForm;
		}

		/// <summary>
		/// Empty by default. It is reached from the IsSupplyForm setter, whether the change comes
		/// from Load, Initialize or a direct assignment.
		/// </summary>
		protected virtual void OnIsSupplyFormChanged()
		{
		}
	}
}
