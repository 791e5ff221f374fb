/*
 * Backs the form template list tab. It loads template summaries from the data layer into
 * FormTemplateList, and builds the set of hidden grid columns from saved registry flags. Its
 * commands delete or rename templates, open a template for editing, start a new template, or
 * create a form from a template; opening an editor passes an IFormEdit workspace to the main
 * window through an InsertWorkspaceMessage. Data access objects and services are resolved from the
 * Unity container each time they are used. Instances stay in step through named Mediator messages
 * for adds, removals and refreshes. When a template is added or another sender triggers a refresh,
 * IsReSort is pulsed so the grid can sort again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

using Unity;

using Infragistics.Windows.DataPresenter;
using Infragistics.Windows.DataPresenter.Commands;
using Infragistics.Windows.DataPresenter.Events;

using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;

using Obtato.Seikyu.Converter;

using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;

using Obtato.Seikyu.Presentation;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.MainWindow;
using Obtato.Seikyu.Presentation.MainWindow.Arguments;
using Obtato.Seikyu.Presentation.ViewModels;

using Obtato.Seikyu.PresentationCore;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.PresentationCore.Controls;
using Obtato.Seikyu.PresentationCore.Dialog;
using Obtato.Seikyu.PresentationCore.ViewModels;
using Obtato.Seikyu.PresentationCore.ViewModels.FormEdit;

namespace Obtato.Seikyu.Presentation.FormTemplate
{
    /// <summary>
    /// 帳票テンプレート一覧の ViewModel。
    /// </summary>
    public class FormTemplateListViewModel
        : WorkspaceViewModelBase
    {
        /// <summary>
        /// Bound by the grid; it is null until OnLoaded runs, and the message handlers skip their
        /// work while it is null.
        /// </summary>
        private ObservableCollection<FormTemplateViewModel> _formTemplateList;
        /// <summary>
        /// Each change-args instance is built once per class from a property expression and reused
        /// on every notification of that property.
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs _formTemplateListChangeArgs =
            ObservableHelper.CreateArgs<FormTemplateListViewModel>(x => x.FormTemplateList);
        /// <summary>
        /// The grid's current selection; commands read each record's DataItem as a
        /// FormTemplateViewModel.
        /// </summary>
        private SelectedRecordCollection _selectedRecords;
        private static readonly System.ComponentModel.PropertyChangedEventArgs _selectedRecordsChangeArgs =
            ObservableHelper.CreateArgs<FormTemplateListViewModel>(x => x.SelectedRecords);
        /// <summary>
        /// Comma-separated names of the grid fields to hide, built by InitializeHiddenColumns.
        /// </summary>
        private string _hiddenFields;
        private static readonly System.ComponentModel.PropertyChangedEventArgs _hiddenFieldsChangeArgs =
            ObservableHelper.CreateArgs<FormTemplateListViewModel>(x => x.HiddenFields);
        private bool _isEditing;
        private static readonly System.ComponentModel.PropertyChangedEventArgs _isEditingChangeArgs =
            ObservableHelper.CreateArgs<FormTemplateListViewModel>(x => x.IsEditing);
        /// <summary>
        /// A one-shot sort signal rather than lasting state; see the IsReSort setter.
        /// </summary>
        private bool _isReSort;
        private static readonly System.ComponentModel.PropertyChangedEventArgs _isReSortChangedEventArgs =
            ObservableHelper.CreateArgs<FormTemplateListViewModel>(x => x.IsReSort);

        public FormTemplateListViewModel()
        {
            // DisplayName, DisplayIconUri and Topic describe this workspace to the hosting window.
            DisplayName   = "帳票テンプレート";
            DisplayIconUri = new Uri("/Resources/Images/TabIcon/ContentsViewFormTemplateList.ico", UriKind.RelativeOrAbsolute);
            Topic = HelpTopic.Template;
            InitializeCommandFunction();
            // Message names are plain strings, so they must match exactly the names used with
            // NotifyColleagues here and in other senders.
            Mediator.Instance.RegisterHandler<FormBase>("AddFormTemplateMessage", AddFormTemplateViewModel);
            Mediator.Instance.RegisterHandler<List<FormTemplateViewModel>>("RemoveFormTemplateMessage", RemoveFormTemplateViewModel);
            Mediator.Instance.RegisterHandler<object>("RefreshFormTemplateMessage", RefreshFormTemplate);
        }

        private void InitializeCommandFunction()
        {
            // Wraps each handler in SimpleCommand so view events and buttons can bind to them;
            // BeginEditCommand only raises IsEditing.
            LoadedCommand = new SimpleCommand<object, EventToCommandArgs>(x => { OnLoaded(x); });
            FieldVisibilityChangedCommand = new SimpleCommand<object, EventToCommandArgs>(x => { FieldVisibilityChanged(x); });
            EditModeEndingCommand = new SimpleCommand<object, EventToCommandArgs>(x => { EditModeEnding(x); });
            BeginEditCommand = new SimpleCommand<object, object>(x => { IsEditing = true; });

            RemoveFormTemplateCommand = new SimpleCommand<object, object>(x =>
            {
                try
                {
                    // With nothing selected, the command returns before any confirmation is shown.
                    if (SelectedRecords == null || SelectedRecords.Count < 1)
                    {
                        return;
                    }

                    var dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();
                    // Deletion only goes ahead when the user answers Yes to the confirmation
                    // dialog.
                    if (dialogService.ShowG901("帳票テンプレート") == MessageBoxResult.Yes)
                    {
                        var list = new List<FormTemplateViewModel>();
                        foreach (Record record in SelectedRecords)
                        {
                            // Each selected grid record is unwrapped to the view model bound to
                            // that row.
                            list.Add((FormTemplateViewModel)((DataRecord)record).DataItem);
                        }
                        // The removal message is sent only after the database delete succeeds, so
                        // lists do not drop rows that are still stored.
                        if (RemoveFormTemplateList(list))
                        {
                            Mediator.Instance.NotifyColleagues("RemoveFormTemplateMessage", list);
                        }
                    }
                }
                catch (DataAccessException)
                {
                }
            });

            CreateFormCommand = new SimpleCommand<object, object>(x =>
            {
                try
                {
                    // Creating a form needs exactly one selected template; zero or several
                    // selected rows make this a no-op.
                    if (SelectedRecords == null || SelectedRecords.Count != 1)
                    {
                        return;
                    }

                    var info = ((FormTemplateViewModel)((DataRecord)SelectedRecords[0]).DataItem).Model;
                    var template = FormBaseUtility.GetFormTemplate(info.ID);
                    // The template loaded by ID is deep-copied and given a fresh ID, so the new
                    // form gets its own identity and edits to it leave the stored template
                    // unchanged.
                    var form = DeepCopyHelper.DeepCopy<FormBase>(template);
                    form.ID = Guid.NewGuid();
                    // Only delivery-invoice and detailed forms receive the business number from
                    // the company settings; other form types keep the template's value.
                    if (form.FormType == FormType.DeliveryInvoice || form.FormType == FormType.Detailed)
                    {
                        var company = GetCompanyInfo();
                        form.BusinessNumber = company.BusinessNumber;
                    }

                    var formEdit = UnitySingleton.Instance.Container.Resolve<IFormEdit>();
                    // DataSourceType.Template tells the editor which kind of source the new form
                    // was built from.
                    formEdit.InitializeCreateForm(form, DataSourceType.Template);
                    Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(this, formEdit));
                }
                catch (DataAccessException)
                {
                }
            });

            CreateFormTemplateCommand = new SimpleCommand<object, string>(x =>
            {
                try
                {
                    // The command parameter is a FormType name as a string, for example from a
                    // menu item, and is parsed into the enum.
                    var formType = EnumHelper.Parse<FormType>(x);
                    var form = Obtato.Seikyu.Model.Helpers.FormTypeHelper.CreateIForm(formType, Guid.NewGuid());
                    // The new template starts with that type's standard layout, and the layout's
                    // ID and name are copied onto the form so they match.
                    form.Layout = Dialog.FormTypeHelper.GetStandardLayout(formType, null);
                    form.LayoutID = form.Layout.ID;
                    form.LayoutName = form.Layout.LayoutName;

                    // The issuer's name, address and contact fields are filled in from the company
                    // settings, and the bank fields below from the account settings.
                    var company = GetCompanyInfo();
                    form.BusinessName = company.BusinessName;
                    form.OwnAddress1 = company.Address1;
                    form.OwnAddress2 = company.Address2;
                    form.OwnFax = company.Fax;
                    form.OwnTel = company.Tel;
                    form.OwnZip = company.Zip;
                    // As in CreateFormCommand, the business number is copied only for
                    // delivery-invoice and detailed forms.
                    if (form.FormType == FormType.DeliveryInvoice || form.FormType == FormType.Detailed)
                    {
                        form.BusinessNumber = company.BusinessNumber;
                    }

                    var account = GetAccountInfo();
                    form.BankName = account.BankName;
                    form.BankKana = account.BankKana;
                    form.BankCode = account.BankCode;
                    form.BranchName = account.BranchName;
                    form.BranchKana = account.BranchKana;
                    form.BranchCode = account.BranchCode;
                    form.AccountType = account.AccountType;
                    form.AccountNumber = account.AccountNumber;
                    form.AccountName = account.AccountName;
                    form.AccountKana = account.AccountKana;

                    var formEdit = UnitySingleton.Instance.Container.Resolve<IFormEdit>();
                    // The editor opens in create-template mode, and the new workspace is handed to
                    // the main window.
                    formEdit.InitializeCreateFormTemplate(form, null);
                    Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(this, formEdit));
                }
                catch (DataAccessException)
                {
                }
            });

            EditFormTemplateCommand = new SimpleCommand<object, object>(x =>
            {
                try
                {
                    // Editing needs exactly one selected template.
                    if (SelectedRecords == null || SelectedRecords.Count != 1)
                    {
                        return;
                    }

                    var info = ((FormTemplateViewModel)((DataRecord)SelectedRecords[0]).DataItem).Model;
                    var template = FormBaseUtility.GetFormTemplate(info.ID);
                    var formEdit = UnitySingleton.Instance.Container.Resolve<IFormEdit>();
                    // The full stored template is passed to the editor, not the summary row model.
                    formEdit.InitializeEditFormTemplate(template, DataSourceType.Template);
                    Mediator.Instance.NotifyColleagues("InsertWorkspaceMessage", new InsertWorkspaceArgs(this, formEdit));
                }
                catch (DataAccessException)
                {
                }
            });
        }

        #region コマンド
        public ICommand LoadedCommand { get; private set; }
        public ICommand FieldVisibilityChangedCommand { get; private set; }
        public ICommand EditModeEndingCommand { get; private set; }
        public ICommand BeginEditCommand { get; private set; }
        public ICommand RemoveFormTemplateCommand { get; private set; }
        public ICommand CreateFormCommand { get; private set; }
        public ICommand CreateFormTemplateCommand { get; private set; }
        public ICommand EditFormTemplateCommand { get; private set; }
        #endregion

        #region プロパティ
        public ObservableCollection<FormTemplateViewModel> FormTemplateList
        {
            get 
            {
                return _formTemplateList; 
            }
            set
            {
                if (_formTemplateList != value)
                {
                    _formTemplateList = value;
                    NotifyPropertyChanged(_formTemplateListChangeArgs);
                }
            }
        }
        public SelectedRecordCollection SelectedRecords
        {
            get 
            {
                return _selectedRecords; 
            }
            set 
            {
                if (_selectedRecords != value)
                {
                    _selectedRecords = value;
                    NotifyPropertyChanged(_selectedRecordsChangeArgs);
                }
            }
        }
        public string HiddenFields
        {
            get 
            {
                return _hiddenFields; 
            }
            set 
            {
                if (_hiddenFields != value)
                {
                    _hiddenFields = value;
                    NotifyPropertyChanged(_hiddenFieldsChangeArgs);
                }
            }
        }
        public bool IsEditing
        {
            get
            {
                return _isEditing;
            }
            set
            {
                if (_isEditing != value)
                {
                    _isEditing = value;
                    NotifyPropertyChanged(_isEditingChangeArgs);
                }
            }
        }
        public bool IsReSort
        {
            get
            {
                return _isReSort;
            }
            set
            {
                // With no equality check, each set raises PropertyChanged. Listeners see true
                // while the event runs, and then the field returns to false. Setting true twice
                // therefore signals twice, and a later read always gives false.
                _isReSort = value;
                NotifyPropertyChanged(_isReSortChangedEventArgs);
                _isReSort = false;
            }
        }

        /// <summary>
        /// 帳票テンプレートを操作する処理を持つオブジェクト。
        /// </summary>
        [Dependency()]
        public IFormBaseUtility FormBaseUtility { get; set; }
        #endregion

        #region コマンド メソッド
        void OnLoaded(EventToCommandArgs args)
        {
            // Loaded can fire again, for example when the tab is shown again; once IsLoaded is
            // true the list is not rebuilt.
            if (IsLoaded)
            {
                return;
            }

            Logger.Info("帳票テンプレート一覧の表示");

            // The list and the hidden columns are built before OnWindowLoaded is called.
            InitializeFormTemplateList();
            InitializeHiddenColumns();

            OnWindowLoaded();
        }

        void FieldVisibilityChanged(EventToCommandArgs args)
        {
            Logger.Info("帳票テンプレート一覧の列の表示切り替え");

            // Only the six columns named below are stored; changes to any other field return
            // without writing to the registry.
            var fieldArgs = args.EventArgs as FieldVisibilityChangedEventArgs;

            var registoryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();
            RegistoryKey key;
            switch (fieldArgs.Field.Name)
            {
                case "CustomerName":
                    key = RegistoryKey.StateFormTemplateColumnShowCustomerName;
                    break;
                case "CustomerContactPerson":
                    key = RegistoryKey.StateFormTemplateColumnShowContactPerson;
                    break;
                case "FormType":
                    key = RegistoryKey.StateFormTemplateColumnShowFormType;
                    break;
                case "ViewAmount":
                    key = RegistoryKey.StateFormTemplateColumnShowTotal;
                    break;
                case "DateCreated":
                    key = RegistoryKey.StateFormTemplateColumnShowDateCreated;
                    break;
                case "DateUpdated":
                    key = RegistoryKey.StateFormTemplateColumnShowDateUpdated;
                    break;
                default:
                    return;
            }
            // Stores true when the column becomes visible and false otherwise.
            // InitializeHiddenColumns reads the same keys at the next load.
            registoryService.TryWriteBool(key, fieldArgs.NewVisibility == Visibility.Visible);
        }

        void EditModeEnding(EventToCommandArgs args)
        {
            Logger.Info("テンプレート名の編集");

            try
            {
                // The row's FormTemplateViewModel keeps the earlier name in BackFormName. If the
                // edited name equals it, nothing is written and no refresh is sent.
                var editArgs = args.EventArgs as EditModeEventArgs;
                var template = editArgs.Cell.Record.DataItem as FormTemplateViewModel;
                if (template.BackFormName == template.Model.FormName)
                {
                    return;
                }

                template.Model.DateUpdated = DateTime.Now;
                var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                var dao = daoManager.GetDao<IFormTemplateDao>();
                // Loads the stored template with the same ID and updates only its name and update
                // time. First throws if no row matches.
                var info = (from m in dao.GetQuery() where m.ID == template.Model.ID select m).AsEnumerable().Take(1).First();
                info.FormName = template.Model.FormName;
                info.DateUpdated = template.Model.DateUpdated;
                dao.Update(info);

                // Passes itself as the argument, so RefreshFormTemplate in this instance returns
                // early and other lists reload.
                Mediator.Instance.NotifyColleagues("RefreshFormTemplateMessage", this);
            }
            catch (DataAccessException)
            {
                // On a data-access failure the grid's edit is cancelled instead of keeping a name
                // that was not saved.
                var eventArgs = args.EventArgs as EditModeEndingEventArgs;
                eventArgs.Cancel = true;
            }
        }
        #endregion

        #region メッセージ受信
        void AddFormTemplateViewModel(FormBase form)
        {
            // A list that has not been loaded yet ignores the message; it will load the new
            // template when OnLoaded runs.
            if (FormTemplateList == null)
            {
                return;
            }

            var context = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var dao = context.GetDao<IFormTemplateInfoDao>();
            // The summary record for the new form is read by its ID and wrapped in a
            // container-resolved view model. First expects the record to exist.
            var info = (from f in dao.GetQuery() where f.ID == form.ID select f).AsEnumerable().Take(1).First();

            var viewModel = UnitySingleton.Instance.Container.Resolve<FormTemplateViewModel>();
            viewModel.Model = info;
            FormTemplateList.Add(viewModel);

            // Pulses IsReSort so the grid can re-sort after the append.
            IsReSort = true;
        }

        void RemoveFormTemplateViewModel(List<FormTemplateViewModel> list)
        {
            if (FormTemplateList == null)
            {
                return;
            }

            foreach (var form in list)
            {
                // Matches on Model.ID rather than by reference, because the sender's view models
                // may be different instances.
                var removeList = from p in FormTemplateList where p.Model.ID == form.Model.ID select p;
                // The lazy query reads FormTemplateList, so ToList copies the matches before
                // removal; removing while the query enumerates would throw.
                foreach (var item in removeList.ToList())
                {
                    FormTemplateList.Remove(item);
                }
            }
        }

        void RefreshFormTemplate(object args)
        {
            // Skips the refresh this instance sent itself, because its rows already show the
            // change.
            if (args == this)
            {
                return;
            }

            InitializeFormTemplateList();

            IsReSort = true;
        }

        #endregion

        #region 初級化
        private void InitializeFormTemplateList()
        {
            // A new collection is assigned before querying. If a DataAccessException is thrown,
            // the list shows only the rows added before the failure, which is empty if the query
            // failed, and never the old rows.
            FormTemplateList = new ObservableCollection<FormTemplateViewModel>();

            try
            {
                var daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                var dao = daoManager.GetDao<IFormTemplateInfoDao>();
                var list = dao.GetQuery().ToList();
                foreach (var info in list)
                {
                    var viewModel = UnitySingleton.Instance.Container.Resolve<FormTemplateViewModel>();
                    viewModel.Model = info;
                    FormTemplateList.Add(viewModel);
                }
            }
            catch(DataAccessException)
            {
            }
           
        }

        private void InitializeHiddenColumns()
        {
            // Each of the six registry flags is read in turn; a column whose flag reads false is
            // added to the hidden list.
            bool state;
            var list = new List<string>();

            var registoryService = UnitySingleton.Instance.Container.Resolve<IRegistoryService>();

            registoryService.TryReadBool(RegistoryKey.StateFormTemplateColumnShowCustomerName, out state);
            if (!state)
            {
                list.Add("CustomerName");
            }

            registoryService.TryReadBool(RegistoryKey.StateFormTemplateColumnShowContactPerson, out state);
            if (!state)
            {
                list.Add("CustomerContactPerson");
            }

            registoryService.TryReadBool(RegistoryKey.StateFormTemplateColumnShowFormType, out state);
            if (!state)
            {
                list.Add("FormType");
            }

            registoryService.TryReadBool(RegistoryKey.StateFormTemplateColumnShowTotal, out state);
            if (!state)
            {
                list.Add("ViewAmount");
            }

            registoryService.TryReadBool(RegistoryKey.StateFormTemplateColumnShowDateCreated, out state);
            if (!state)
            {
                list.Add("DateCreated");
            }
             
            registoryService.TryReadBool(RegistoryKey.StateFormTemplateColumnShowDateUpdated, out state);
            if (!state)
            {
                list.Add("DateUpdated");
            }

            // Each name is appended with a leading comma, and then the first comma is removed. For
            // example, hiding FormType and DateCreated gives ",FormType,DateCreated" and then
            // "FormType,DateCreated"; with nothing hidden the result is an empty string.
            var builder = new System.Text.StringBuilder();
            foreach (string fieldName in list)
            {
                builder.Append("," + fieldName);
            }
            if (builder.Length > 0)
            {
                builder.Remove(0, 1);
            }
            HiddenFields = builder.ToString();
        }

        #endregion

        #region データ操作
        private bool RemoveFormTemplateList(IEnumerable<FormTemplateViewModel> list)
        {
            Logger.Info("帳票テンプレート一覧のデータの削除");

            try
            {
                var context = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                // All deletions run inside one transaction through the factory it supplies, so the
                // delete of each selected template shares the same unit of work.
                context.Transaction((factory) =>
                                    {
                                        var dao = factory.GetDao<IFormTemplateDao>();
                                        foreach (var form in list)
                                        {
                                            // Each template is reloaded by ID through the
                                            // transaction's own DAO before FormBaseUtility deletes
                                            // it with that factory.
                                            var model = (from m in dao.GetQuery() where m.ID == form.Model.ID select m).AsEnumerable().
                                                Take(1).First();
                                            FormBaseUtility.DeleteFormTemplate(model, factory);
                                        }
                                    }
                                  );
                // Returns true only when the whole transaction completes without a
                // DataAccessException; the caller then broadcasts the removal.
                return true;
            }
            catch(DataAccessException)
            {
                return false;
            }
        }

        UserInfo GetCompanyInfo()
        {
            var context = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var dao = context.GetDao<ISettingDao>();
            // Uses the first settings row; at least one row must exist, or First throws.
            var setting = dao.GetQuery().AsEnumerable().Take(1).First();
            return setting.UserInfo;
        }

        AccountInfo GetAccountInfo()
        {
            var context = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            var dao = context.GetDao<ISettingDao>();
            // Reads the same first settings row as GetCompanyInfo, but returns its bank account
            // details.
            var setting = dao.GetQuery().AsEnumerable().Take(1).First();
            return setting.AccountInfo;
        }

        #endregion
    }
}
