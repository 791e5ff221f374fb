/*
 * Represents one column of a table layout with an index and a width, and each raises
 * PropertyChanged only on a real change. Save writes the width into a TableColumnInfo and creates
 * one if the view model has no model yet. Load reads the width back from any model that implements
 * ITableColumnInfo. Neither method writes or reads the column index.
 */
using System.ComponentModel;
using Obtato.Seikyu.BizLogic.Conversion;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	/// <summary>
	/// Tableレイアウト上の列を表す 
	/// </summary>
	public class TableColumnViewModel : TableContentViewModel, ITableColumnLayout
	{
		private int _columnIndex;
		private static PropertyChangedEventArgs _columnIndexChangeArgs = ObservableHelper.CreateArgs<TableColumnViewModel>(x => x.ColumnIndex);

		/// <summary>
		/// 列の番号
		/// </summary>
		[Hierarchy(StatusType = TargetType.Self)]
		public int ColumnIndex
		{
			get { return _columnIndex; }
			set
			{
				if (_columnIndex != value)
				{
					_columnIndex = value;
					this.NotifyPropertyChanged(_columnIndexChangeArgs);
				}
			}
		}

		private double _columnWidth;
		private static PropertyChangedEventArgs _columnWidthChangeArgs = ObservableHelper.CreateArgs<TableColumnViewModel>(x => x.ColumnWidth);

		/// <summary>
		/// 列幅
		/// </summary>
		[Hierarchy(StatusType = TargetType.Self)]
		public double ColumnWidth
		{
			get { return _columnWidth; }
			set
			{
				if (_columnWidth != value)
				{
					_columnWidth = value;
					this.NotifyPropertyChanged(_columnWidthChangeArgs);
				}
			}
		}

		public override void Initialize()
		{
      // New columns start three centimetres wide, converted to pixels.
      ColumnWidth = DoubleHelper.CmToPixcel(3.0);
		}

		public override void Save()
		{
			if (this.Model == null)
			{
				// Subclasses set their own model type first, so this runs only when no model
				// exists.
				_model = new TableColumnInfo();
			}

			base.Save();
			var model = this.Model as TableColumnInfo;
			if (model == null)
			{
				return;
			}

			model.ColumnWidth = this.ColumnWidth;
		}

		protected override void Load()
		{
			base.Load();
			// Reading through the interface lets any model type that implements it load here.
			var model = this.Model as ITableColumnInfo;
			if (model == null)
			{
				return;
			}

			this.ColumnWidth = model.ColumnWidth;

		}
	}
}
