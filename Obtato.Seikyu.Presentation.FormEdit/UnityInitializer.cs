/*
 * Registers the form-editing view models and dialog views with the shared Unity container. The
 * interface mappings use RegisterType with no lifetime, so each resolve creates a new instance.
 * The views are registered by name with IUIVisualizerService, which must already be registered in
 * the container when Initialize runs.
 */
namespace Obtato.Seikyu.Presentation.FormEdit
{
    using Obtato.Seikyu.BizLogic.DI;
    using Obtato.Seikyu.Presentation.Dialog;
    using Obtato.Seikyu.Presentation.FormEdit.Common;
    using Obtato.Seikyu.Presentation.FormEdit.LayoutProperty;
    using Obtato.Seikyu.PresentationCore.ViewModels.FormEdit;
    using Unity;

    /// <summary>
    /// 帳票編集の DI 登録。起動時に DIInitializer が名前で読み込んで実行します。
    /// </summary>
    public class UnityInitializer : IDIInitializer
    {
        /// <summary>
        /// 帳票編集の画面とダイアログを登録します。
        /// </summary>
        public void Initialize()
        {
            var container = UnitySingleton.Instance.Container;

            // 一覧から帳票を開くたびに新しい編集画面を作る
            container.RegisterType<IFormEdit, FormEditViewModel>();

            // メニューからのレイアウトの取込 (MainWindowViewModel が IImportLayoutDialog で開く)
            container.RegisterType<IImportLayoutDialog, ImportLayoutViewModel>();

            // 帳票編集が名前で開くダイアログ（IDialogServiceHelper）
            var visualizer = container.Resolve<IUIVisualizerService>();
            // Callers open these views by these string keys, so renaming a key here means changing
            // those callers too.
            visualizer.Register("LayoutPropertyPopupView", typeof(LayoutPropertyPopupView));
            visualizer.Register("ImageDisplayView", typeof(ImageDisplayView));
            visualizer.Register("ImportLayoutView", typeof(ImportLayoutView));
        }
    }
}
