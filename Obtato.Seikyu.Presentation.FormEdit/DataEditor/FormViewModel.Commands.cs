/*
 * Builds the form editor's editable state and commands, and implements print preview and saving
 * for the form view model. The constructor creates a ValueWrapper for every bound field, builds
 * the commands, ties the withholding-tax type to a row refresh and loads the autocomplete lists.
 * ShowPrintViewew and SaveForm both run ZipChangeCheck with a focus delegate first, and both stop
 * when Founder.CancelSave is set. SaveForm copies the screen into the FormBase model and queues
 * repository updates as ordered actions. It runs them in one DAO transaction and notifies other
 * screens through Mediator only if no DataAccessException occurred.
 */
namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Linq;

    using Unity;

    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.BizLogic.Undo;
    using Obtato.Seikyu.BizLogic.Data.DataSource;
    using Obtato.Seikyu.Model;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.FormEdit.Common;
    using Obtato.Seikyu.Presentation.FormEdit.Arguments;
    using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

    /// <summary>
    /// 入力編集データのViewModelです。
    /// </summary>
    public partial class FormViewModel : MainContentViewModel
    {
        /// <summary>
        /// 税率設定の標準値を取るためのものです。
        /// DIで自動で設定されます。
        /// </summary>
        [Unity.Dependency]
        public Obtato.Seikyu.BizLogic.Data.DataSourceUtlities.ITaxRateTypeUtility TaxRateTypeUtility { get; set; }

        /// <summary>
        /// 税情報を取得するのに使います。
        /// DIで自動で設定されます。
        /// </summary>
        [Unity.Dependency]
        public Obtato.Seikyu.BizLogic.Data.DataSourceUtlities.ITaxTypeUtility TaxTypeUtility { get; set; }
        
        /// <summary>
        /// 初期化
        /// </summary>
        public FormViewModel()
        {
            // Page view model collections are keyed by Guid and start empty.
            _pagesDictionary = new Dictionary<Guid, System.Collections.ObjectModel.ObservableCollection<Common.PageViewModel>>();

            _formItems = new System.Collections.ObjectModel.ObservableCollection<Common.FormItemRowDataViewModel>();
            // This flag starts true before any row type change has been handled.
            _isNotifiedItemRowTypeChanged = true;

            // The copy and cut lists start empty; RemoveCopyClipboard and RemoveCutClipboard are
            // called with null to clear them before the print preview.
            _copyFormItems = new List<Common.FormItemRowDataViewModel>();
            _cutFormItems = new List<Common.FormItemRowDataViewModel>();

            // Each bound header field gets its own wrapper here, so the wrappers exist before
            // InitializeCommandFunction builds commands that may read them.
            _formNo = new ValueWrapper<string>();
            _formDate = new ValueWrapper<DateTime?>();

            _abstract = new ValueWrapper<string>();

            _businessName = new ValueWrapper<string>();
            _ownZip = new ValueWrapper<string>();
            _ownAddress1 = new ValueWrapper<string>();
            _ownAddress2 = new ValueWrapper<string>();
            _ownTel = new ValueWrapper<string>();
            _ownFax = new ValueWrapper<string>();
            _salesPerson = new ValueWrapper<string>();
            _businessNumber = new ValueWrapper<string>();
            _businessNumberTitle = new ValueWrapper<string>();
            //銀行コード
            _bankName = new ValueWrapper<string>();
            _bankKana = new ValueWrapper<string>();
            _bankCode = new ValueWrapper<string>();
            //支店コード
            _branchName = new ValueWrapper<string>();
            _branchKana = new ValueWrapper<string>();
            _branchCode = new ValueWrapper<string>();
            //口座情報
            _accountType = new ValueWrapper<string>();
            _accountNumber = new ValueWrapper<string>();
            _accountName = new ValueWrapper<string>();
            _accountKana = new ValueWrapper<string>();

            _customerCode = new ValueWrapper<string>();
            _customerName = new ValueWrapper<string>();
            _customerZip = new ValueWrapper<string>();
            _customerAddress1 = new ValueWrapper<string>();
            _customerAddress2 = new ValueWrapper<string>();
            _customerTel = new ValueWrapper<string>();
            _customerFax = new ValueWrapper<string>();
            _customerPosition = new ValueWrapper<string>();
            _customerDepartment = new ValueWrapper<string>();
            _customerContactPerson = new ValueWrapper<string>();
            _customerTitle = new ValueWrapper<string>();

            // Amounts are nullable decimals, so a total can hold no value rather than zero.
            _total = new ValueWrapper<decimal?>();
            _consumptionTax = new ValueWrapper<decimal?>();
            _gensenZeigaku = new ValueWrapper<decimal?>();
            _totalWithoutTax = new ValueWrapper<decimal?>();
            _taxRate10Amount = new ValueWrapper<decimal?>();
            _taxRate8Amount = new ValueWrapper<decimal?>();
            _taxRate5Amount = new ValueWrapper<decimal?>();
            _taxRate0Amount = new ValueWrapper<decimal?>();
            _reduceTaxRate8Amount = new ValueWrapper<decimal?>();
            _consumptionTaxRate10Amount = new ValueWrapper<decimal?>();
            _consumptionTaxRate8Amount = new ValueWrapper<decimal?>();
            _consumptionTaxRate5Amount = new ValueWrapper<decimal?>();
            _consumptionReduceTaxRate8Amount = new ValueWrapper<decimal?>();
            _recieptPrice = new ValueWrapper<decimal?>();
            _recieptIncludedTax = new ValueWrapper<decimal?>();

            _prevTotal = new ValueWrapper<decimal?>();
            _paidMoney = new ValueWrapper<decimal?>();
            _carryOver = new ValueWrapper<decimal?>();
            _thisBuy = new ValueWrapper<decimal?>();
            _thisTotal = new ValueWrapper<decimal?>();

            _quoteSubject = new ValueWrapper<string>();
            _quoteDeliveryDueDate = new ValueWrapper<string>();
            _quoteDealProcess = new ValueWrapper<string>();
            _quoteDeliveryPlace = new ValueWrapper<string>();
            _quoteExpirationDate = new ValueWrapper<string>();

            // Tax counting, fraction rounding and withholding type are enum-valued settings;
            // GensenZeigakuType is subscribed to at the end of the constructor.
            _taxCounting = new ValueWrapper<TaxCounting>();
            _rounding = new ValueWrapper<FractionHandling>();
            _gensenZeigakuType = new ValueWrapper<GensenZeigakuType>();
            _fukkotokubetsuShotokuZei = new ValueWrapper<bool>();

            // Seals are held as a collection of collections of SalesPersonSealViewModel, one inner
            // collection per group.
            _sealList = new System.Collections.ObjectModel.ObservableCollection<System.Collections.ObjectModel.ObservableCollection<Common.UIComponents.SalesPersonSealViewModel>>();

            // The optional string, number and date fields start as empty collections.
            _optionalStrings = new System.Collections.ObjectModel.ObservableCollection<Arguments.ValueWrapper<string>>();
            _optionalNumbers = new System.Collections.ObjectModel.ObservableCollection<Arguments.ValueWrapper<decimal?>>();
            _optionalDates = new System.Collections.ObjectModel.ObservableCollection<Arguments.ValueWrapper<DateTime?>>();

            _taxDate = new ValueWrapper<DateTime?>();
            _useTaxDate = new ValueWrapper<bool>();

            // The tax rate type list starts empty.
            _taxRateTypeList = new List<TaxRateWithNameViewModel>();

            // Candidatesの属性を代入するとき使う
            _candidateEventArgs = ObservableHelper.CreateArgs<FormViewModel>(x => x.Candidates);

            // 各コマンド初期化
            this.InitializeCommandFunction();

            // The CommandManager is created only after the commands exist; SaveForm reads its
            // IsBegin to tell whether an undo/redo session is open.
            this.IManager = new CommandManager(this);

            // The lambda reads RefreshItemRowsCommand only when the event fires, so every change
            // of withholding type reruns RefreshItemRows through the command set up by
            // InitializeCommandFunction above.
            this.GensenZeigakuType.ValueChanged += (s, e) => RefreshItemRowsCommand.Execute(null);

            // Properties marked [Unity.Dependency] are filled only after the constructor returns,
            // so the constructor resolves IDaoManager from the container itself.
            IDaoManager manager = Obtato.Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            SetAutoCompletePanelList(manager);
        }

        /// <summary>
        /// コマンドを初期化します。
        /// </summary>
        private void InitializeCommandFunction()
        {
            // The preview can run only when there is at least one page; with PageCount 0 the
            // predicate returns false.
            this.ShowPrintViewewCommand = new PresentationCore.Commands.SimpleCommand<object, object>(x =>
            {

                bool result = PageCount > 0;
                return result;
            }, ShowPrintViewew);
            // Commands given one delegate pass only the action; the others pair a Can… predicate
            // with it.
            this.SaveFormDataAndOpenCommand = new PresentationCore.Commands.SimpleCommand<object, object>(SaveFormDataNewFormOpen);
            // Row commands are typed to take a FormItemRowDataViewModel as their parameter.
            this.NotifiedItemRowTypeChangedCommand = new PresentationCore.Commands.SimpleCommand<object, Common.FormItemRowDataViewModel>(NotifiedItemRowTypeChanged);
            this.AddCopyClipboardCommand = new PresentationCore.Commands.SimpleCommand<object, Common.FormItemRowDataViewModel>(AddCopyClipboard);
            this.RemoveCopyClipboardCommand = new PresentationCore.Commands.SimpleCommand<object, Common.FormItemRowDataViewModel>(CanRemoveCopyClipboard, RemoveCopyClipboard);
            this.AddCutClipboardCommand = new PresentationCore.Commands.SimpleCommand<object, Common.FormItemRowDataViewModel>(AddCutClipboard);
            this.RemoveCutClipboardCommand = new PresentationCore.Commands.SimpleCommand<object, Common.FormItemRowDataViewModel>(CanRemoveCutClipboard, RemoveCutClipboard);
            this.ResetClipboardCommand = new PresentationCore.Commands.SimpleCommand<object, object>(ResetClipboard);
            this.RemoveFormItemRowsCommand = new PresentationCore.Commands.SimpleCommand<object, Common.FormItemRowDataViewModel>(RemoveFormItemRows);
            this.PasteFormItemRowsCommand = new PresentationCore.Commands.SimpleCommand<object, Common.FormItemRowDataViewModel>(CanPasteRows, PasteFormItemRows);
            this.InsertFormItemRowsCommand = new PresentationCore.Commands.SimpleCommand<object, Common.FormItemRowDataViewModel>(CanInsertItemRows, InsertFormItemRows);
            this.InsertCopyItemRowsCommand = new PresentationCore.Commands.SimpleCommand<object, Common.FormItemRowDataViewModel>(CanInsertCopyItemRows, InsertCopyItemRows);
            this.InsertCutItemRowsCommand = new PresentationCore.Commands.SimpleCommand<object, Common.FormItemRowDataViewModel>(CanInsertCutItemRows, InsertCutItemRows);
            // Page navigation commands take a PageViewModel and have Can… predicates.
            this.MoveNextPageCommand = new PresentationCore.Commands.SimpleCommand<object, Common.PageViewModel>(CanMoveNextPage, MoveNextPage);
            this.MovePreviousPageCommand = new PresentationCore.Commands.SimpleCommand<object, Common.PageViewModel>(CanMovePreviousPage, MovePreviousPage);
            this.RefreshItemRowsCommand = new PresentationCore.Commands.SimpleCommand<object, object>(RefreshItemRows);
            this.ErrorMessageClickCommand = new PresentationCore.Commands.SimpleCommand<object, object>(
                x =>
                {
                    // Whether the error list is empty is read before the popup is hidden. Focus
                    // moves to the print view button only when PopupErrorList has no entries.
                    // SaveShowTaxWarning then receives the negation of DisableTaxWaring.
                    var sw = PopupErrorList.Any() == false;
                    this.IsDisplayErrorPopup = false;
                    if (sw)
                        this.IsPrintViewButtonFocus = true;
                    //ポップアップ非表示にチェックが入っていたら保存
                    SaveShowTaxWarning(!this.DisableTaxWaring);
                });
        }
        
        #region コマンド

        /// <summary>
        /// 印刷レイアウトを表示するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand ShowPrintViewewCommand { get; private set; }

        /// <summary>
        /// データを保存して、新規帳票を開くコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand SaveFormDataAndOpenCommand { get; private set; }

        /// <summary>
        /// 次のページを表示するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand MoveNextPageCommand { get; private set; }

        /// <summary>
        /// 前のページを表示するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand MovePreviousPageCommand { get; private set; }

        /// <summary>
        /// 通知種別が変更されたときの処理のコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand NotifiedItemRowTypeChangedCommand { get; private set; }

        /// <summary>
        /// コピー行に追加するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand AddCopyClipboardCommand { get; private set; }

        /// <summary>
        /// コピー行から削除するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand RemoveCopyClipboardCommand { get; private set; }

        /// <summary>
        /// 切取行に追加するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand AddCutClipboardCommand { get; private set; }

        /// <summary>
        /// 切取行から削除するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand RemoveCutClipboardCommand { get; private set; }

        /// <summary>
        /// クリップボードをリセットするコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand ResetClipboardCommand { get; private set; }

        /// <summary>
        /// 行を削除するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand RemoveFormItemRowsCommand { get; private set; }

        /// <summary>
        /// 行を貼り付けるコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand PasteFormItemRowsCommand { get; private set; }

        /// <summary>
        /// 行を挿入するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand InsertFormItemRowsCommand { get; private set; }

        /// <summary>
        /// 行をコピー挿入するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand InsertCopyItemRowsCommand { get; private set; }

        /// <summary>
        /// 行を切り取り挿入するコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand InsertCutItemRowsCommand { get; private set; }

        /// <summary>
        /// 行をリフレッシュするコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand RefreshItemRowsCommand { get; private set; }

        /// <summary>
        /// エラーメッセージをクリックしたときのコマンドです。
        /// </summary>
        public System.Windows.Input.ICommand ErrorMessageClickCommand { get; private set; }

        #endregion

        #region コマンドメソッドで使うデリゲート

        /// <summary>
        /// プリントビューボタンをフォーカスするデリゲートです。
        /// </summary>
        private void PrintViewButtonFocusSet()
        {
            // Passed to ZipChangeCheck as a ZipDelegate by ShowPrintViewew.
            IsPrintViewButtonFocus = true;
        }

        /// <summary>
        /// ファイル保存ボタンをフォーカスするデリゲートです。
        /// </summary>
        private void SaveFormButtonFocusSet()
        {
            // Passed to ZipChangeCheck as a ZipDelegate by SaveForm.
            IsSaveFormButtonFocus = true;
        }

        #endregion


        #region メソッド
        /// <summary>
        /// プリントビューを表示します。
        /// </summary>
        /// <param name="obj">使いません</param>
        private void ShowPrintViewew(object obj)
        {
            // The delegate tells ZipChangeCheck which button to focus; a true result abandons the
            // preview.
            ZipDelegate del = PrintViewButtonFocusSet;

            if (ZipChangeCheck(del))
            {
                return;
            }

            // Checked after ZipChangeCheck returns false, so a cancellation recorded on Founder
            // still stops the preview.
            if (Founder.CancelSave)
            {
                // 郵便番号チェックを行い，変更がキャンセルされたときは印刷ビュー表示をキャンセルする．
                return;
            }

            //印刷前に、プリンタドライバが登録されているかチェック
            if (PrintViewer.PreviewService.IsRegisterPrinterDriver() == false)
            {
                // Without a registered printer driver, a hand-icon message is shown and the method
                // returns before the clipboard is cleared or the preview runs.
                Obtato.Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Obtato.Seikyu.Presentation.Dialog.IDialogService>().Show(
                    Obtato.Seikyu.Presentation.Properties.Resources.Message004_M043,
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Hand
                );
                return;
            }

            //コピー・切取り情報はクリアしておく
            RemoveCopyClipboard(null);
            // Both clipboard lists are cleared, with a null argument, before the preview opens.
            RemoveCutClipboard(null);

            //MainConentViewModelで定義されており、印刷ボタンをクリックされた時も同じ処理
            Founder.AfterDisplayingPrintViewerCommand.Execute(null);
        }

        /// <summary>
        /// 帳票を保存します。
        /// </summary>
        /// <param name="obj">
        /// 実行タイミングが、Undo/Redoの[Undo/Redoに保存する]の場合、null。
        /// nullの場合は、Undo/Redoスタックに残って履歴を確定させ、DB更新は行わない
        /// </param>
        /// <returns>保存結果。成功の場合true</returns>
        private bool SaveForm(object obj)
        {
            // A null argument with no undo/redo session begun returns false at once, before any
            // check or write.
            if (IManager.IsBegin == false && obj == null)
            {
                return false;
            }

            // Only a FormBase model can be saved; any other model returns false with no message.
            FormBase form = this.Model as FormBase;
            if (form == null)
            {
                return false;
            }

            ZipDelegate del = SaveFormButtonFocusSet;

            // The same postal code check as the preview, but it focuses the save button instead.
            if (ZipChangeCheck(del))
            {
                return false;
            }

            if (Founder.CancelSave)
            {
                // 郵便番号チェックを行い、変更がキャンセルされたときは保存をキャンセルする．
                return false;
            }

            // チェック
            if (Total.Value >= 1000000000 || Total.Value <= -1000000000 ||
                ThisBuy.Value >= 1000000000 || ThisBuy.Value <= -1000000000)
            {
                // Reached when Total or ThisBuy is 1,000,000,000 or more in absolute value. For
                // example, 999,999,999 passes, while 1,000,000,000 or -1,000,000,000 stops the
                // save. A null value compares false under C# lifted operators, so it does not
                // trigger this message.
                Obtato.Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IDialogService>().Show(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M013, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            // Logged once the checks have passed and the save is going ahead.
            Logger.Info("保存して新規");

            // A name is asked for only for a new template; a null result returns false before the
            // model, the layout or any repository is touched.
            string templateName = null;
            if (Founder.DataSourceType == DataSourceType.Template)
            {
                if (Founder.IsNewForm)
                {
                    // 新規保存
                    templateName = GetNewTemplateName();
                    if (templateName == null)
                        return false;
                }
            }

            // Stays null except when an existing 帳票 is updated.
            FormBase beforeForm = null;

            // 保存用のアクションリスト
            // 上から順にコールされます
            var save = new List<Action<IDaoFactory>>();

            // Only DataAccessException is caught here; any other exception from the model copy,
            // the queued actions or the transaction leaves this method.
            try
            {
                // モデルに値をセット
                SaveFormModel(form);

                // レイアウトにコントーロールの状態を保存
                SaveFormLayout(Layout);
                // レイアウトに印刷倍率や印刷方向を保存
                SaveLayoutFormat(form);

                // モデルにレイアウトを登録
                form.Layout = Layout;
                // The form keeps the layout object as well as its ID and name.
                form.LayoutID = Layout.ID;
                form.LayoutName = Layout.LayoutName;

                // The previous version is read from storage now, while the queued actions have not
                // yet run, so the history update receives the stored state from before this save.
                if (Founder.DataSourceType == DataSourceType.帳票 &&
                    Founder.IsNewForm == false)
                {
                    // 更新の場合は帳票履歴データをリストアップ
                    beforeForm = GetFormData(form.ID);
                    // Queues history actions built from the earlier form; they run ahead of the
                    // actions added later.
                    this.UpdateFormHistoryRepository(beforeForm, save);
                }

                if (Founder.DataSourceType == DataSourceType.帳票)
                {
                    // 帳票のみ顧客・自社情報・計算・ヘッダ・フッタに保持するため顧客情報を保存
                    this.UpdateRecentlyCreatedFormRepository(save);
                }

                // 最終保存
                this.UpdateStaticsRepository(save);

                if (Founder.DataSourceType == DataSourceType.帳票)
                {
                    // Settings are queued only for 帳票, after the statistics update.
                    this.UpdateSettingRepository(save);
                }

                // 担当者印
                this.UpdateSalesPersonSealRepository(save);

                // Customers are written only when customer auto-save is on; products follow the
                // same rule below.
                if (Founder.CustomerAutoSave)
                {
                    // 顧客
                    UpdateCustomerRepository(save);
                }

                if (Founder.ProductAutoSave)
                {
                    // 商品
                    UpdateProductRepository(save);
                }

                // リスト
                UpdateListRepository(save);


                // Both branches queue the template update; a new template first receives the name
                // chosen earlier as its FormName.
                if (Founder.DataSourceType == DataSourceType.Template)
                {
                    if (Founder.IsNewForm)
                    {
                        form.FormName = templateName;
                        UpdateFormTemplateRepository(save);
                    }
                    else
                    {
                        UpdateFormTemplateRepository(save);
                    }
                }

                if (Founder.DataSourceType == DataSourceType.帳票)
                {
                    UpdateFormRepository(save);
                }
                // All queued actions run in insertion order inside a single Transaction call, each
                // receiving the same factory.
                var daoManager = Obtato.Seikyu.BizLogic.DI.UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                daoManager.Transaction(factory =>
                {
                    save.ForEach(action =>
                    {
                        action(factory);
                    });
                });
            }
            catch (DataAccessException)
            {
                // Returning here skips the jump list refresh and all Mediator notifications.
                return false;
            }

            // 呼び出し先で履歴を更新
            if (Founder.DataSourceType == DataSourceType.帳票)
            {
                // The jump list is refreshed only for 帳票 data.
                RefreshJumpList();
            }

            // 既存帳票画面に新規保存データを登録
            if (Founder.DataSourceType == DataSourceType.帳票)
            {
                if (Founder.IsNewForm)
                {
                    // A new form is sent as a whole FormBase, while an update below sends only its
                    // ID. The receivers must use the same message string.
                    Obtato.Seikyu.Presentation.Dialog.Mediator.Instance.NotifyColleagues<List<FormBase>>("AddFormMessge",
                    new List<FormBase>() { form });
                }
                else
                {
                    Obtato.Seikyu.Presentation.Dialog.Mediator.Instance.NotifyColleagues<List<Guid>>("ChangeFormMessge",
                    new List<Guid>() { form.ID });
                }
            }
            else if (Founder.DataSourceType == DataSourceType.Template)
            {
                // Template saves send a refresh message with no payload.
                Obtato.Seikyu.Presentation.Dialog.Mediator.Instance.NotifyColleagues<object>("RefreshFormTemplateMessage", null);
            }

            //帳票イメージ登録促進パネル ダウンロード済みかの情報が再取得できるようにする
            Obtato.Seikyu.Presentation.Dialog.Mediator.Instance.NotifyColleagues<object>("RefreshProductMessage", null);


            // True is returned only after the transaction finished without a DataAccessException
            // and the notifications were sent.
            return true;
        }
        #endregion
    }
}
