/*
 * Adds two settings to the table column: a saved ColumnHideIfGensenEmpty, and an unsaved
 * IsUseColumnHideIfGensenEmpty flag for whether its checkbox can be used. Save and Load go through
 * TableFooterColumnInfo and write or read the width and the hide setting after the base class has
 * done its own pass.
 */
using System.ComponentModel;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	/// <summary>
	/// 折しろ層用の表の列を表すクラス 
	/// </summary>
	public class TableFooterColumnViewModel : TableColumnViewModel, ITableFooterColumnLayout
  {
    /// <summary>
    /// UseColumnHideIfGensenEmptyのチェックボックスが利用可能などうか
    /// </summary>
    public bool IsUseColumnHideIfGensenEmpty
    {
      get
      {
        return _isUseColumnHideIfGensenEmpty;
      }
      set
      {
        if (_isUseColumnHideIfGensenEmpty != value)
        {
          _isUseColumnHideIfGensenEmpty = value;
          this.NotifyPropertyChanged(_isUseColumnHideIfGensenEmptyChangeArgs);
        }
      }
    }

    /// <summary>
    /// Defaults to true and is not saved or loaded here, so each new instance starts with it on.
    /// </summary>
    private bool _isUseColumnHideIfGensenEmpty = true;
    private static PropertyChangedEventArgs _isUseColumnHideIfGensenEmptyChangeArgs = ObservableHelper.CreateArgs<TableFooterColumnViewModel>(x => x.IsUseColumnHideIfGensenEmpty);

		private bool _columnHideIfGensenEmpty;
		private static PropertyChangedEventArgs _columnHideIfGensenEmptyChangeArgs = ObservableHelper.CreateArgs<TableFooterColumnViewModel>(x => x.ColumnHideIfGensenEmpty);

		/// <summary>
		/// 源泉が0の時は列を非表示して、合計が表示 
		/// </summary>
		[Hierarchy(StatusType = TargetType.Self)]
		public bool ColumnHideIfGensenEmpty
		{
			get { return _columnHideIfGensenEmpty; }
			set
			{
				if (_columnHideIfGensenEmpty != value)
				{
					_columnHideIfGensenEmpty = value;
					this.NotifyPropertyChanged(_columnHideIfGensenEmptyChangeArgs);
				}
			}
		}

		public override void Initialize()
		{
			base.Initialize();
			// Runs after base.Initialize, which has already set the default width.
			this.ColumnHideIfGensenEmpty = false;
		}

		public override void Save()
		{
			if (this.Model == null)
			{
				// Created before base.Save, which would otherwise create a plain TableColumnInfo,
				// and the cast below would then give null.
				_model = new TableFooterColumnInfo();
			}

			base.Save();
			var model = this.Model as TableFooterColumnInfo;
			// If the model is some other type, only the base class's write happens.
			if (model != null)
			{
				model.ColumnWidth = this.ColumnWidth;
				model.ColumnHideIfGensenEmpty = this.ColumnHideIfGensenEmpty;
			}
		}

		protected override void Load()
		{
			base.Load();

			var model = this.Model as TableFooterColumnInfo;
			if (model == null)
			{
				return;
			}

			this.ColumnWidth = model.ColumnWidth;
			this.ColumnHideIfGensenEmpty = model.ColumnHideIfGensenEmpty;


		}
	}
}
