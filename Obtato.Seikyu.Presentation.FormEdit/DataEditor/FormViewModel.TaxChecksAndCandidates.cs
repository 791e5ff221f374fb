/*
 * Carries hidden fields over from the stored record, warns about tax settings, drives the
 * autocomplete candidate panels and fills the per-tax-rate totals for one form. Checks show or
 * close an error popup keyed by a Common.PopupErrorType value through DisplayErrorPopup and
 * CloseErrorPopup, so each check can clear only its own warning. The candidate lists are built
 * once by SetAutoCompletePanelList, and InitializeCandidate puts one of them into Candidates and
 * remembers the row in _targetVm. UpdateCandidate then filters that list, and
 * Up/DownCandidateSelection move its selection. SetInputCandidate writes the chosen entry back
 * into the form or the row. SetSummaryPerTaxRate runs a chain of guards, the last of which is the
 * rounding check with its popup, before it writes the per-rate amount fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Action = System.Action;
using EventHandler = System.EventHandler;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    /// <summary>
    /// 帳票に関係するビューモデルクラスです。
    /// </summary>
    public partial class FormViewModel : MainContentViewModel
    {
        /// <summary>
        /// 画面に表示しない項目の値を、保存済みのデータから引き継ぎます。
        /// </summary>
        /// <param name="form"></param>
        private void SaveHiddenData(FormBase form)
        {
            // The DAO manager is resolved from the Unity container on every call instead of being
            // kept in a field.
            var daoMgr = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            // Which store fills savedForm depends on Founder.DataSourceType: the template store
            // for Template, the form store for 帳票.
            FormBase savedForm = null;

            if (Founder.DataSourceType == DataSourceType.Template)
            {
                var templateDao = daoMgr.GetDao<IFormTemplateDao>();
                // AsEnumerable means Take(1) and FirstOrDefault run over the enumerated query
                // results, after the ID filter has been applied in the query.
                savedForm = templateDao.GetQuery().Where(x => x.ID == form.ID).AsEnumerable().Take(1).FirstOrDefault();
                // When no stored template has this ID, the form keeps its own values and nothing
                // is copied.
                if (savedForm == null)
                {
                    return;
                }
            }

            if (Founder.DataSourceType == DataSourceType.帳票)
            {
                var formDao = daoMgr.GetDao<IFormDao>();
                // The lookup goes into a local first, so savedForm is only replaced once a
                // matching stored form has been found.
                var storedForm = formDao.GetQuery().Where(x => x.ID == form.ID).AsEnumerable().Take(1).FirstOrDefault();
                if (storedForm == null)
                {
                    return;
                }
                savedForm = storedForm;
            }

            // These fields are taken from the stored record and overwrite whatever the form holds,
            // so values edited elsewhere survive a save from this screen.
            form.Printed = savedForm.Printed;
            form.Memo = savedForm.Memo;
            form.SystemMemo = savedForm.SystemMemo;

            // Paid is copied only when both the form and the stored record are billing forms; for
            // any other pairing the as-casts give null and the copy is skipped.
            var billingForm = form as FormBillingBase;
            var savedBillingForm = savedForm as FormBillingBase;
            if (savedBillingForm != null && billingForm != null)
            {
                billingForm.Paid = savedBillingForm.Paid;
            }
        }

        /// <summary>
        /// 復興特別所得税を印刷するかチェックします。
        /// </summary>
        /// <param name="formDate"></param>
        /// <param name="fukkoTokubetsuShotokuZei"></param>
        private void PopupFukkoTokubetsuShotokuZei(DateTime? formDate, bool fukkoTokubetsuShotokuZei)
        {
            // There are four cases. Inside the term with the flag off shows the popup with "なし",
            // and outside the term with the flag on shows it with "あり". The other two cases close
            // it, so the warning appears only while the flag disagrees with the date.
            if (this.IsFukkoTokubetsuShotokuZeiTerm(formDate))
            {
                if (!fukkoTokubetsuShotokuZei)
                {
                    this.DisplayErrorPopup(
                        Common.PopupErrorType.FukkoTokubetuZei,
                        string.Format(Properties.Resources.Message004_M037, "なし"));
                }
                else
                {
                    this.CloseErrorPopup(Common.PopupErrorType.FukkoTokubetuZei);
                }
            }
            else
            {
                if (fukkoTokubetsuShotokuZei)
                {
                    this.DisplayErrorPopup(
                        Common.PopupErrorType.FukkoTokubetuZei,
                        string.Format(Properties.Resources.Message004_M037, "あり"));
                }
                else
                {
                    this.CloseErrorPopup(Common.PopupErrorType.FukkoTokubetuZei);
                }
            }
        }

        /// <summary>
        /// 復興特別所得税を印刷する等の施策が有効な期間なのかを判定します。
        /// </summary>
        /// <returns></returns>
        private bool IsFukkoTokubetsuShotokuZeiTerm(DateTime? formDate)
        {
            // A form without a date is treated as outside the term, so turning the flag on for an
            // undated form raises the popup.
            if (formDate == null)
            {
                return false;
            }

            // The range is half-open, from the start date up to the day after the end date,
            // exclusive. When the end date has no time part, any time on the end day still passes:
            // an end of day D at midnight gives an upper bound of D+1 at midnight.
            return formDate.Value.CompareTo(FukkoTokubetsuShotokuZeiStartDate) >= 0
                && formDate.Value.CompareTo(FukkoTokubetsuShotokuZeiEndDate.AddDays(1)) < 0;
        }

        /// <summary>
        /// 復興特別所得税の適用の有無に応じて、摘要の文言を設定します。
        /// </summary>
        /// <param name="newFukkoTokubetsuShotokuZei"></param>
        private void SetAbstractText(bool newFukkoTokubetsuShotokuZei)
        {
            // The abstract text is only managed while the GensenZeigaku controls are visible;
            // otherwise the abstract is left untouched.
            if (!this.IsGensenzeiControlVisible())
            {
                return;
            }

            // The stock text is written only into an empty abstract, and it is removed only when
            // the abstract still equals it exactly. Text the user has typed or edited is never
            // overwritten or cleared.
            if (newFukkoTokubetsuShotokuZei && string.IsNullOrEmpty(this.Abstract.Value))
            {
                this.Abstract.Value = Properties.Resources.Message004_M038;
            }
            else if (!newFukkoTokubetsuShotokuZei
                && Properties.Resources.Message004_M038.Equals(this.Abstract.Value))
            {
                this.Abstract.Value = string.Empty;
            }
        }

        /// <summary>
        /// <see cref="FormViewModel"/> の初期化時に、復興特別所得税の適用の有無を算出します。
        /// </summary>
        /// <param name="gensenZeigakuType"></param>
        /// <param name="formDate"></param>
        private void InitializeFukkoTokubetsuShotokuZei(GensenZeigakuType gensenZeigakuType, DateTime? formDate)
        {
            // The flag starts true only when the type is Calc and the form date falls inside the
            // term; a null date or any other type gives false.
            this.FukkotokubetsuShotokuZei.Value =
                gensenZeigakuType.Equals(Obtato.Seikyu.Model.GensenZeigakuType.Calc) && this.IsFukkoTokubetsuShotokuZeiTerm(formDate);
        }

        /// <summary>
        /// 正しい軽減税率が設定されているかチェックし、不正な設定がある場合はエラーポップアップを表示します。
        /// </summary>
        private void CheckTaxRate()
        {
            // 税率チェック中断の場合は処理しない。
            if (this._suspendTaxCheck) return;

            // isError collects the warning state across all checked rows, so one warning row is
            // enough to show the popup.
            var isError = false;
            // With DisableTaxWaring off, every product row is rechecked. With it on, only product
            // rows already marked IsTaxWarning are rechecked, so rows without a warning keep their
            // current official rate.
            var items = !this.DisableTaxWaring
                ? this.FormItems.Where(x => x.ItemType.Equals(ItemType.Product))
                : this.FormItems.Where(x => x.ItemType.Equals(ItemType.Product) && x.IsTaxWarning);
            try
            {
                foreach (var item in items)
                {
                    // The row's tax rate type is first turned into its rate type ID. The default
                    // type for that ID at TaxBaseDate then becomes the row's official type, and
                    // IsTaxWarning is read only after this assignment.
                    System.Guid taxRateTypeID =
                            TaxRateTypeUtility.GetTaxRateTypeID(item.TaxRateTypeID.Value);
                    item.OfficialTaxRateType =
                        TaxRateTypeUtility.GetDefaultTaxRateType(TaxBaseDate, taxRateTypeID, false).ID;
                    // Once isError is true it stays true, but the assignment above still runs for
                    // every remaining row.
                    isError = isError || item.IsTaxWarning;
                }

                // エラーが発生している場合はエラーポップアップを表示する。
                if (isError)
                {
                    // The popup is shown or closed only after every row has been processed. When a
                    // DataAccessException stops the loop, the popup state from the previous check
                    // stays as it was.
                    this.DisplayErrorPopup(Common.PopupErrorType.Shouhizei, Properties.Resources.Message004_M044);
                }
                else
                {
                    this.CloseErrorPopup(Common.PopupErrorType.Shouhizei);
                }
            }
            catch (DataAccessException)
            {
                // 表示の制御処理なので、データベースアクセスに失敗したとしても、表示チェックは失敗するだけで、データの整合性は壊れない。
                // 何かしら処理に失敗しても処理を先に進めるのでここでは何もしない。
            }
            finally
            {
                // The tax rate cache is cleared on every exit path, including after a
                // DataAccessException or any other exception, which still propagates after this
                // block.
                TaxRateTypeUtility.ClearCache();
            }
        }
        
        /// <summary>
        /// 品目の軽減税率が変更されたときの処理
        /// </summary>
        public void OnChangeItemsTaxRate()
        {
            // This only closes the popup and never opens it; an empty FormItems collection also
            // satisfies All, so the popup is closed.
            if (this.FormItems.All(x => !x.IsTaxWarning))
            {
                this.CloseErrorPopup(Common.PopupErrorType.Shouhizei);
            }
        }

        private bool IsRoundingError()
        {
            // The check applies only to delivery invoices printed by tax rate; for those, a
            // Rounding value of 999 shows the popup and makes the caller stop.
            if (Founder.FormType == FormType.DeliveryInvoice && Founder.PrintByTaxRate_DeliveryInvoice && (int)this.Rounding.Value == 999)
            {
                this.DisplayErrorPopup(Common.PopupErrorType.Rounding, Properties.Resources.Message004_M051);
                return true;
            }
            
            // Any other Rounding value in the same setup closes the popup. For other form types or
            // settings the popup is left as is and the method returns false.
            if (Founder.FormType == FormType.DeliveryInvoice && Founder.PrintByTaxRate_DeliveryInvoice && (int)this.Rounding.Value != 999)
            {
                this.CloseErrorPopup(Common.PopupErrorType.Rounding);
            }

            return false;
        }

        /// <summary>
        /// 税計算の設定と表示に差異がある場合、消費税と税抜金額を表示する設定にします。
        /// </summary>
        public void UpdateFormatTabState()
        {
            bool hasConfigDiff = false;

            // hasConfigDiff stays false for form types not listed, so the visibility flags are not
            // touched for them.
            switch (this.Layout.FormType)
            {
                // 見積書、納品書の場合、税計算による設定と表示の差異確認
                case FormType.Quote:
                case FormType.DeliveryInvoice:
                    // For quotes and delivery invoices, any tax counting other than TaxExcluded
                    // counts as a difference.
                    hasConfigDiff = TaxCounting.Value != Obtato.Seikyu.Model.TaxCounting.TaxExcluded;
                    break;

                // 請求書の場合、品目毎に税計算の場合のみ他画面設定と差異確認
                case FormType.Detailed:
                    // OfType skips rows that are not detailed item rows; a difference needs at
                    // least one BillTax row counted with DontAlwaysFractionCalculate.
                    var items = this.FormItems.OfType<FormDetailedItemRowDataViewModel>();
                    hasConfigDiff =
                        items.Any(item => item.ItemType == ItemType.BillTax && item.TaxCounting == Obtato.Seikyu.Model.TaxCounting.DontAlwaysFractionCalculate);
                    break;

                default:
                    break;
            }

            if (hasConfigDiff)
            {
                // BeginInvoke queues the change on the UI dispatcher and returns without waiting.
                // The flags are only ever set to true here and never reset to false.
                System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.Founder.IsConsumptionTaxVisible = true;
                    this.Founder.IsTotalWithoutTaxVisible = true;
                }));
            }
        }


        #region オートコンプリートパネル

        internal void UpCandidateSelection()
        {
            if (this.Candidates == null) return;
            // The selection moves up until it reaches -1, which means no selection: from 0 it
            // becomes -1, and from -1 it stays -1.
            if (this.Candidates.SelectedIndex != -1) this.Candidates.SelectedIndex -= 1;
        }

        internal void DownCandidateSelection()
        {
            if (this.Candidates == null) return;
            // The selection moves down until it reaches the last index. With an empty list
            // CandidatesCount - 1 is -1, so an index of -1 does not move.
            if (this.Candidates.SelectedIndex != this.Candidates.CandidatesCount - 1) this.Candidates.SelectedIndex += 1;
        }

        /// <summary>
        /// 絞込みパネルからの選択文字を、コントロールに設定する。
        /// 選択文字があった場合、True、選択文字がなかった場合False
        /// </summary>
        /// <returns>true 選択文字あり</returns>
        public bool SetInputCandidate(LayoutControlType type)
        {
            // Only the branch whose control type matches is taken, and only if its list has a
            // selection. An index of -1 or an unlisted type leaves the form unchanged and returns
            // false.
            var ret = false;

            if (type == LayoutControlType.CustomerCode && _customerCodeCandidate.SelectedIndex != -1)
            {
                var customer = this._customerCodeCandidate.SelectedItem;
                this.SetCustomer(customer);
                ret = true;
            }
            else if (type == LayoutControlType.CustomerName && _customerNameCandidate.SelectedIndex != -1)
            {
                var customer = this._customerNameCandidate.SelectedItem;
                this.SetCustomer(customer);
                ret = true;
            }
            else if (type == LayoutControlType.ProductCode && _productCodeCandidate.SelectedIndex != -1)
            {
                var product = this._productCodeCandidate.SelectedItem;
                // _targetVm is the row object passed to InitializeCandidate; for product code and
                // name it is cast to the row view model that receives the product.
                var targetVm = this._targetVm as FormItemRowDataViewModel;
                targetVm.SetProduct(product);
                ret = true;
            }
            else if (type == LayoutControlType.ProductName && _productNameCandidate.SelectedIndex != -1)
            {
                var product = this._productNameCandidate.SelectedItem;
                var targetVm = this._targetVm as FormItemRowDataViewModel;
                targetVm.SetProduct(product);
                ret = true;
            }
            else if (type == LayoutControlType.Abstract && _abstractsCandidate.SelectedIndex != -1)
            {
                var general = this._abstractsCandidate.SelectedItem;
                this.SetGeneralInput(general, LayoutControlType.Abstract);
                ret = true;
            }
            else if (type == LayoutControlType.SalesPerson && _salesPersonCandidate.SelectedIndex != -1)
            {
                var general = this._salesPersonCandidate.SelectedItem;
                this.SetGeneralInput(general, LayoutControlType.SalesPerson);
                ret = true;
            }
            else if (type == LayoutControlType.QuoteSubject && _quoteSubjectCandidate.SelectedIndex != -1)
            {
                var general = this._quoteSubjectCandidate.SelectedItem;
                this.SetGeneralInput(general, LayoutControlType.QuoteSubject);
                ret = true;
            }
            else if (type == LayoutControlType.QuoteDealProcess && _quoteDealProcessCandidate.SelectedIndex != -1)
            {
                var general = this._quoteDealProcessCandidate.SelectedItem;
                this.SetGeneralInput(general, LayoutControlType.QuoteDealProcess);
                ret = true;
            }
            else if (type == LayoutControlType.QuoteDeliveryDueDate && _quoteDeliveryDueDateCandidate.SelectedIndex != -1)
            {
                var general = this._quoteDeliveryDueDateCandidate.SelectedItem;
                this.SetGeneralInput(general, LayoutControlType.QuoteDeliveryDueDate);
                ret = true;
            }
            else if (type == LayoutControlType.QuoteDeliveryPlace && _quoteDeliveryPlaceCandidate.SelectedIndex != -1)
            {
                var general = this._quoteDeliveryPlaceCandidate.SelectedItem;
                this.SetGeneralInput(general, LayoutControlType.QuoteDeliveryPlace);
                ret = true;
            }
            else if (type == LayoutControlType.QuoteExpirationDate && _quoteExpirationDateCandidate.SelectedIndex != -1)
            {
                var general = this._quoteExpirationDateCandidate.SelectedItem;
                this.SetGeneralInput(general, LayoutControlType.QuoteExpirationDate);
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// A null customer is ignored; otherwise the customer goes through CustomerInputSupported,
        /// which handles the input-support side of setting a customer.
        /// </summary>
        public void SetCustomer(Customer customer)
        {
            if (customer == null) return;
            this.CustomerInputSupported = customer;
        }

        public void SetGeneralInput(GeneralInput general, LayoutControlType type)
        {
            if (general == null) return;
            // IsLoading stays true while the field is assigned and is reset afterwards. Unlisted
            // types still toggle IsLoading but change no field.
            this.IsLoading = true;
            switch (type)
            {
                case LayoutControlType.Abstract:
                    this.Abstract.Value = general.Text;
                    break;
                case LayoutControlType.SalesPerson:
                    this.SalesPerson.Value = general.Text;
                    break;
                case LayoutControlType.QuoteDealProcess:
                    this.QuoteDealProcess.Value = general.Text;
                    break;
                case LayoutControlType.QuoteDeliveryDueDate:
                    this.QuoteDeliveryDueDate.Value = general.Text;
                    break;
                case LayoutControlType.QuoteDeliveryPlace:
                    this.QuoteDeliveryPlace.Value = general.Text;
                    break;
                case LayoutControlType.QuoteExpirationDate:
                    this.QuoteExpirationDate.Value = general.Text;
                    break;
                case LayoutControlType.QuoteSubject:
                    this.QuoteSubject.Value = general.Text;
                    break;
            }
            this.IsLoading = false;
        }

        /// <summary>
        /// ComboBox候補リストの選択状態が変更されたときの処理
        /// </summary>
        void Candidate_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// ComboBox候補リストの設定。レイアウトの項目に合わせて切り替える
        /// </summary>
        public CandidateViewModel Candidates
        {
            get { return this._candidates; }
            set
            {
                // The property notifies only when a different list object is assigned, and it
                // reuses the cached _candidateEventArgs instance.
                if (this._candidates != value)
                {
                    this._candidates = value;
                    this.NotifyPropertyChanged(_candidateEventArgs);
                }
            }
        }

        /// <summary>
        /// オートコンプリートパネルの初期化
        /// </summary>
        /// <param name="t"></param>
        /// <param name="targetVm"></param>
        internal void InitializeCandidate(LayoutControlType t, object targetVm)
        {
            // The target is stored for every type, but only the product branches of
            // SetInputCandidate read it. A type not listed below leaves Candidates on the previous
            // list.
            _targetVm = targetVm;
            switch (t)
            {
                case LayoutControlType.CustomerCode:
                    this.Candidates = _customerCodeCandidate;
                    break;
                case LayoutControlType.CustomerName:
                    this.Candidates = _customerNameCandidate;
                    break;
                case LayoutControlType.ProductCode:
                    this.Candidates = this._productCodeCandidate;
                    break;
                case LayoutControlType.ProductName:
                    this.Candidates = this._productNameCandidate;
                    break;
                case LayoutControlType.Abstract:
                    this.Candidates = this._abstractsCandidate;
                    break;
                case LayoutControlType.SalesPerson:
                    this.Candidates = this._salesPersonCandidate;
                    break;
                case LayoutControlType.QuoteSubject:
                    Candidates = this._quoteSubjectCandidate;
                    break;
                case LayoutControlType.QuoteDealProcess:
                    Candidates = this._quoteDealProcessCandidate;
                    break;
                case LayoutControlType.QuoteDeliveryDueDate:
                    Candidates = this._quoteDeliveryDueDateCandidate;
                    break;
                case LayoutControlType.QuoteDeliveryPlace:
                    Candidates = this._quoteDeliveryPlaceCandidate;
                    break;
                case LayoutControlType.QuoteExpirationDate:
                    Candidates = this._quoteExpirationDateCandidate;
                    break;
            }
        }

        internal void UpdateCandidate(string searchText)
        {
            // This filters whichever list InitializeCandidate last made active, using the text the
            // caller passes, usually from GetSearchText.
            this.Candidates.UpdateCandidates(searchText);
        }

        /// <summary>
        /// 候補リストの項目に対応するコントロールから、検索文字列を取得する
        /// </summary>
        /// <returns>検索文字列</returns>
        internal string GetSearchText()
        {
            // The switch uses the active list's own LayoutControlType, which
            // SetAutoCompletePanelList gives each list when it is built. ProductCode and
            // ProductName have no case here and get an empty string, because their text lives on
            // the row and not on this view model.
            switch (this.Candidates.LayoutControlType)
            {
                case LayoutControlType.CustomerCode: return this.CustomerCode.Value;
                case LayoutControlType.CustomerName: return this.CustomerName.Value;
                case LayoutControlType.Abstract: return this.Abstract.Value;
                case LayoutControlType.SalesPerson: return this.SalesPerson.Value;
                case LayoutControlType.QuoteDealProcess: return this.QuoteDealProcess.Value;
                case LayoutControlType.QuoteDeliveryDueDate: return this.QuoteDeliveryDueDate.Value;
                case LayoutControlType.QuoteDeliveryPlace: return this.QuoteDeliveryPlace.Value;
                case LayoutControlType.QuoteExpirationDate: return this.QuoteExpirationDate.Value;
                case LayoutControlType.QuoteSubject: return this.QuoteSubject.Value;
                default: return "";
            }
        }

        /// <summary>
        /// ポップアップ候補リスト初期化
        /// </summary>
        /// <param name="daoMgr">Obtato.Seikyu.BizLogic.Data.DataSource.IDaoManager</param>
        private void SetAutoCompletePanelList(IDaoManager daoMgr)
        {
            // One list is built for each control type, each tagged with that type, and every list
            // reports its property changes to the same Candidate_PropertyChanged handler.
            this._customerCodeCandidate = new CustomerCandidateViewModel(LayoutControlType.CustomerCode);
            this._customerCodeCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
            this._customerNameCandidate = new CustomerCandidateViewModel(LayoutControlType.CustomerName);
            this._customerNameCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
            this._productCodeCandidate = new ProductCandidateViewModel(LayoutControlType.ProductCode);
            this._productCodeCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
            this._productNameCandidate = new ProductCandidateViewModel(LayoutControlType.ProductName);
            this._productNameCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
            this._abstractsCandidate = new GeneralInputCandidateViewModel(LayoutControlType.Abstract);
            this._abstractsCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
            this._salesPersonCandidate = new GeneralInputCandidateViewModel(LayoutControlType.SalesPerson);
            this._salesPersonCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
            this._quoteSubjectCandidate = new GeneralInputCandidateViewModel(LayoutControlType.QuoteSubject);
            this._quoteSubjectCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
            this._quoteDealProcessCandidate = new GeneralInputCandidateViewModel(LayoutControlType.QuoteDealProcess);
            this._quoteDealProcessCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
            this._quoteDeliveryDueDateCandidate = new GeneralInputCandidateViewModel(LayoutControlType.QuoteDeliveryDueDate);
            this._quoteDeliveryDueDateCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
            this._quoteDeliveryPlaceCandidate = new GeneralInputCandidateViewModel(LayoutControlType.QuoteDeliveryPlace);
            this._quoteDeliveryPlaceCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
            this._quoteExpirationDateCandidate = new GeneralInputCandidateViewModel(LayoutControlType.QuoteExpirationDate);
            this._quoteExpirationDateCandidate.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(Candidate_PropertyChanged);
        }
        #endregion
        
        /// <summary>
        /// 税率ごとの金額と消費税を算出して設定します。納品書でない場合など、集計しない場合は null を返します。
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Obtato.Seikyu.Presentation.FormList.Common.TallyTaxRate> SetSummaryPerTaxRate()
        {
            // Four guards return null in order: not a delivery invoice,
            // DontAlwaysFractionCalculate with any BillTax row, per-rate printing off, or a
            // rounding error. IsRoundingError comes last because it also shows or closes the
            // rounding popup.
            if (!Founder.FormType.Equals(FormType.DeliveryInvoice))
            {
                return null;
            }
            if (TaxCounting.Value == Obtato.Seikyu.Model.TaxCounting.DontAlwaysFractionCalculate && FormItems.Any(x => x.ItemType == ItemType.BillTax))
            {
                return null;
            }
            if (!Founder.PrintByTaxRate_DeliveryInvoice)
            {
                return null;
            }
            if (IsRoundingError())
            {
                return null;
            }

            // The per-rate totals come from CalcConsumptionTaxByTaxRate; the loop only copies them
            // into the bound amount fields.
            var listTallyTaxRate = this.CalcConsumptionTaxByTaxRate();
            // Each entry is matched by rate. For example, an entry with TaxRate 8 and
            // ReductionType 1 fills the reduced 8% fields, and one with ReductionType 0 fills the
            // standard 8% fields. Rates with no branch, or 8% with another reduction type, are
            // skipped, and fields with no matching entry keep their earlier values.
            foreach (FormList.Common.TallyTaxRate tallyTaxRate in listTallyTaxRate)
            {
                // 10%の品目
                if (tallyTaxRate.TaxRate.Equals(10))
                {
                    this.TaxRate10Amount.Value = tallyTaxRate.Price;
                    this.ConsumptionTaxRate10Amount.Value = tallyTaxRate.ConsumptionTax;
                }
                // 軽減税率8%の品目
                else if (tallyTaxRate.TaxRate.Equals(8) && tallyTaxRate.ReductionType.Equals(1))
                {
                    this.ReduceTaxRate8Amount.Value = tallyTaxRate.Price;
                    this.ConsumptionReduceTaxRate8Amount.Value = tallyTaxRate.ConsumptionTax;
                }
                // 8%の品目
                else if (tallyTaxRate.TaxRate.Equals(8) && tallyTaxRate.ReductionType.Equals(0))
                {
                    this.TaxRate8Amount.Value = tallyTaxRate.Price;
                    this.ConsumptionTaxRate8Amount.Value = tallyTaxRate.ConsumptionTax;
                }
                // 5%の品目
                else if (tallyTaxRate.TaxRate.Equals(5))
                {
                    this.TaxRate5Amount.Value = tallyTaxRate.Price;
                    this.ConsumptionTaxRate5Amount.Value = tallyTaxRate.ConsumptionTax;
                }
                else if (tallyTaxRate.TaxRate.Equals(0))
                {//非課税
                    // For the 0% entry only the amount is set, because no consumption tax field
                    // exists for that rate.
                    this.TaxRate0Amount.Value = tallyTaxRate.Price;
                }
            }

            // The same list that was used to fill the fields is returned, so callers can read the
            // per-rate figures without recalculating them.
            return listTallyTaxRate;
        }

        #region 軽減税率

        #region メソッド

        /// <summary>
        /// 源泉税額の種別が変更されたときに、品目行を更新します。
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void UpdateFormItemsInformationVisibility(object s, ValueChangedEventArgs<GensenZeigakuType> e)
        {
            // The change arguments are not read; every change simply refreshes all item rows by
            // running the command with a null parameter.
            this.RefreshItemRowsCommand.Execute(null);
        }

        #endregion

        #endregion
    }
}
