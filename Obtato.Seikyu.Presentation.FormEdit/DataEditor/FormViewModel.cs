/*
 * Holds the state of the form editing view model: wrapped header, amount, quote and tax-setting
 * values, input candidate models for single fields, the item rows with copy and cut buffers, and
 * flags for print mode and button focus. Most values sit in readonly ValueWrapper fields, so each
 * wrapper reference stays fixed for the life of the view model. Several bindable fields are paired
 * with a PropertyChangedEventArgs field, most of them static, so one args object per property is
 * shared by every instance. Pages are grouped by a Guid key in a dictionary, one collection per
 * form.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Obtato.Seikyu.BizLogic.Undo;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.FormEdit.Arguments;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;

namespace Obtato.Seikyu.Presentation.FormEdit.DataEditor
{
    /// <summary>
    /// The view model of <see cref="Form"/>.
    /// </summary>
    public partial class FormViewModel : MainContentViewModel
    {
        /// <summary>
        /// The command manager.
        /// </summary>
        private ICommandManager IManager;

        /// <summary>
        /// The name of new template.
        /// </summary>
        private string _newTemplateName;

        #region Candidates

        /// <summary>
        /// Customer code and customer name each get their own CustomerCandidateViewModel, and
        /// product code and name each get a ProductCandidateViewModel. The free-text header and
        /// quote fields use the general candidate type.
        /// </summary>
        private CustomerCandidateViewModel _customerCodeCandidate;
        private CustomerCandidateViewModel _customerNameCandidate;
        private ProductCandidateViewModel _productCodeCandidate;
        private ProductCandidateViewModel _productNameCandidate;
        private GeneralInputCandidateViewModel _abstractsCandidate;
        private GeneralInputCandidateViewModel _salesPersonCandidate;
        private GeneralInputCandidateViewModel _quoteSubjectCandidate;
        private GeneralInputCandidateViewModel _quoteDeliveryDueDateCandidate;
        private GeneralInputCandidateViewModel _quoteDealProcessCandidate;
        private GeneralInputCandidateViewModel _quoteDeliveryPlaceCandidate;
        private GeneralInputCandidateViewModel _quoteExpirationDateCandidate;

        #endregion

        /// <summary>
        /// The start date of the special income tax for reconstruction.
        /// </summary>
        private static readonly DateTime FukkoTokubetsuShotokuZeiStartDate;

        /// <summary>
        /// The end date of the special income tax for reconstruction.
        /// </summary>
        private static readonly DateTime FukkoTokubetsuShotokuZeiEndDate;

        /// <summary>
        /// The handler types match the string-valued _ownZip and _customerZip wrappers. Keeping
        /// each delegate in a field lets the same instance be attached and later detached, because
        /// a newly created lambda would not match on removal.
        /// </summary>
        private EventHandler<ValueChangedEventArgs<string>> OnOwnZipChangedEventHandler;
        private EventHandler<ValueChangedEventArgs<string>> OnCustomerZipChangedEventHandler;

        private bool _suspendTaxCheck;

        /// <summary>
        /// The pages of each form.
        /// </summary>
        private readonly Dictionary<Guid, ObservableCollection<PageViewModel>> _pagesDictionary;

        /// <summary>
        /// The item rows of the form.
        /// </summary>
        private readonly ObservableCollection<FormItemRowDataViewModel> _formItems;

        /// <summary>
        /// Each flag has a static PropertyChangedEventArgs beside it. Being static, one args object
        /// per property name is shared by all FormViewModel instances instead of being allocated
        /// per notification.
        /// </summary>
        private bool _isNotifiedItemRowTypeChanged;
        private static PropertyChangedEventArgs _isNotifiedItemRowTypeChangedChangeArgs;
        private bool _isRowCopying;
        private static PropertyChangedEventArgs _isRowCopyingChangeArgs;
        private bool _isRowCutting;
        private static PropertyChangedEventArgs _isRowCuttingChangeArgs;
        /// <summary>
        /// The copy and cut buffers are readonly, so the list references never change. The
        /// _isRowCopying and _isRowCutting flags sit next to them as separate state.
        /// </summary>
        private readonly List<FormItemRowDataViewModel> _copyFormItems;
        private readonly List<FormItemRowDataViewModel> _cutFormItems;

        #region Header values

        /// <summary>
        /// The header values are readonly wrapper references. Dates use DateTime? so an empty date
        /// can be told apart from any real date.
        /// </summary>
        private readonly ValueWrapper<string> _formNo;
        private readonly ValueWrapper<DateTime?> _formDate;
        private readonly ValueWrapper<string> _abstract;
        private readonly ValueWrapper<string> _businessName;
        private readonly ValueWrapper<string> _ownZip;
        private readonly ValueWrapper<string> _ownAddress1;
        private readonly ValueWrapper<string> _ownAddress2;
        private readonly ValueWrapper<string> _ownTel;
        private readonly ValueWrapper<string> _ownFax;
        private readonly ValueWrapper<string> _salesPerson;
        private readonly ValueWrapper<string> _businessNumber;
        private readonly ValueWrapper<string> _businessNumberTitle;
        private readonly ValueWrapper<string> _bankName;
        private readonly ValueWrapper<string> _bankKana;
        private readonly ValueWrapper<string> _bankCode;
        private readonly ValueWrapper<string> _branchName;
        private readonly ValueWrapper<string> _branchKana;
        private readonly ValueWrapper<string> _branchCode;
        private readonly ValueWrapper<string> _accountType;
        private readonly ValueWrapper<string> _accountNumber;
        private readonly ValueWrapper<string> _accountName;
        private readonly ValueWrapper<string> _accountKana;
        private readonly ValueWrapper<string> _customerCode;
        private readonly ValueWrapper<string> _customerName;
        private readonly ValueWrapper<string> _customerZip;
        private readonly ValueWrapper<string> _customerAddress1;
        private readonly ValueWrapper<string> _customerAddress2;
        private readonly ValueWrapper<string> _customerTel;
        private readonly ValueWrapper<string> _customerFax;
        private readonly ValueWrapper<string> _customerPosition;
        private readonly ValueWrapper<string> _customerDepartment;
        private readonly ValueWrapper<string> _customerContactPerson;
        private readonly ValueWrapper<string> _customerTitle;

        #endregion

        #region Amount values

        /// <summary>
        /// The amounts are nullable decimals, so null stays distinct from zero. The tax-base
        /// buckets cover rates 10, 8, 5, 0 and reduced 8. The consumption-tax buckets have no 0
        /// entry, since a 0 rate yields no tax to hold.
        /// </summary>
        private readonly ValueWrapper<decimal?> _total;
        private readonly ValueWrapper<decimal?> _consumptionTax;
        private readonly ValueWrapper<decimal?> _gensenZeigaku;
        private readonly ValueWrapper<decimal?> _totalWithoutTax;
        private readonly ValueWrapper<decimal?> _taxRate10Amount;
        private readonly ValueWrapper<decimal?> _taxRate8Amount;
        private readonly ValueWrapper<decimal?> _taxRate5Amount;
        private readonly ValueWrapper<decimal?> _taxRate0Amount;
        private readonly ValueWrapper<decimal?> _reduceTaxRate8Amount;
        private readonly ValueWrapper<decimal?> _consumptionTaxRate10Amount;
        private readonly ValueWrapper<decimal?> _consumptionTaxRate8Amount;
        private readonly ValueWrapper<decimal?> _consumptionTaxRate5Amount;
        private readonly ValueWrapper<decimal?> _consumptionReduceTaxRate8Amount;
        private readonly ValueWrapper<decimal?> _recieptPrice;
        private readonly ValueWrapper<decimal?> _recieptIncludedTax;
        private readonly ValueWrapper<decimal?> _prevTotal;
        private readonly ValueWrapper<decimal?> _paidMoney;
        private readonly ValueWrapper<decimal?> _carryOver;
        private readonly ValueWrapper<decimal?> _thisBuy;
        private readonly ValueWrapper<decimal?> _thisTotal;

        #endregion

        #region Quote values

        /// <summary>
        /// The quote fields, including the delivery due date and the expiration date, are typed as
        /// string rather than DateTime, so they can hold free text.
        /// </summary>
        private readonly ValueWrapper<string> _quoteSubject;
        private readonly ValueWrapper<string> _quoteDeliveryDueDate;
        private readonly ValueWrapper<string> _quoteDealProcess;
        private readonly ValueWrapper<string> _quoteDeliveryPlace;
        private readonly ValueWrapper<string> _quoteExpirationDate;

        #endregion

        #region Tax settings

        /// <summary>
        /// Tax counting, fraction rounding and the withholding type are enum values. The
        /// reconstruction tax switch is a plain bool wrapper.
        /// </summary>
        private readonly ValueWrapper<TaxCounting> _taxCounting;
        private readonly ValueWrapper<FractionHandling> _rounding;
        private readonly ValueWrapper<GensenZeigakuType> _gensenZeigakuType;
        private readonly ValueWrapper<bool> _fukkotokubetsuShotokuZei;

        #endregion

        /// <summary>
        /// The seal list is a collection of collections, so seals are grouped into inner lists
        /// rather than kept in one flat list. The optional strings, numbers and dates are
        /// observable collections of wrappers whose size is not fixed by these declarations.
        /// </summary>
        private readonly ObservableCollection<ObservableCollection<SalesPersonSealViewModel>> _sealList;
        private readonly ObservableCollection<ValueWrapper<string>> _optionalStrings;
        private readonly ObservableCollection<ValueWrapper<decimal?>> _optionalNumbers;
        private readonly ObservableCollection<ValueWrapper<DateTime?>> _optionalDates;

        /// <summary>
        /// The customer reference can be replaced, so it is a mutable field rather than a wrapper,
        /// and it has its own static change args.
        /// </summary>
        private Customer _customerInputSupported;
        private static PropertyChangedEventArgs _customerInputSupportedChangeArgs;

        #region Print mode and focus

        /// <summary>
        /// The print mode and the focus of each button are separate booleans, each with its own
        /// shared static args, so a notification can be raised for one without touching the others.
        /// </summary>
        private bool _isPrintMode;
        private static PropertyChangedEventArgs _isPrintModeChangeArgs;
        private bool _isSaveFormButtonFocus;
        private static PropertyChangedEventArgs _isSaveFormButtonFocusChangeArgs;
        private bool _isPrintViewButtonFocus;
        private static PropertyChangedEventArgs _isPrintViewButtonFocusChangeArgs;
        private bool _isNextPageButtonFocus;
        private static PropertyChangedEventArgs _isNextPageButtonFocusChangeArgs;
        private bool _isPreviousPageButtonFocus;
        private static PropertyChangedEventArgs _isPreviousPageButtonFocusChangeArgs;

        #endregion

        /// <summary>
        /// The tax date comes with its own use flag, so the date value and whether it applies are
        /// stored apart. The tax rate type list is readonly, so its reference stays fixed while its
        /// entries can still change.
        /// </summary>
        private readonly ValueWrapper<DateTime?> _taxDate;
        private readonly ValueWrapper<bool> _useTaxDate;
        private readonly List<TaxRateWithNameViewModel> _taxRateTypeList;

        /// <summary>
        /// _candidateEventArgs is an instance field, unlike the static args fields above, so each
        /// view model keeps its own. _targetVm is typed only as object.
        /// </summary>
        private CandidateViewModel _candidates;
        private PropertyChangedEventArgs _candidateEventArgs;
        private object _targetVm;
    }
}
