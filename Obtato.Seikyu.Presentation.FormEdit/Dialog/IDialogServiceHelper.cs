/*
 * Extension methods on IDialogService that open the form editor's layout, image and layout-import
 * views. Each call resolves IUIVisualizerService from the Unity container singleton and shows a
 * view registered under a fixed name. The two modal dialogs send SetModalStateMessage through the
 * Mediator, with true before ShowDialog and false after it returns, so listeners know a modal
 * window is up. The layout property popup uses Show instead and sends no modal-state messages.
 */
using System;
using Unity;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Common;
using Obtato.Seikyu.Presentation.FormEdit.LayoutEditor;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.Presentation.FormEdit.Dialog
{
    /// <summary>
    /// IDialogService拡張メソッドを提供する静的クラス
    /// </summary>
    static class IDialogServiceHelper
    {
        #region レイアウト関係

        /// <summary>
        /// レイアウトプロパティポップアップを表示します。
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="viewModel"></param>
        internal static void ShowLayoutPropertyPopup(this IDialogService dialogService, LayoutPropertyPopupViewModel viewModel)
        {
            // The service is resolved on every call rather than cached. The passed dialogService
            // is not used to display the view.
            var ds = UnitySingleton.Instance.Container.Resolve<IUIVisualizerService>();
            ds.Show("LayoutPropertyPopupView", viewModel, true, null);
        }

        #endregion レイアウト関係


        #region 一般ダイアログ系

        /// <summary>
        /// 画像表示ダイアログを表示します。
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="ImageId"></param>
        /// <param name="UseType"></param>
        /// <returns></returns>
        internal static Image ShowImageDisplay(this IDialogService dialogService, Guid? ImageId, ImageUseType UseType)
        {

            // The view model comes from the container and gets its inputs before the dialog is
            // shown. The result is read from it after ShowDialog returns.
            var vm = UnitySingleton.Instance.Container.Resolve<ImageDisplayViewModel>();
            vm.ImageID = ImageId;
            vm.UseType = UseType;
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            var ds = UnitySingleton.Instance.Container.Resolve<IUIVisualizerService>();
            ds.ShowDialog("ImageDisplayView", vm);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);

            // Returns whatever image info the view model holds after the dialog closes.
            return vm.ReturnImageInfo;
        }

        /// <summary>
        /// 書式レイアウト選択ダイアログを表示します。
        /// </summary>
        /// <param name="dialogService"></param>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        internal static bool? ShowImportLayoutDialog(this IDialogService dialogService, ImportLayoutViewModel viewModel)
        {
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            var ds = UnitySingleton.Instance.Container.Resolve<IUIVisualizerService>();
            // The nullable dialog result is passed to the caller unchanged.
            var result = ds.ShowDialog("ImportLayoutView", viewModel);
            Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
            return result;
        }

        #endregion 一般ダイアログ系
    }
}
