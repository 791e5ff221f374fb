/*
 * Represents a detail footer row of a table, adding a footer type and display text to the item row
 * and storing them in a TableItemFooterRowInfo. Initialize and Load both turn off IsUseBackground
 * and IsUseTextStyle. Load does so after base.Load, so these values replace anything base.Load
 * set. Changing the table also turns on IsUseTableRowPanel.
 */
using System.ComponentModel;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Model;
using System.Windows.Media;
using Obtato.Seikyu.Presentation.Dialog;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
	/// <summary>
	/// 明細折しろの行を表すクラス 
	/// </summary>
	public class TableItemFooterRowViewModel : TableItemRowViewModel, ITableItemFooterRowLayout
  {
    private ItemFooterType _itemFooterType;
    private static PropertyChangedEventArgs _itemFooterTypeChangeArgs = ObservableHelper.CreateArgs<TableItemFooterRowViewModel>(x => x.ItemFooterType);

    /// <summary>
    /// 折しろの種別 
    /// </summary>
    [Hierarchy(StatusType = TargetType.Self)]
    public ItemFooterType ItemFooterType
    {
      get { return _itemFooterType; }
      set
      {
        if (_itemFooterType != value)
        {
          _itemFooterType = value;
          this.NotifyPropertyChanged(_itemFooterTypeChangeArgs);
        }
      }
    }


    private string _text;
		private static PropertyChangedEventArgs _textChangeArgs = ObservableHelper.CreateArgs<TableItemFooterRowViewModel>(x => x.Text);

		/// <summary>
		/// 表示文言
		/// </summary>
		[Hierarchy(StatusType = TargetType.Self)]
		public string Text
		{
			get { return _text; }
			set
			{
				if (_text != value)
				{
					_text = value;
					this.NotifyPropertyChanged(_textChangeArgs);
				}
			}
		}

		public override void Initialize()
		{
			base.Initialize();
			this.ItemFooterType = ItemFooterType.None;
			this.Text = string.Empty;
      // Footer rows start without their own background or text style.
      this.IsUseBackground = false;
      this.IsUseTextStyle = false;
    }

		public override void Save()
		{
			if (this.Model == null)
			{
				// Created before base.Save so the model already has this type when the base runs.
				_model = new TableItemFooterRowInfo();
			}

			base.Save();
			var model = this.Model as TableItemFooterRowInfo;
			if (model == null)
			{
				return;
			}

			model.ItemFooterType = this.ItemFooterType;
			model.Text = this.Text;
		}

		protected override void Load()
		{
			base.Load();

			var model = this.Model as TableItemFooterRowInfo;
			if (model == null)
			{
				return;
			}

			this.ItemFooterType = model.ItemFooterType;
			this.Text = model.Text;
      // Set after base.Load, so a loaded row has these turned off whatever base.Load set.
      this.IsUseBackground = false;
      this.IsUseTextStyle = false;
    }

    private static PropertyChangedEventArgs _backgroundChangeArgs = ObservableHelper.CreateArgs<TableItemFooterRowViewModel>(x => x.Background);

    /// <summary>
    /// 背景の色
    /// </summary>
    [Hierarchy(StatusType = TargetType.Self)]
    public override Brush Background
    {
      set
      {
        // There is no equality check here: every assignment calls OnBackgroundChanging with the
        // current brush and raises PropertyChanged for Background.
        OnBackgroundChanging(Background, value);
        this.NotifyPropertyChanged(_backgroundChangeArgs);
      }
    }

    protected override void OnTableChanged()
    {
      base.OnTableChanged();
      // Set after base.OnTableChanged so it stays true for this row type.
      IsUseTableRowPanel = true;
    }
  }
}
