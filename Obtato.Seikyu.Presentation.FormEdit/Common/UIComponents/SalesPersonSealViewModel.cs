/*
 * Holds the issuer seal settings for the form editor, where the seal is either an image or a seal
 * string. Assigning Model runs Load, which copies the model into Id, SealString and IsImage, and
 * Save copies them back. The property change hooks keep the two kinds apart: choosing an image
 * clears the string and loads its icon from the image data access object, and a non-empty string
 * turns IsImage off. The file button's command opens an image picker and writes the chosen ID into
 * Id, which starts the same hooks.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Unity;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.PresentationCore.Commands;
using System.Windows.Input;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    /// <summary>
    /// 発行者印ViewModel
    /// </summary>
    public class SalesPersonSealViewModel : FormEditChildViewModel
    {
        #region Contructor

        /// <summary>
        /// コンストラクタ　
        /// </summary>
        public SalesPersonSealViewModel()
        {
            // The command is built here because its setter is private and nothing else in the
            // class assigns it, so it must exist before a view binds to it.
            InitializeCommandFunction();
        }


        /// <summary>
        /// コマンドの機能を初期化するメソッド
        /// </summary>
        private void InitializeCommandFunction()
        {
            //ファイル設定ボタンの機能
            ShowImageSelectDialogComamnd = new SimpleCommand<object, object>(this.ShowImageSelectDialog);
        }

        #endregion

        #region Commands

        /// <summary>
        /// ファイルを選択するコマンドを取得します
        /// </summary>
        public ICommand ShowImageSelectDialogComamnd
        {
            get;
            private set;
        }

        /// <summary>
        /// 画像を選択するコマンドのコマンド実行先
        /// </summary>
        /// <param name="obj"></param>
        private void ShowImageSelectDialog(object obj)
        {
            // The dialog service comes from the Unity container each time the command runs, and it
            // is not cached. The current Id is passed so the picker can show the image that is
            // selected now.
            var dialogService = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<Presentation.Dialog.IDialogService>();
            var result = Dialog.IDialogServiceHelper.ShowImageDisplay(dialogService, this.Id, Obtato.Seikyu.Model.ImageUseType.PublisherName); 
            // A null result leaves Id as it is, so the current image stays selected. Any other
            // result goes through the Id setter, which clears SealString and loads the icon.
            if (result != null)
            {
                this.Id = result.ID;
            }
        }

        #endregion
        /// <summary>
        /// Save assigns this field directly when no model exists, so creating a model there neither
        /// runs Load nor raises the Model change notification.
        /// </summary>
        protected SalesPersonSeal _model;

        /// <summary>
        /// 保持モデルを取得・設定します。
        /// </summary>
        public SalesPersonSeal Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    _model = value;

                    // Load runs before the Model notification, so Id, SealString and IsImage
                    // already hold the new model's values when listeners react. A null model
                    // leaves them unchanged.
                    Load();

                    NotifyPropertyChanged(_modelChangeArgs);
                }
            }
        }

        private static PropertyChangedEventArgs _modelChangeArgs = ObservableHelper.CreateArgs<SalesPersonSealViewModel>(x => x.Model);

        private Guid? _id;

        /// <summary>
        /// イメージID
        /// </summary>
        [BizLogic.Undo.Hierarchy(StatusType = BizLogic.Undo.TargetType.UIState)]
        public Guid? Id
        {
            get
            {
                return _id;
            }
            set
            {
                if (_id != value)
                {
                    _id = value;

                    // OnIdChanged runs before the Id notification, so IsImage, SealString and
                    // SealIconSource raise their own notifications first.
                    OnIdChanged();

                    NotifyPropertyChanged(_idChangeArgs);
                }
            }
        }

        private static PropertyChangedEventArgs _idChangeArgs = ObservableHelper.CreateArgs<SalesPersonSealViewModel>(x => x.Id);

        private string _sealString;

        /// <summary>
        /// 発行者印文字
        /// </summary>
        [BizLogic.Undo.Hierarchy(StatusType = BizLogic.Undo.TargetType.Data)]

        public string SealString
        {
            get
            {
                return _sealString;
            }

            set
            {
                if (_sealString != value)
                {
                    _sealString = value;

                    // A non-empty string switches IsImage to false, but Id is kept.
                    OnSealStringChanged();

                    NotifyPropertyChanged(_sealStringChangeArgs);
                }
            }
        }

        private static PropertyChangedEventArgs _sealStringChangeArgs = ObservableHelper.CreateArgs<SalesPersonSealViewModel>(x => x.SealString);

        private bool _isImage;

        /// <summary>
        /// 印タイプ
        /// </summary>
        [BizLogic.Undo.Hierarchy(StatusType = BizLogic.Undo.TargetType.Data)]
        public bool IsImage
        {
            get
            {
                return _isImage;
            }

            set
            {
                if (_isImage != value)
                {
                    _isImage = value;

                    NotifyPropertyChanged(__isImageChangeArgs);
                }
            }
        }

        private static PropertyChangedEventArgs __isImageChangeArgs = ObservableHelper.CreateArgs<SalesPersonSealViewModel>(x => x.IsImage);

        private System.Windows.Media.ImageSource _sealIconSource;

        /// <summary>
        /// アイコン画像
        /// </summary>
        [BizLogic.Undo.Hierarchy(StatusType = BizLogic.Undo.TargetType.UIState)]
        public System.Windows.Media.ImageSource SealIconSource
        {
            get
            {
                return _sealIconSource;
            }

            set
            {
                if (_sealIconSource != value)
                {
                    _sealIconSource = value;
                    NotifyPropertyChanged(_sealIconUriChangeArgs);
                }
            }
        }

        private static PropertyChangedEventArgs _sealIconUriChangeArgs = ObservableHelper.CreateArgs<SalesPersonSealViewModel>(x => x.SealIconSource);

        /// <summary>
        /// 設定を保存します。
        /// </summary>
        public void Save()
        {
            if (Model == null)
            {
                // Only the field is set here, because going through the setter would run Load on
                // the empty model and overwrite the values that are about to be saved.
                _model = new SalesPersonSeal();
            }

            Model.ImageID = this.Id;
            Model.SealString = this.SealString;
            Model.IsImage = this.IsImage;
        }

        protected void Load()
        {
            if (Model == null)
                return;

            // The order matters. For a model with ImageID g, SealString "x" and IsImage true,
            // setting Id sets IsImage true and clears SealString. Setting SealString to "x" then
            // sets IsImage false. The last line sets IsImage to true again, so the stored flag
            // always wins.
            this.Id = Model.ImageID;
            this.SealString = Model.SealString;
            this.IsImage = Model.IsImage;
        }

        protected virtual void OnSealStringChanged()
        {
            // Null or empty strings leave IsImage unchanged.
            if (!string.IsNullOrEmpty(this.SealString))
                this.IsImage = false;
        }

        protected virtual void OnIdChanged()
        {
            // Setting Id to null turns IsImage off but does not clear SealIconSource, so the old
            // icon stays in place.
            this.IsImage = this.Id.HasValue;

            if (Id.HasValue)
            {
                // Setting SealString to null does not change IsImage back, because
                // OnSealStringChanged acts only on non-empty strings.
                this.SealString = null;

                try
                {
                    var manager = BizLogic.DI.UnitySingleton.Instance.Container.Resolve<BizLogic.Data.DataSource.IDaoManager>();
                    var imageDao = manager.GetDao<BizLogic.Data.DataSource.IImageDao>();
                    // First throws if no image has this ID. That exception, like any failure in
                    // resolving the data access object or converting the bytes, is caught and
                    // ignored, and SealIconSource keeps its previous value.
                    var image = imageDao.GetQuery()
                        .Where(i => i.ID == Id)
                        .AsEnumerable()
                        .Take(1)
                        .First();
                    this.SealIconSource = Helpers.ImageHelper.ToBitmapImage(image.ImageData);
                }
                catch { }
            }
        }

        protected override void OnDispose()
        {
            // The model reference is dropped only after the base class has finished disposing.
            base.OnDispose();
            this._model = null;
        }


    }
}
