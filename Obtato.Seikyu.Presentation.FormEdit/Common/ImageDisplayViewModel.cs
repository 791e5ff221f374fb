/*
 * Backs a dialog for picking one image of a given use type. Setting UseType queries the image DAO
 * for images of that type, wraps each with its decoded bitmap in ImageModels and selects the one
 * matching ImageID if it is visible, so ImageID must be set first for a preselection. Adding reads
 * a file chosen through IDialogService, rejects files that cannot be read or decoded or that
 * exceed 10 MiB, shortens long names, stores the image through the DAO and appends it to the list.
 * Deleting hides the selected image by saving it with Visible false. OK and double click copy the
 * selection into ReturnImageInfo before asking to close; cancel closes without it.
 */
using Unity;
using Slf;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Media;
using YSeikyu = Obtato.Seikyu;
using Obtato.Seikyu.Presentation.Properties;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// 画像表示ViewModel
    /// </summary>
    internal class ImageDisplayViewModel : ChildViewModelBase
    {
        #region 定数

        /// <summary>
        /// Maximum length in characters of a stored file name, extension included; enforced when an
        /// image is added.
        /// </summary>
        private const int FileNameLimit = 50;

        #endregion

        #region フィールド

        /* 項目に表示する値/セット情報 */

        //画像
        private ImageDisplayModel _selectedImage;
        /// <summary>
        /// Change event args are kept in static fields, so every notification for a property reuses
        /// one instance shared by all view models of this type.
        /// </summary>
        private static PropertyChangedEventArgs _selectedImageArgs = ObservableHelper.CreateArgs<ImageDisplayViewModel>(x => x.SelectedImage);

        //セットする値
        private Obtato.Seikyu.Model.Image _returnImageInfo;
        private static PropertyChangedEventArgs _returnImageInfoArgs = ObservableHelper.CreateArgs<ImageDisplayViewModel>(x => x.ReturnImageInfo);

        //コレクションリスト
        private ObservableCollection<ImageDisplayModel> _imageModels;
        private static PropertyChangedEventArgs _imageModelsArgs = ObservableHelper.CreateArgs<ImageDisplayViewModel>(x => x.ImageModels);

        /* フォーカス */
        //次へボタンのフォーカス
        private bool _isNextFocused;
        private static PropertyChangedEventArgs _isNextFocusedChangeArgs = ObservableHelper.CreateArgs<ImageDisplayViewModel>(x => x.IsNextFocused);

        //画像追加ボタンのフォーカス
        private bool _addImageButtonFocus;
        private static PropertyChangedEventArgs _addImageButtonFocusChangeArgs = ObservableHelper.CreateArgs<ImageDisplayViewModel>(x => x.AddImageButtonFocus);

        //表示画像ID
        private Guid? _imageID;
        private static PropertyChangedEventArgs _imageIDArgs = ObservableHelper.CreateArgs<ImageDisplayViewModel>(x => x.ImageID);

        private ImageUseType _useType;
        private static PropertyChangedEventArgs _useTypeArgs = ObservableHelper.CreateArgs<ImageDisplayViewModel>(x => x.UseType);

        #endregion

        #region プロパティー

        /// <summary>
        /// ウィンドウタイトル
        /// </summary>
        public string WindowTitle
        {
            // Set once in the constructor from the application name resource.
            get;
            private set;
        }

        /// <summary>
        /// 選択画像
        /// </summary>
        public ImageDisplayModel SelectedImage
        {
            get
            {
                return _selectedImage;
            }
            set
            {
                if (_selectedImage != value)
                {
                    _selectedImage = value;
                    NotifyPropertyChanged(_selectedImageArgs);
                }
            }
        }

        /// <summary>
        /// 戻り値
        /// </summary>
        public YSeikyu.Model.Image ReturnImageInfo
        {
            get
            {
                return _returnImageInfo;
            }
            set
            {
                // Reference comparison; ReturnImageInfo stays null when the dialog closes by
                // cancel, or by OK with nothing selected.
                if (_returnImageInfo != value)
                {
                    _returnImageInfo = value;
                    NotifyPropertyChanged(_returnImageInfoArgs);
                }
            }
        }

        /// <summary>
        /// 画像
        /// </summary>
        public ObservableCollection<ImageDisplayModel> ImageModels
        {
            get
            {
                return _imageModels;
            }
            set
            {
                if (_imageModels != value)
                {
                    _imageModels = value;
                    NotifyPropertyChanged(_imageModelsArgs);
                }
            }
        }

        /// <summary>
        /// 次ボタンフォーカス
        /// </summary>
        public bool IsNextFocused
        {
            get
            {
                return _isNextFocused;
            }
            set
            {
                // Notifies only on a change, so setting true while the flag is already true raises
                // no event.
                if (_isNextFocused != value)
                {
                    _isNextFocused = value;
                    NotifyPropertyChanged(_isNextFocusedChangeArgs);
                }
            }
        }

        /// <summary>
        /// 画像追加ボタンフォーカス
        /// </summary>
        public bool AddImageButtonFocus
        {
            get
            {
                return _addImageButtonFocus;
            }
            set
            {
                if (_addImageButtonFocus != value)
                {
                    _addImageButtonFocus = value;
                    NotifyPropertyChanged(_addImageButtonFocusChangeArgs);
                }
            }
        }

        /// <summary>
        /// 表示画像を特定するID
        /// </summary>
        public Guid? ImageID
        {
            get
            {
                return _imageID;
            }
            set
            {
                // Lifted Guid? comparison: null equals null, and null differs from any value.
                if (_imageID != value)
                {
                    _imageID = value;
                    NotifyPropertyChanged(_imageIDArgs);
                }
            }
        }

        public ImageUseType UseType
        {
            get
            {
                return _useType;
            }
            set
            {
                // Unlike the other setters there is no equality check: each assignment, even of
                // the same value, runs ImageInitialize, which adds the query results to
                // ImageModels without clearing it, then notifies.
                _useType = value;
                this.ImageInitialize(this.ImageID, _useType);
                NotifyPropertyChanged(_useTypeArgs);
            }
        }

        #endregion

        /// <summary>
        /// コンストラクター
        /// </summary>
        public ImageDisplayViewModel()
        {
            // The collection exists before any UseType assignment, since ImageInitialize only adds
            // to it.
            ImageModels = new ObservableCollection<ImageDisplayModel>();

            LoadedWindowCommand = new SimpleCommand<object, object>(OnLoadedWindow);
            CloseWindowCommand = new SimpleCommand<object, object>(OnCancel);
            AddImageDialogCommand = new SimpleCommand<object, object>(OnShowReferDialog);
            DeleteImageCommand = new SimpleCommand<object, object>(OnDeleteImage);
            SettingImageCommand = new SimpleCommand<object, object>(OnOK);
            ImageDoubleClickCommand = new SimpleCommand<object, object>(OnImageDoubleClick);
            // The logger is resolved once here and used by the load, add and delete handlers.
            this.Logger = UnitySingleton.Instance.Container.Resolve<ILogger>();
            this.WindowTitle = YSeikyu.Presentation.Properties.Resources.ApplicationName;
        }

        #region COMMAND登録
        /// <summary>
        /// ロードイベント
        /// </summary>
        public ICommand LoadedWindowCommand { get; private set; }
        /// <summary>
        /// 閉じるボタンイベント
        /// </summary>
        public SimpleCommand<object, object> CloseWindowCommand { get; set; }
        /// <summary>
        ///画像追加ボタンイベント
        /// </summary>
        public SimpleCommand<object, object> AddImageDialogCommand { get; set; }
        /// <summary>
        ///画像削除ボタンイベント
        /// </summary>
        public SimpleCommand<object, object> DeleteImageCommand { get; set; }
        /// <summary>
        ///画像設定ボタンイベント
        /// </summary>
        public SimpleCommand<object, object> SettingImageCommand { get; set; }
        /// <summary>
        /// 画像ダブルクリックイベント
        /// </summary>
        public SimpleCommand<object, object> ImageDoubleClickCommand { get; set; }
        #endregion

        #region 初期化処理

        /// <summary>
        /// 画像初期化
        /// </summary>
        /// <param name="imageId">初期表示する画像Id</param>
        /// <param name="useType">画像の用途</param>
        private void ImageInitialize(Guid? imageId, ImageUseType useType)
        {
            // The DAO is resolved from the container on every call rather than kept in a field.
            IDaoManager httpClient = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
            IImageDao daoImage = httpClient.GetDao<IImageDao>();
            try
            {
                // The use type filter is applied to the query and ToList runs it once before the
                // loop. Example: with ImageID X and three images of this type, all three are
                // added, hidden ones included, but SelectedImage becomes the one whose ID is X
                // only if its Visible is true.
                foreach (Image image in
                    daoImage.GetQuery().Where(o => o.UseType == useType).ToList<Image>())
                {
                    ImageDisplayModel newModel = new ImageDisplayModel();
                    newModel.Image = image;
                    newModel.ImageUri = newModel.Image.ImageData.ToBitmapImage();
                    if (imageId.HasValue && image.ID == imageId.Value && newModel.Image.Visible)
                    {
                        //選択しているかどうか
                        this.SelectedImage = newModel;
                    }
                    ImageModels.Add(newModel);
                }
            }
            catch (Seikyu.BizLogic.Data.DataSource.DataAccessException)
            { }
        }
        #endregion

        #region CommandExecute

        /// <summary>
        /// 参照ダイアログ表示イベント
        /// </summary>
        /// <param name="sender"></param>
        private void OnShowReferDialog(object sender)
        {
            this.Logger.Info("画像の追加");

            var dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            var description = "ファイルを開く";
            var filter = "画像ファイル (*.bmp, *.jpeg, *.jpg, *.gif, *.png)|*.bmp;*.jpeg;*.jpg;*.gif;*.png";
            var initialDirectory = string.Empty;
            var defaultExt = string.Empty;
            // currentFile starts as the My Pictures folder and is passed by ref; after OK it holds
            // the chosen file's path.
            string currentFile = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
            DialogResult result = dialog.ShowReferDialog(initialDirectory, description, defaultExt, filter, ref currentFile);
            if (DialogResult.OK == result)
            {
                try
                {
                    IDaoManager httpClient = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    IImageDao daoImage = httpClient.GetDao<IImageDao>();

                    Byte[] imageData = null;
                    ImageSource uri = null;

                    // Any failure to read or decode the file ends the add with an error message
                    // and stores nothing.
                    try
                    {
                        imageData = File.ReadAllBytes(currentFile);
                        uri = imageData.ToBitmapImage();
                        if (uri == null)
                        {
                            // A null bitmap from ToBitmapImage is treated like a read failure by
                            // throwing into the catch below.
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        this.Logger.Error("ファイルが読み込めませんでした。");
                        dialog.Show(YSeikyu.Presentation.Properties.Resources.Message004_M029, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                    string fileName = System.IO.Path.GetFileName(currentFile);
                    string extension = System.IO.Path.GetExtension(fileName);
                    // Names over the limit keep their extension and lose the end of the stem.
                    // Example: a 60 character name ending in .png loses the 4 character extension,
                    // the 56 character stem is cut to 46 and .png is added back, giving exactly
                    // 50.
                    if (fileName.Length > FileNameLimit)
                    {
                        // Only the trailing extension is removed; other occurrences of the same
                        // text stay in the stem.
                        if (extension.Length != 0)
                        {
                            fileName = fileName.Substring(0, fileName.Length - extension.Length);
                        }
                        fileName = fileName.Substring(0, FileNameLimit - extension.Length) + extension;
                    }
                    // The limit is 10 × 1,048,576 = 10,485,760 bytes; a file of exactly that size
                    // is accepted. The check runs after the whole file has been read and decoded.
                    if (imageData.Length > 1048576 * 10)
                    {
                        dialog.Show(YSeikyu.Presentation.Properties.Resources.Message004_M047, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return;
                    }

                    Image imageModel = new Seikyu.Model.Image();
                    // A new ID is generated for every added file, so adding the same file twice
                    // creates two records.
                    imageModel.ID = Guid.NewGuid();
                    imageModel.Name = fileName;
                    imageModel.UseType = this.UseType;
                    imageModel.ImageData = imageData;
                    // The record is created before the list entry; if Create throws a
                    // DataAccessException, the catch below skips adding it to ImageModels.
                    daoImage.Create(imageModel);

                    ImageDisplayModel newModel = new ImageDisplayModel();
                    newModel.ImageUri = uri;
                    newModel.Image = imageModel;
                    // IsSelected is set on the new entry, but SelectedImage is not changed here.
                    newModel.IsSelected = true;
                    this.ImageModels.Add(newModel);
                }
                catch (Seikyu.BizLogic.Data.DataSource.DataAccessException)
                { }
            }
            // Runs whatever the dialog result: focus goes to the next button when an image is
            // selected, otherwise to the add button.
            if (this.SelectedImage != null)
            {
                IsNextFocused = true;
            }
            else
            {
                this.AddImageButtonFocus = true;
            }
        }

        private void OnDeleteImage(object sender)
        {
            // Without a selection nothing is logged or asked.
            if (this.SelectedImage == null)
            {
                return;
            }
            this.Logger.Info("画像の削除");

            var dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            dialog = UnitySingleton.Instance.Container.Resolve<IDialogService>();
            // Only a Yes from the ShowG901 confirmation proceeds.
            MessageBoxResult result = dialog.ShowG901("画像");

            if (result == MessageBoxResult.Yes)
            {
                try
                {
                    IDaoManager httpClient = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                    IImageDao daoImage = httpClient.GetDao<IImageDao>();
                    // The record is hidden rather than removed: Visible is set to false and saved,
                    // and the entry stays in ImageModels.
                    this.SelectedImage.Image.Visible = false;
                    daoImage.Update(this.SelectedImage.Image);
                    // The selection is cleared only after Update returns without a
                    // DataAccessException.
                    this.SelectedImage = null;

                }
                catch (Seikyu.BizLogic.Data.DataSource.DataAccessException)
                { }
            }
        }

        /// <summary>
        /// OKボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        private void OnOK(object sender)
        {
            // With no selection ReturnImageInfo keeps its previous value and the dialog still
            // closes.
            if (SelectedImage != null)
            {
                ReturnImageInfo = SelectedImage.Image;
            }
            RaiseCloseRequest(false);
        }

        /// <summary>
        /// 画像ダブルクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        private void OnImageDoubleClick(object sender)
        {
            // Unlike OK, a double click with no selection does nothing and keeps the dialog open.
            if (SelectedImage != null)
            {
                ReturnImageInfo = SelectedImage.Image;
                RaiseCloseRequest(false);
            }
        }

        /// <summary>
        /// ロード時イベント
        /// </summary>
        /// <param name="args"></param>
        private void OnLoadedWindow(object args)
        {
            this.Logger.Info("画像の表示");
        }
        /// <summary>
        /// キャンセルボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        private void OnCancel(object sender)
        {
            // Cancel leaves ReturnImageInfo untouched; all three close paths pass the same false
            // argument.
            RaiseCloseRequest(false);
        }
        #endregion

        #region データバインド用プロパティー

        /// <summary>
        /// グリッドデータソース
        /// </summary>
        public class ImageDisplayModel
        {
            /// <summary>
            /// 画像URI
            /// </summary>
            public ImageSource ImageUri { get; set; }
            /// <summary>
            /// 画像データ
            /// </summary>
            public Obtato.Seikyu.Model.Image Image { get; set; }
            /// <summary>
            /// 選択フラグ
            /// </summary>
            public bool IsSelected { get; set; }
        }
        #endregion
    }
}
