/*
 * Backs a form-list grid that sits inside a DetailListViewModel parent. It builds a
 * comma-separated list of hidden grid columns from per-column registry flags, and writes a flag
 * back whenever the user shows or hides one of those columns. It forwards row selection and memo
 * edits to the parent. The grid binds its selected-record collection to SelectedRecords, and each
 * change in that collection copies the selected items into the parent's SelectedItemCollection and
 * refreshes the parent's detail panel. The action commands are not built here but copied from the
 * parent, so Initialize must run after Parent is set and before the view reads them.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Unity;
using Slf;
using Obtato.Seikyu.BizLogic;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormList.Common;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Controls;

namespace Obtato.Seikyu.Presentation.FormList.DetailList
{
  public class GridListViewModel : ChildViewModelBase
  {
    /// <summary>
    /// Holds the one delegate for SelectedRecords_CollectionChanged, assigned in the constructor,
    /// so the SelectedRecords setter and OnDispose detach the same handler they attached.
    /// </summary>
    private NotifyCollectionChangedEventHandler _selectedRecords_CollectionChanged;

    #region ICommands

    public ICommand LoadedCommand { get; private set; }
    public ICommand EditModeEndingCommand { get; private set; }
    public ICommand ColumnVisibilityChangedCommand { get; private set; }

    #endregion ICommands

    /// <summary>
    /// 常に表示
    /// </summary>
    public string AlwaysShowFields { get; private set; }

    /// <summary>
    /// 常に非表示
    /// </summary>
    public string AlwaysHideFields { get; private set; }

    #region ObservableProperties

    private string _hiddenColumns;
    private PropertyChangedEventArgs _hiddenColumnsChangeArgs = ObservableHelper.CreateArgs<GridListViewModel>(x => x.HiddenColumns);
    /// <summary>
    /// Comma-separated grid field names to hide; the equality check keeps an unchanged string from
    /// raising a change notification.
    /// </summary>
    public string HiddenColumns
    {
      get
      {
        return _hiddenColumns;
      }

      set
      {
        if (_hiddenColumns != value)
        {
          _hiddenColumns = value;
          NotifyPropertyChanged(_hiddenColumnsChangeArgs);
        }
      }
    }

    private Infragistics.Windows.DataPresenter.SelectedRecordCollection _selectedRecords;
    private PropertyChangedEventArgs _selectedRecordsChangesArgs = ObservableHelper.CreateArgs<GridListViewModel>(x => x.SelectedRecords);
    public Infragistics.Windows.DataPresenter.SelectedRecordCollection SelectedRecords
    {
      get
      {
        return _selectedRecords;
      }
      // Detaches from the old collection before replacing it, so a collection the grid no longer
      // uses stops pushing selections into the parent; assigning null leaves nothing attached.
      set
      {
        if (_selectedRecords != value)
        {
          if (_selectedRecords != null)
            _selectedRecords.CollectionChanged -= _selectedRecords_CollectionChanged;
          _selectedRecords = value;
          NotifyPropertyChanged(_selectedRecordsChangesArgs);
          // Assigning the same instance again does nothing because of the equality check above, so
          // the handler is never attached twice to one collection.
          if (SelectedRecords != null)
            SelectedRecords.CollectionChanged += _selectedRecords_CollectionChanged;
        }
      }
    }

    private bool _isShowCopyCommand;
    private PropertyChangedEventArgs _isShowCopyCommandChangeArgs = ObservableHelper.CreateArgs<GridListViewModel>(x => x.IsShowCopyCommand);
    public bool IsShowCopyCommand
    {
      get
      {
        return _isShowCopyCommand;
      }

      set
      {
        if (_isShowCopyCommand != value)
        {
          _isShowCopyCommand = value;
          NotifyPropertyChanged(_isShowCopyCommandChangeArgs);
        }
      }
    }

    private bool _isInvoiceFamily;
    /// <summary>
    /// Unlike the other change-args fields this one is static, so a single instance serves every
    /// GridListViewModel.
    /// </summary>
    private static PropertyChangedEventArgs _isInvoiceFamilyChangeArgs = ObservableHelper.CreateArgs<GridListViewModel>(x => x.IsInvoiceFamily);
    public bool IsInvoiceFamily
    {
      get
      {
        return _isInvoiceFamily;
      }

      set
      {
        if (_isInvoiceFamily != value)
        {
          _isInvoiceFamily = value;
          NotifyPropertyChanged(_isInvoiceFamilyChangeArgs);
        }
      }
    }

    #endregion ObservableProperties

    #region BoundCommannds

    public SimpleCommand<object, object> OpenFormCommand { get; private set; }
    public SimpleCommand<object, object> CopyFormCommand { get; private set; }
    public SimpleCommand<object, object> CopyQuoteFormCommand { get; private set; }
    public SimpleCommand<object, object> CopyDeliveryInvoiceFormCommand { get; private set; }
    public SimpleCommand<object, object> DeleteFormCommand { get; private set; }
    public SimpleCommand<object, object> PrintFormCommand { get; private set; }
    public SimpleCommand<object, object> AddDetailedFormCommand { get; private set; }
    public SimpleCommand<object, object> AddRecieptFormCommand { get; private set; }
    public SimpleCommand<object, object> ShowFormHistoryCommand { get; private set; }
    public SimpleCommand<object, object> AddFormTemplateCommand { get; private set; }
    public SimpleCommand<object, object> InvoiceOutputCommand { get; private set; }

    #endregion BoundCommannds

    #region Constructors

    public GridListViewModel()
      : base()
    {
      // Logger must be resolved before SetHiddenColumns runs, because readColumnSetting logs
      // through it when a registry read fails.
      Logger = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<ILogger>();

      AlwaysHideFields = "FormMonth,MonthUpdated,MonthCreated,IconFormType";
      AlwaysShowFields = "CustomerName";
      SetHiddenColumns();//条件によって表示する項目
      // Must be set before anything assigns SelectedRecords, or the setter would attach a null
      // handler and selection changes would not reach the parent.
      _selectedRecords_CollectionChanged = SelectedRecords_CollectionChanged;

      this.LoadedCommand = new SimpleCommand<object, EventToCommandArgs>(x => OnLoaded(x));
      this.EditModeEndingCommand = new SimpleCommand<object, EventToCommandArgs>(x => EditModeEnding(x));
      this.ColumnVisibilityChangedCommand = new SimpleCommand<object, EventToCommandArgs>(x => ColumnVisibilityChanged(x));
    }

    /// <summary>
    /// Casts Parent to DetailListViewModel, so it throws if Parent is another type or null. The
    /// command properties raise no change notification, so values copied after the view has bound
    /// are not seen by it.
    /// </summary>
    public void Initialize()
    {
      this.OpenFormCommand = ((DetailListViewModel)Parent).OpenFormCommand;
      this.CopyFormCommand = ((DetailListViewModel)Parent).CopyFormCommand;
      this.CopyQuoteFormCommand = ((DetailListViewModel)Parent).CopyQuoteFormCommand;//見積→請求書コピーは取引先情報変更しない。
      this.CopyDeliveryInvoiceFormCommand = ((DetailListViewModel)Parent).CopyDeliveryInvoiceFormCommand;
      this.DeleteFormCommand = ((DetailListViewModel)Parent).DeleteFormCommand;
      this.PrintFormCommand = ((DetailListViewModel)Parent).PrintFormCommand;
      this.AddDetailedFormCommand = ((DetailListViewModel)Parent).AddDetailedFormCommand;
      this.AddRecieptFormCommand = ((DetailListViewModel)Parent).AddRecieptFormCommand;
      this.ShowFormHistoryCommand = ((DetailListViewModel)Parent).ShowFormHistoryCommand;
      this.AddFormTemplateCommand = ((DetailListViewModel)Parent).AddFormTemplateCommand;
      this.InvoiceOutputCommand = ((DetailListViewModel)Parent).InvoiceOutputCommand;
    }

    #endregion Constructors

    private void SetHiddenColumns()
    {
      // Starting value; each column whose flag reads false is appended. For example, if only Total
      // and Memo read false, the result is "FormMonth,MonthUpdated,MonthCreated,Total,Memo".
      HiddenColumns = "FormMonth,MonthUpdated,MonthCreated";
      
      var service = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IRegistoryService>();

      // Shared stop flag: after the first failed read every later call returns at once, so the
      // remaining columns are left visible rather than hidden.
      bool result = true;
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowContactPerson,   "ContactPerson",  ref result);
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowFormDate,        "FormDate",       ref result);
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowFormNo,          "FormNumber",     ref result);
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowTotal,           "Total",          ref result);
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowFormType,        "FormType",       ref result);
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowDateUpdated,     "DateUpdated",    ref result);
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowDateCreated,     "DateCreated",    ref result);
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowPrinted,         "IsPrinted",      ref result);
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowPaid,            "PaidState",      ref result);
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowLayoutName,      "Layout",         ref result);
      readColumnSetting(service, RegistoryKey.StateFormListColumnShowMemo,            "Memo",           ref result);
    }

    /// <summary>
    /// Reads one column's show flag and appends colName to HiddenColumns when the flag is false; on
    /// a read error it logs, clears result and appends nothing.
    /// </summary>
    private void readColumnSetting(IRegistoryService service, RegistoryKey key, string colName, ref bool result)
    {
      if (result == false) 
        return;

      bool isShow = false;
      try
      {
        isShow = service.ReadBool(key);
      }
      catch (Exception ex)
      {
        Logger.Error(ex, "レジストリーが読み込めませんでした。");
        result = false;
        return;
      }
      // The leading comma is always right because HiddenColumns is never empty here.
      if (!isShow)
        HiddenColumns += "," + colName;
    }

    /// <summary>
    /// Maps the toggled grid field to its registry key and stores whether it is now visible. Fields
    /// outside the eleven mapped names, such as CustomerName, are not persisted. A write failure is
    /// only logged, so the grid keeps the new visibility but the next load uses the old setting.
    /// </summary>
    private void ColumnVisibilityChanged(EventToCommandArgs e)
    {
      Logger.Info("列の表示切り替え");
      var args = e.EventArgs as FieldVisibilityChangedEventArgs;
      RegistoryKey key;
      switch (args.Field.Name)
      { 
        case "ContactPerson":
          key =RegistoryKey.StateFormListColumnShowContactPerson;
          break;
        case "FormDate":
          key =RegistoryKey.StateFormListColumnShowFormDate;
          break;
        case "FormNumber":
          key =RegistoryKey.StateFormListColumnShowFormNo;
          break;
        case "Total":
          key =RegistoryKey.StateFormListColumnShowTotal;
          break;
        case "FormType":
          key =RegistoryKey.StateFormListColumnShowFormType;
          break;
        case "DateUpdated":
          key =RegistoryKey.StateFormListColumnShowDateUpdated;
          break;
        case "DateCreated":
          key =RegistoryKey.StateFormListColumnShowDateCreated;
          break;
        case "IsPrinted":
          key =RegistoryKey.StateFormListColumnShowPrinted;
          break;
        case "PaidState":
          key =RegistoryKey.StateFormListColumnShowPaid;
          break;
        case "Layout":
          key =RegistoryKey.StateFormListColumnShowLayoutName;
          break;
        case "Memo":
          key =RegistoryKey.StateFormListColumnShowMemo;
          break;
        default:
          return;
      }

      var service = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
      try
      {
        // Only Visible is stored as true; Hidden and Collapsed both store false.
        service.WriteBool(key, args.NewVisibility == System.Windows.Visibility.Visible);
      }
      catch (Exception ex)
      {
        Logger.Error(ex, "レジストリーが書き込めませんでした。");
      }
    }

    private void OnLoaded(EventToCommandArgs e)
    {
    }

    /// <summary>
    /// Lets the parent approve a cell edit before it is committed; a refused change keeps the cell
    /// from leaving edit mode.
    /// </summary>
    private void EditModeEnding(EventToCommandArgs e)
    {
      Infragistics.Windows.DataPresenter.Events.EditModeEndingEventArgs args = e.EventArgs as Infragistics.Windows.DataPresenter.Events.EditModeEndingEventArgs;
      
      // A forced ending returns at once without asking the parent.
      if (args.Force)
        return;

      // Each grid row's DataItem is a FormListItemViewModel; its Item is the form record handed to
      // the parent.
      var formItem = ((Common.FormListItemViewModel)args.Cell.Record.DataItem).Item;

      // "Memo" names the edited field for ModifyForm; a false result cancels the end of the edit.
      if (((DetailListViewModel)Parent).ModifyForm(formItem, "Memo") == false)
        args.Cancel = true;
    }

    /// <summary>
    /// Rebuilds the parent's selection from the whole collection on every change instead of
    /// applying the added and removed items carried in e.
    /// </summary>
    private void SelectedRecords_CollectionChanged(object d, NotifyCollectionChangedEventArgs e)
    {
        //選択行変更イベントで、入金入力と納品詳細への納品数入力で共用するコントロールに
        //渡すItemSourceを変更します。
        Obtato.Seikyu.BizLogic.PerformanceLogger.StartTime("選択行変更");
      DetailListViewModel parent = this.Parent as DetailListViewModel;

      var records = d as Infragistics.Windows.DataPresenter.SelectedRecordCollection;
      // Clearing first means the parent's list holds exactly the current selection, in the grid's
      // selection order.
      parent.SelectedItemCollection.Clear();
      foreach (var rd in records)
      {
        var recordData = (Infragistics.Windows.DataPresenter.DataRecord)rd;
        var itemData = (Common.FormListItemViewModel)recordData.DataItem;
        parent.SelectedItemCollection.Add(itemData);
     
      }

      // Called only after the list is complete, so the detail panel sees the full selection.
      parent.UpdateDetailPanel();

        // Closes the timing started under the same label at the top of the handler.
        Obtato.Seikyu.BizLogic.PerformanceLogger.EndTime("選択行変更");

    }

    /// <summary>
    /// Detaches from the current selection collection so later selection changes no longer reach
    /// this view model or its parent.
    /// </summary>
    protected override void OnDispose()
    {
      if (this.SelectedRecords != null)
        this.SelectedRecords.CollectionChanged -= _selectedRecords_CollectionChanged;

      base.OnDispose();
    }
  }
}
