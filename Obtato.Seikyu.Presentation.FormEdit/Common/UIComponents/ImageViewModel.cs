/*
 * View model for an image item on a form layout, pairing the panel's size and border lines with an
 * image loaded from the database by GUID. Setting Id drives the image: the setter calls
 * OnIdChanged, which fetches the row, fills ImageUri, ImageName and the base size, and records
 * success in IsSuccessBitmap. Load copies an ImagePanel model into these properties and Save
 * writes them back, converting each border edge and corner between line models and
 * LineArgsViewModel. RestoreImageSizeCommand resets Width and Height to the loaded image's own
 * size.
 */
using System;
using System.Linq;
using System.Windows.Media;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents
{
    public class ImageViewModel : FormItemViewModel, IBoxBorder, ILineStyle, IImage
    {
        #region プロパティ変更通知情報

        /// <summary>
        /// These event args are created once per type, so each setter raises PropertyChanged
        /// without building a new args object.
        /// </summary>
        private static readonly System.ComponentModel.PropertyChangedEventArgs _imageUriChangeArgs = ObservableHelper.CreateArgs<ImageViewModel>(x => x.ImageUri);
        private static readonly System.ComponentModel.PropertyChangedEventArgs _imageNameChangeArgs = ObservableHelper.CreateArgs<ImageViewModel>(x => x.ImageName);
        private static readonly System.ComponentModel.PropertyChangedEventArgs _boxBorderChangeArgs = ObservableHelper.CreateArgs<ImageViewModel>(x => x.BoxBorder);
        private static readonly System.ComponentModel.PropertyChangedEventArgs _idChangeArgs = ObservableHelper.CreateArgs<ImageViewModel>(x => x.Id);
        private static readonly System.ComponentModel.PropertyChangedEventArgs _isUseLineChangeArgs = ObservableHelper.CreateArgs<ImageViewModel>(x => x.IsUseLine);
        private static readonly System.ComponentModel.PropertyChangedEventArgs _lineArgsChangeArgs = ObservableHelper.CreateArgs<ImageViewModel>(x => x.LineArgs);
        private static readonly System.ComponentModel.PropertyChangedEventArgs _baseHeightChangeArgs = ObservableHelper.CreateArgs<ImageViewModel>(x => x.BaseHeight);
        private static readonly System.ComponentModel.PropertyChangedEventArgs _baseWidthChangeArgs = ObservableHelper.CreateArgs<ImageViewModel>(x => x.BaseWidth);

        #endregion プロパティ変更通知情報

        #region フィールド

        private ImageSource _imageUri;
        private string _imageName;
        private BoxBorderArgsViewModel _boxBorder;
        /// <summary>
        /// This starts at a value other than Guid.Empty, so Initialize's assignment of Guid.Empty
        /// passes the change check in Id's setter and runs OnIdChanged. If it also started at
        /// Guid.Empty, no image lookup would run for a new item.
        /// </summary>
        private Guid _id = new Guid("00000000-0000-0000-0000-000000000001");
        private bool _isUseLine = true;
        private LineArgsViewModel _lineArgs;
        private double _baseHeight;
        private double _baseWidth;

        #endregion フィールド

        public ImageViewModel()
        {
            this.InitializeCommand();
        }

        #region プロパティ

        public ImageSource ImageUri
        {
            get
            {
                return _imageUri;
            }
            set
            {
                if (_imageUri != value)
                {
                    _imageUri = value;

                    this.NotifyPropertyChanged(_imageUriChangeArgs);
                }
            }
        }

        public string ImageName
        {
            get
            {
                return _imageName;
            }
            set
            {
                if (_imageName != value)
                {
                    _imageName = value;

                    NotifyPropertyChanged(_imageNameChangeArgs);
                }
            }
        }

        /// <summary>
        /// Image取得に成功
        /// </summary>
        public bool IsSuccessBitmap { get; private set; }

        /// <summary>
        /// 枠線情報を取得または設定します。
        /// </summary>
        public BoxBorderArgsViewModel BoxBorder
        {
            get
            {
                return _boxBorder;
            }
            set
            {
                if (_boxBorder != value)
                {
                    _boxBorder = value;

                    NotifyPropertyChanged(_boxBorderChangeArgs);
                }
            }
        }

        /// <summary>
        /// 画像ＩＤを取得または設定します。
        /// </summary>
        public Guid Id
        {
            get
            {
                return _id;
            }
            set
            {
                // Assigning the same GUID again does nothing, so OnIdChanged and its database
                // query run only on a real change.
                if (_id != value)
                {
                    _id = value;
                    // OnIdChanged runs before the Id notification, so listeners reacting to Id
                    // already see the new ImageUri, ImageName and base size.
                    this.OnIdChanged();

                    this.NotifyPropertyChanged(_idChangeArgs);
                }
            }
        }

        /// <summary>
        /// 罫線を使用するかどうかを取得または設定します。
        /// </summary>
        public bool IsUseLine
        {
            get
            {
                return _isUseLine;
            }
            set
            {
                if (_isUseLine != value)
                {
                    _isUseLine = value;

                    NotifyPropertyChanged(_isUseLineChangeArgs);
                }
            }
        }

        /// <summary>
        /// 画像の横にある罫線を取得または設定します。
        /// </summary>
        public LineArgsViewModel LineArgs
        {
            get
            {
                return _lineArgs;
            }
            set
            {
                if (_lineArgs != value)
                {
                    _lineArgs = value;

                    NotifyPropertyChanged(_lineArgsChangeArgs);
                }
            }
        }

        /// <summary>
        /// BaseHeight and BaseWidth hold the natural size of the image, taken from ImageUri in
        /// OnIdChanged. RestoreImageSize copies them back to Height and Width.
        /// </summary>
        public double BaseHeight
        {
            get
            {
                return _baseHeight;
            }
            set
            {
                if (_baseHeight != value)
                {
                    _baseHeight = value;

                    NotifyPropertyChanged(_baseHeightChangeArgs);
                }
            }
        }

        public double BaseWidth
        {
            get
            {
                return _baseWidth;
            }
            set
            {
                if (_baseWidth != value)
                {
                    _baseWidth = value;

                    NotifyPropertyChanged(_baseWidthChangeArgs);
                }
            }
        }

        #endregion プロパティ

        #region コマンドプロパティ

        public SimpleCommand<object, object> RestoreImageSizeCommand
        {
            get;
            private set;
        }

        #endregion コマンドプロパティ

        #region ﾊﾟﾌﾞﾘｯｸ ﾒｿｯﾄﾞ

        /// <summary>
        /// A new image item gets solid black default lines and Id is cleared to Guid.Empty. That Id
        /// change runs a lookup for the empty ID, which ends in the fallback image unless a row
        /// with that ID exists.
        /// </summary>
        public override void Initialize(LayoutControlType controlType)
        {
            base.Initialize(controlType);
            this.LineArgs = this.CreateLineArgs();
            this.BoxBorder = this.CreateBoxBorder();
            this.Id = Guid.Empty;
        }

        public override void Save()
        {
            // A view model with no model gets a fresh ImagePanel here, before base.Save, so
            // base.Save and the cast below find a model to use.
            if (this.Model == null)
            {
                _model = new ImagePanel();
            }
            base.Save();
            var model = this.Model as ImagePanel;
            // If the model is another panel type, the cast gives null and none of the
            // image-specific fields are written.
            if (model == null)
            {
                return;
            }
            model.Width = this.Width;
            model.Height = this.Height;
            model.ID = this.Id;
            // The four edges and four corners are converted one by one, and VerticalLineArgs is
            // not written. BoxBorder must be non-null here, as Initialize or Load leave it.
            model.LeftLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.LeftLineArgs);
            model.TopLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.TopLineArgs);
            model.RightLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.RightLineArgs);
            model.BottomLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.ButtomLineArgs);
            model.LeftTopArcLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.TopLeftCornerLineArgs);
            model.RightTopArcLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.TopRightCornerLineArgs);
            model.RightBottomArcLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.ButtomRightCornerLineArgs);
            model.LeftBottomArcLine = LineArgsViewModelHelper.ToLine(this.BoxBorder.ButtomLeftCornerLineArgs);
        }

        public void RestoreImageSize()
        {
            // If the image failed to load, BaseHeight and BaseWidth were not refreshed, so the
            // resize is skipped. Example: a 200×100 image was loaded and the box was stretched to
            // 400×50; this sets Height to 100 and Width to 200.
            if (!this.IsSuccessBitmap)
            {
                return;
            }

            this.Height = BaseHeight;
            this.Width = BaseWidth;
        }

        #endregion ﾊﾟﾌﾞﾘｯｸ ﾒｿｯﾄﾞ

        #region ﾌﾟﾛﾃｸﾃｯﾄﾞ&ｲﾝﾀｰﾅﾙ ﾒｿｯﾄﾞ

        protected override void Load()
        {
            base.Load();
            var model = this.Model as ImagePanel;
            if (model == null)
            {
                return;
            }
            base.LayoutControlType = LayoutControlType.Image;
            this.Width = model.Width;
            this.Height = model.Height;
            // Assigning Id reloads the picture only if model.ID differs from the current Id. A
            // view model already holding that ID keeps its current image.
            this.Id = model.ID;
            // Save does not write LineArgs, so on load it is rebuilt as solid black.
            this.LineArgs = this.CreateLineArgs();
            // The corner mapping mirrors Save, for example LeftTopArcLine to
            // TopLeftCornerLineArgs, so a save and load round trip keeps every edge and corner in
            // place.
            this.BoxBorder = new BoxBorderArgsViewModel()
            {
                LeftLineArgs = LineHelper.ToLineArgsViewModel(model.LeftLine),
                TopLineArgs = LineHelper.ToLineArgsViewModel(model.TopLine),
                RightLineArgs = LineHelper.ToLineArgsViewModel(model.RightLine),
                ButtomLineArgs = LineHelper.ToLineArgsViewModel(model.BottomLine),
                TopLeftCornerLineArgs = LineHelper.ToLineArgsViewModel(model.LeftTopArcLine),
                TopRightCornerLineArgs = LineHelper.ToLineArgsViewModel(model.RightTopArcLine),
                ButtomRightCornerLineArgs = LineHelper.ToLineArgsViewModel(model.RightBottomArcLine),
                ButtomLeftCornerLineArgs = LineHelper.ToLineArgsViewModel(model.LeftBottomArcLine),
            };
        }

        /// <summary>
        /// The data-access manager is resolved from the Unity container on every ID change. The
        /// image for the current Id is then fetched, and any failure falls back to the error image.
        /// </summary>
        protected virtual void OnIdChanged()
        {
            var daoManager = UnityContainerExtensions.Resolve<IDaoManager>(UnitySingleton.Instance.Container);

            Action loadBitmapImageDefault = () =>
            {
                try
                {
                    var defaultDao = daoManager.GetDao<IImageDao>(true);
                    // The fallback is the row with SystemID.ImageIDError. A DataAccessException
                    // here is swallowed and ImageUri keeps its previous value, but any other
                    // exception propagates out of the Id setter.
                    var defaultImage = defaultDao.GetQuery().Where(o => o.ID == SystemID.ImageIDError).AsEnumerable().Take(1).FirstOrDefault();
                    if (defaultImage != null)
                    {
                        ImageUri = ImageHelper.ToBitmapImage(defaultImage.ImageData);
                    }
                }
                catch (DataAccessException)
                {
                }
                // This stays false even when the error image loaded, so RestoreImageSize does
                // nothing and the base size keeps its previous values.
                this.IsSuccessBitmap = false;
            };

            try
            {
                var dao = daoManager.GetDao<IImageDao>();
                // If no row has this ID, FirstOrDefault returns null and reading ImageData throws.
                // The catch below turns that, or any exception from ImageHelper, into the fallback
                // path.
                var image = dao.GetQuery().Where(p => p.ID == Id).AsEnumerable().Take(1).FirstOrDefault();
                ImageUri = ImageHelper.ToBitmapImage(image.ImageData);
                ImageName = image.Name;
                this.BaseHeight = ImageUri.Height;
                this.BaseWidth = ImageUri.Width;
                // This is set last, so a throw on any earlier step leaves IsSuccessBitmap false
                // through the fallback.
                this.IsSuccessBitmap = true;
            }
            catch
            {
                loadBitmapImageDefault();
            }
        }

        #endregion ﾌﾟﾛﾃｸﾃｯﾄﾞ&ｲﾝﾀｰﾅﾙ ﾒｿｯﾄﾞ

        #region ﾌﾟﾗｲﾍﾞｰﾄ ﾒｿｯﾄﾞ

        /// <summary>
        /// SimpleCommand 初期化
        /// </summary>
        private void InitializeCommand()
        {
            this.RestoreImageSizeCommand = new SimpleCommand<object, object>(this.OnRestoreImageSizeExecuted);
        }

        /// <summary>
        /// 画像サイズを選択された画像のサイズに戻す。
        /// </summary>
        /// <param name="arg"></param>
        private void OnRestoreImageSizeExecuted(object arg)
        {
            this.RestoreImageSize();
        }

        private BoxBorderArgsViewModel CreateBoxBorder()
        {
            var boxBorder = new BoxBorderArgsViewModel();
            // A factory is used rather than one shared instance, so each edge and corner gets its
            // own LineArgsViewModel and editing one does not change the others.
            Func<LineArgsViewModel> lineArgs = () => new LineArgsViewModel()
            {
                LineBrush = Brushes.Black,
                LineType = LineType.Solid,
            };
            boxBorder.LeftLineArgs = lineArgs();
            boxBorder.TopLineArgs = lineArgs();
            boxBorder.RightLineArgs = lineArgs();
            boxBorder.ButtomLineArgs = lineArgs();
            boxBorder.VerticalLineArgs = null;
            boxBorder.TopLeftCornerLineArgs = lineArgs();
            boxBorder.TopRightCornerLineArgs = lineArgs();
            boxBorder.ButtomRightCornerLineArgs = lineArgs();
            boxBorder.ButtomLeftCornerLineArgs = lineArgs();
            return boxBorder;
        }

        private LineArgsViewModel CreateLineArgs()
        {
            return new LineArgsViewModel()
            {
                LineBrush = Brushes.Black,
                LineType = LineType.Solid,
            };
        }

        #endregion ﾌﾟﾗｲﾍﾞｰﾄ ﾒｿｯﾄﾞ
    }
}
