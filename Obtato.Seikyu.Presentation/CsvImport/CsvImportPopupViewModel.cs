/*
 * Drives a five-step CSV import wizard in which the page shown is chosen by the IsPageNSelected
 * flags. Initialize resolves one view model per page from the Unity container and points each one
 * back here through Parent. This instance holds the state the pages have in common: the loaded
 * tables and their views, the two mutually clearing target flags, and the confirmation and import
 * collections. OnNextPage and OnPreviousPage move CsvImportLoadType one step and flip the matching
 * pair of flags, and they seed or reset Page 3 on the way. Cancel asks for confirmation on every
 * page except Page5, while a plain window close shuts without asking.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Windows;
using Unity;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Properties;

using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.CsvImport
{
    /// <summary>
    /// The properties with backing fields notify in their setters using a static
    /// PropertyChangedEventArgs built once per property. They notify even when the new value equals
    /// the old one.
    /// </summary>
    public class CsvImportPopupViewModel : ViewModelBaseEX
    {
        #region Constructor
        public CsvImportPopupViewModel()
        {
            // Page1 is the starting step, but the IsPageNSelected flags all stay false until
            // OnWindowLoaded turns this value into IsPage1Selected = true.
            CsvImportLoadType = CsvImportLoadType.Page1;
            //data context set
            Initialize();
            // Next and Previous both switch on the current step. Next has no Page5 case and
            // Previous has no Page1 case, so at either end of the wizard the command does nothing.
            NextButtonCommand = new SimpleCommand<object, object>(OnNextPage);
            PreviousButtonCommand = new SimpleCommand<object, object>(OnPreviousPage);
            LoadedWindowCommand = new SimpleCommand<object, object>((x) => OnWindowLoaded());
            // This command takes EventToCommandArgs so that OnCancel can set Cancel on the
            // underlying CancelEventArgs and stop the close.
            CancelButtonCommand = new SimpleCommand<object, EventToCommandArgs>(OnCancel);
            CloseWindowCommand = new SimpleCommand<object, object>((x) => OnWindowClose());
        }

        private void Initialize()
        {
            // The logger is resolved before anything else so that the start-up message is written
            // before the page view models are created.
            Logger = UnitySingleton.Instance.Container.Resolve<Slf.ILogger>();
            Logger.Info("CSVインポート起動");
            // Each page view model comes from the shared container and gets Parent = this. That
            // links every page to the single instance holding the state shared between steps.
            CsvImportPopupPage1ViewModel = UnitySingleton.Instance.Container.Resolve<CsvImportPopupPage1ViewModel>();
            CsvImportPopupPage1ViewModel.Parent = this;
            CsvImportPopupPage2ViewModel = UnitySingleton.Instance.Container.Resolve<CsvImportPopupPage2ViewModel>();
            CsvImportPopupPage2ViewModel.Parent = this;
            CsvImportPopupPage3ViewModel = UnitySingleton.Instance.Container.Resolve<CsvImportPopupPage3ViewModel>();
            CsvImportPopupPage3ViewModel.Parent = this;
            CsvImportPopupPage4ViewModel = UnitySingleton.Instance.Container.Resolve<CsvImportPopupPage4ViewModel>();
            CsvImportPopupPage4ViewModel.Parent = this;
            CsvImportPopupPage5ViewModel = UnitySingleton.Instance.Container.Resolve<CsvImportPopupPage5ViewModel>();
            CsvImportPopupPage5ViewModel.Parent = this;
            // Setting this to true also sets IsShohinChecked to false through its setter. The
            // wizard therefore starts with exactly one of the two target flags true.
            IsTokuisakiChecked = true;
        }
        #endregion
        #region OnCancel

        /// <summary>
        /// キャンセルクリック
        /// </summary>
        private void OnCancel(EventToCommandArgs args)
        {
            // 閉じてもよろしいですか？
            var dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            // The resource text is formatted with the window title as its single argument and then
            // shown as a Yes/No question.
            var messageInfomation = string.Format(Resources.Message001_M905,
                                                  "CSVインポート");
            // On Page5 the method returns without a prompt and leaves the event's Cancel flag as
            // it was.
            if (CsvImportLoadType != CsvImportLoadType.Page5)
            {
                MessageBoxResult resultMessageBox = dialog.Show(this, messageInfomation, MessageBoxButton.YesNo,
                                                                MessageBoxImage.Question);

                // Yes requests the close with false and returns. Any other answer marks the
                // CancelEventArgs as cancelled, so the closing is stopped.
                if (resultMessageBox == MessageBoxResult.Yes)
                {
                    RaiseCloseRequest(false);
                    return;
                }
                (args.EventArgs as CancelEventArgs).Cancel = true;
                return;
            }
        }

        #endregion

        #region Properties

        

        /// <summary>
        /// The five page view models are assigned once in Initialize, and their private setters
        /// keep the same instances for the life of this object.
        /// </summary>
        public CsvImportPopupPage1ViewModel CsvImportPopupPage1ViewModel
        {
            get;
            private set;
        }

        public CsvImportPopupPage2ViewModel CsvImportPopupPage2ViewModel
        {
            get;
            private set;
        }

        public CsvImportPopupPage3ViewModel CsvImportPopupPage3ViewModel
        {
            get;
            private set;
        }

        public CsvImportPopupPage4ViewModel CsvImportPopupPage4ViewModel
        {
            get;
            private set;
        }

        public CsvImportPopupPage5ViewModel CsvImportPopupPage5ViewModel
        {
            get;
            private set;
        }

        public SimpleCommand<object, object> NextButtonCommand
        {
            get;
            private set;
        }

        public object SelectedItem
        {
            get;
            set;
        }

        private static readonly PropertyChangedEventArgs _filePathArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.FilePath);
        private string _filePath;
        public string FilePath
        {
            get
            {
                return _filePath;

            }
            set
            {
                _filePath = value;
                NotifyPropertyChanged(_filePathArgs);
            }
        }

        /// <summary>
        /// Shares its PropertyChangedEventArgs pattern with IsShohinChecked below, and the two
        /// setters clear each other.
        /// </summary>
        private static readonly PropertyChangedEventArgs _isTokuisakiCheckedArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.IsTokuisakiChecked);
        private bool _isTokuisakiChecked;
        public bool IsTokuisakiChecked
        {
            get
            {
                return _isTokuisakiChecked;
            }
            set
            {
                // Setting true clears IsShohinChecked, while setting false leaves it alone. The
                // nested setter receives false, so it never calls back here and the pair cannot
                // recurse. Example: true stores true, sets IsShohinChecked to false (which raises
                // its own notification first), and then raises this one.
                _isTokuisakiChecked = value;
                if (value)
                    IsShohinChecked = !value;
                NotifyPropertyChanged(_isTokuisakiCheckedArgs);

            }
        }

        private static readonly PropertyChangedEventArgs _isShohinCheckedArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.IsShohinChecked);
        private bool _isShohinChecked;
        public bool IsShohinChecked
        {
            get
            {
                return _isShohinChecked;
            }
            set
            {
                _isShohinChecked = value;
                // This mirrors IsTokuisakiChecked: true clears the other flag and false does
                // nothing. Unchecking one directly can therefore leave both false.
                if (value)
                    IsTokuisakiChecked = !value;
                NotifyPropertyChanged(_isShohinCheckedArgs);

            }
        }

        private static readonly PropertyChangedEventArgs _isDefaultProductCsvCheckedArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.IsDefaultProductCsvChecked);
        private bool _IsDefaultProductCsvChecked;
        public bool IsDefaultProductCsvChecked
        {
            get
            {
                return _IsDefaultProductCsvChecked;
            }
            set
            {
                _IsDefaultProductCsvChecked = value;
                NotifyPropertyChanged(_isDefaultProductCsvCheckedArgs);

            }
        }

        private static readonly PropertyChangedEventArgs _isProductUnitUpdateCheckedArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.IsProductUnitUpdateChecked);
        private bool _isProductUnitUpdateChecked;
        public bool IsProductUnitUpdateChecked
        {
            get
            {
                return _isProductUnitUpdateChecked;
            }
            set
            {
                _isProductUnitUpdateChecked = value;
                NotifyPropertyChanged(_isProductUnitUpdateCheckedArgs);
                // InvisibleFields is computed from this flag and has no setter, so this second
                // notification is the only thing that makes bound views read it again.
                NotifyPropertyChanged(_invisibleFieldsArgs);
            }
        }

        private static readonly PropertyChangedEventArgs _invisibleFieldsArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.InvisibleFields);
        /// <summary>
        /// Builds a new list on every read. Example: with IsProductUnitUpdateChecked true it
        /// returns the three names below, and otherwise it returns an empty list. Changing a
        /// returned list affects nothing here.
        /// </summary>
        public List<string> InvisibleFields
        {
            get
            {
                if (IsProductUnitUpdateChecked)
                {
                    return new List<string>(){"ProductNameKana", "ProductUnit", "ProductMemo"};
                }
                return new List<string>();
            }

        }
        private static readonly PropertyChangedEventArgs _midasiNasiDataTableArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.MidasiNasiDataTable);

        //staff which is contain header
        private DataTable _midasiAriDataTable;
        public DataTable MidasiAriDataTable
        {
            get
            {
                return _midasiAriDataTable;
            }
            set
            {
                _midasiAriDataTable = value;
                NotifyPropertyChanged(_midasiAriDataTableArgs);
            }
        }

        private static readonly PropertyChangedEventArgs _midasiAriDataTableArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.MidasiAriDataTable);

        //staff which is not contain header
        private DataTable _midasiNasiDataTable;
        public DataTable MidasiNasiDataTable
        {
            get
            {
                return _midasiNasiDataTable;
            }
            set
            {
                _midasiNasiDataTable = value;
                NotifyPropertyChanged(_midasiNasiDataTableArgs);
            }
        }

        /// <summary>
        /// DefaultProductDataTable and DefaultCustomerDataTable are auto-properties with no
        /// notification. Replacing either one after a view has bound to it does not refresh that
        /// view.
        /// </summary>
        public DataTable DefaultProductDataTable
        {
            get; set;
        }

        public DataTable DefaultCustomerDataTable
        {
            get; set;
        }

        /// <summary>
        /// staff which is contain header dataview
        /// </summary>
        private static readonly PropertyChangedEventArgs _midasiAriDvArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.MidasiAriDv);
        private DataView _midasiAriDv;
        public DataView MidasiAriDv
        {
            get
            {
                return _midasiAriDv;

            }
            set
            {
                _midasiAriDv = value;
                NotifyPropertyChanged(_midasiAriDvArgs);
            }
        }


        /// <summary>
        /// staff which is not contain header dataview
        /// </summary>
        private static readonly PropertyChangedEventArgs _midasiNasiDvArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.MidasiNasiDv);
        private DataView _midasiNasiDv;
        public DataView MidasiNasiDv
        {
            get
            {
                return _midasiNasiDv;

            }
            set
            {
                _midasiNasiDv = value;
                NotifyPropertyChanged(_midasiNasiDvArgs);
            }
        }

        /// <summary>
        /// DefaultProductDv, DefaultCustomerDv and ProductUnitDv likewise raise no change
        /// notification, unlike MidasiAriDv and MidasiNasiDv above.
        /// </summary>
        public DataView DefaultProductDv
        {
            get; set;
        }

        public DataView DefaultCustomerDv
        {
            get;
            set;
        }

        public DataView ProductUnitDv
        {
            get; set;
        }

     
        /// <summary>
        /// Replacing the collection notifies, and edits inside it are reported by
        /// ObservableCollection itself. OnPreviousPage empties it when going back from Page4 to
        /// Page3.
        /// </summary>
        private static readonly PropertyChangedEventArgs _finalConfirmOCArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.FinalConfirmOC);
        private ObservableCollection<FinalConfirmModel> _finalConfirmOC;
        public ObservableCollection<FinalConfirmModel> FinalConfirmOC
        {
            get
            {
                return _finalConfirmOC;
            }
            set
            {
                _finalConfirmOC = value;
                NotifyPropertyChanged(_finalConfirmOCArgs);
            }
        }

        /// <summary>
        /// This collection has the same element type as FinalConfirmOC but is a separate collection
        /// with its own notification.
        /// </summary>
        private static readonly PropertyChangedEventArgs _torikomiOCArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.TorikomiOC);
        private ObservableCollection<FinalConfirmModel> _torikomiOC;
        public ObservableCollection<FinalConfirmModel> TorikomiOC
        {
            get
            {
                return _torikomiOC;
            }
            set
            {
                _torikomiOC = value;
                NotifyPropertyChanged(_torikomiOCArgs);
            }
        }

        /// <summary>
        /// Held as a string, so the count is stored already formatted for display.
        /// </summary>
        private static readonly PropertyChangedEventArgs _torikomiNumArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.TorikomiNum);
        private string _torikomiNum;
        public string TorikomiNum
        {
            get
            {
                return _torikomiNum;
            }
            set
            {
                _torikomiNum = value;
                NotifyPropertyChanged(_torikomiNumArgs);
            }
        }

        /// <summary>
        /// Within this class the five page flags are written only by OnWindowLoaded, OnNextPage and
        /// OnPreviousPage. Each of these leaves exactly one flag true.
        /// </summary>
        private static readonly PropertyChangedEventArgs _isPage1SelectedArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.IsPage1Selected);
        private bool _isPage1Selected;
        public bool IsPage1Selected
        {
            get { return _isPage1Selected; }
            set
            {
                _isPage1Selected = value;
                NotifyPropertyChanged(_isPage1SelectedArgs);
            }
        }

        private static readonly PropertyChangedEventArgs _isPage2SelectedArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.IsPage2Selected);
        private bool _isPage2Selected;
        public bool IsPage2Selected
        {
            get { return _isPage2Selected; }
            set
            {
                _isPage2Selected = value;
                NotifyPropertyChanged(_isPage2SelectedArgs);
            }
        }

        private static readonly PropertyChangedEventArgs _isPage3SelectedArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.IsPage3Selected);
        private bool _isPage3Selected;
        public bool IsPage3Selected
        {
            get { return _isPage3Selected; }
            set
            {
                _isPage3Selected = value;
                NotifyPropertyChanged(_isPage3SelectedArgs);
            }
        }

        private static readonly PropertyChangedEventArgs _isPage4SelectedArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.IsPage4Selected);
        private bool _isPage4Selected;
        public bool IsPage4Selected
        {
            get { return _isPage4Selected; }
            set
            {
                _isPage4Selected = value;
                NotifyPropertyChanged(_isPage4SelectedArgs);
            }
        }

        private static readonly PropertyChangedEventArgs _isPage5SelectedArgs = ObservableHelper.CreateArgs<CsvImportPopupViewModel>(x => x.IsPage5Selected);
        private bool _isPage5Selected;
        public bool IsPage5Selected
        {
            get { return _isPage5Selected; }
            set
            {
                _isPage5Selected = value;
                NotifyPropertyChanged(_isPage5SelectedArgs);
            }
        }

        /// <summary>
        /// This has no notification. The view follows the IsPageNSelected flags, so changing this
        /// value alone does not move the displayed page until a navigation step or OnWindowLoaded
        /// rewrites them.
        /// </summary>
        public CsvImportLoadType CsvImportLoadType { get; set; }

        #endregion
        #region View sstructure event
        /// <summary>
        /// Advances one step. Example from Page2: the step becomes Page3, IsPage2Selected goes
        /// false, IsPage3Selected goes true, and then Page 3 is seeded. On Page5 no case matches
        /// and nothing changes.
        /// </summary>
        private void OnNextPage(object o)
        {
            switch (CsvImportLoadType)
            {
                case CsvImportLoadType.Page1:
                    {
                        CsvImportLoadType = CsvImportLoadType.Page2;
                        IsPage1Selected = false;
                        IsPage2Selected = true;
                    }
                    break;
                case CsvImportLoadType.Page2:
                    {
                        CsvImportLoadType = CsvImportLoadType.Page3;
                        IsPage2Selected = false;
                        IsPage3Selected = true;
                        // Page 3's three check flags are reset to true on every entry from Page2.
                        // Choices made there are lost when the user goes back and then forward
                        // again.
                        CsvImportPopupPage3ViewModel.IsMidasiChecked = true;
                        CsvImportPopupPage3ViewModel.IsCodeChecked = true;
                        CsvImportPopupPage3ViewModel.IsNameChecked = true;
                        // The header-row view is passed over on every entry, before ComboBox()
                        // runs. A view replaced on earlier pages therefore reaches Page 3 on the
                        // next forward move.
                        CsvImportPopupPage3ViewModel.dv = MidasiAriDv;
                        CsvImportPopupPage3ViewModel.ComboBox();
                    }
                    break;
                case CsvImportLoadType.Page3:
                    {
                        CsvImportLoadType = CsvImportLoadType.Page4;
                        IsPage3Selected = false;
                        IsPage4Selected = true;

                    }
                    break;
                // Moving to Page5 makes Cancel stop prompting, because OnCancel skips its dialog
                // on that step.
                case CsvImportLoadType.Page4:
                    {
                        CsvImportLoadType = CsvImportLoadType.Page5;
                        IsPage4Selected = false;
                        IsPage5Selected = true;
                    }
                    break;
            }
        }

        /// <summary>
        /// Steps back one page. Page1 and Page5 have no case, so Previous changes nothing on either
        /// of them.
        /// </summary>
        private void OnPreviousPage(object o)
        {
            switch (CsvImportLoadType)
            {
                case CsvImportLoadType.Page2:
                    {
                        CsvImportLoadType = CsvImportLoadType.Page1;
                        IsPage1Selected = true;
                        IsPage2Selected = false;
                    }
                    break;
                // Going back from Page3 also clears IsComboDuplicatePopup on the page view model,
                // so that popup flag does not carry over when Page 3 is entered again.
                case CsvImportLoadType.Page3:
                    {
                        CsvImportLoadType = CsvImportLoadType.Page2;
                        IsPage2Selected = true;
                        IsPage3Selected = false;
                        CsvImportPopupPage3ViewModel.IsComboDuplicatePopup = false;
                    }
                    break;
                case CsvImportLoadType.Page4:
                    {
                        CsvImportLoadType = CsvImportLoadType.Page3;
                        IsPage3Selected = true;
                        IsPage4Selected = false;
                        // Going back from Page4 empties the confirmation list and resets Page 3's
                        // error text and error dictionary. Page 3 is then shown without the
                        // previous pass's errors.
                        FinalConfirmOC.Clear();
                        CsvImportPopupPage3ViewModel.DataError = string.Empty;
                        CsvImportPopupPage3ViewModel.DataErrors = new Dictionary<string, string>();
                    }
                    break;
            }
        }

        #endregion
        #region UI-binding method
        protected override void OnWindowLoaded()
        {
            base.OnWindowLoaded();

            // Each flag is set from CsvImportLoadType after the base handler runs. With the
            // constructor's Page1, only IsPage1Selected ends up true.
            IsPage1Selected = (CsvImportLoadType == CsvImportLoadType.Page1 ? true : false);
            IsPage2Selected = (CsvImportLoadType == CsvImportLoadType.Page2 ? true : false);
            IsPage3Selected = (CsvImportLoadType == CsvImportLoadType.Page3 ? true : false);
            IsPage4Selected = (CsvImportLoadType == CsvImportLoadType.Page4 ? true : false);
            IsPage5Selected = (CsvImportLoadType == CsvImportLoadType.Page5 ? true : false);
         }
        /// <summary>
        /// キャンセルクリック
        /// </summary>
        protected override void OnWindowClose()
        {
            // This path shows no prompt, unlike OnCancel. The base handler runs first, and then
            // the close is requested with false, the same argument OnCancel passes on Yes.
            base.OnWindowClose();
            RaiseCloseRequest(false);
            return;
        }

        #endregion

        #region Initialize data
        /// <summary>
        /// [Dependency] makes Unity set this property when the container builds the instance. An
        /// instance created with new leaves it null.
        /// </summary>
        [Dependency]
        public Obtato.Seikyu.Presentation.Dialog.WaitingViewModel WaitingViewModel
        {
            get;
            set;
        }

        #endregion

        /// <summary>
        /// 心理改ページ押下
        /// </summary>
        public SimpleCommand<object, object> PreviousButtonCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 閉じる
        /// </summary>
        public SimpleCommand<object, EventToCommandArgs> CancelButtonCommand
        {
            // Bound with EventToCommandArgs so that OnCancel can reach the CancelEventArgs of the
            // event that fired it.
            get;
            private set;
        }

        /// <summary>
        /// ローディング
        /// </summary>
        public SimpleCommand<object, object> LoadedWindowCommand
        {
            // Invokes OnWindowLoaded. The page flags remain false until this command fires.
            get;
            private set;
        }

        /// <summary>
        /// 完了
        /// </summary>
        public SimpleCommand<object, object> CloseWindowCommand
        {
            // Invokes OnWindowClose, which closes without asking for confirmation.
            get;
            private set;
        }
    }
}
