/*
 * Backs one entry in a list of layout templates, turning view commands, keys and context-menu
 * checks into selection, renaming, deletion, export, import and the usually-use and visibility
 * flags of a layout. Selection, editing and copying go to the grandparent LayoutTabViewModel,
 * reached through a LayoutCategoryViewModel parent. Renames, deletions and flag changes re-read
 * the layout row by ID through the injected DAO manager and write it back. Setting Model copies
 * its name, flags, form-type copy switches and thumbnail into the bindable properties, and the
 * Unity-injected properties must be set before any command runs. A rule failure opens a popup that
 * a five-second timer closes again, while _isCancelledChangeLayoutName, _isShowPopupMesage and
 * _timer carry state between the key handlers, the property setters and that timer.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;

using Unity;
using DependencyAttribute = Unity.DependencyAttribute;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.ServiceAgent;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.FormEdit.Common.UIComponents;
using Obtato.Seikyu.Presentation.FormEdit.Helpers;
using Obtato.Seikyu.Presentation.DataManagement.Common;
using Obtato.Seikyu.PresentationCore.Commands;
using Obtato.Seikyu.Presentation.Properties;

namespace Obtato.Seikyu.Presentation.FormEdit.Common
{
    /// <summary>
    /// レイアウトパネルのViewModelです。
    /// </summary>
    public class LayoutPanelViewModel : FormEditChildViewModel
    {
        #region Field

        /// <summary>
        /// レイアウト名の変更が取り消されたかを表す値。
        /// </summary>
        private bool _isCancelledChangeLayoutName;

        /// <summary>
        /// ポップアップメッセージを表示したかを表す値。
        /// </summary>
        private bool _isShowPopupMesage;

        /// <summary>
        /// ポップアップの表示タイマ。
        /// </summary>
        private System.Threading.Timer _timer;

        #region Model

        /// <summary>
        /// モデル。
        /// </summary>
        private LayoutBase _model;

        /// <summary>
        /// 通知プロパティ変更引数。
        /// </summary>
        private static readonly PropertyChangedEventArgs _modelChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.Model);
        #endregion

        #region ImageUrl

        /// <summary>
        /// 画像URL。
        /// </summary>
        private ImageSource _imageUrl;

        /// <summary>
        /// 通知プロパティ変更引数。
        /// </summary>
        private static readonly PropertyChangedEventArgs _imageUrlChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.ImageUrl);
        #endregion

        #region IsSelected

        /// <summary>
        /// 行が選択されているかを表す値。
        /// </summary>
        private bool _isSelected;

        /// <summary>
        /// 通知プロパティ変更引数。
        /// </summary>
        private static readonly PropertyChangedEventArgs _isSelectedChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.IsSelected);
        #endregion

        #region IsEditing

        /// <summary>
        /// レイアウト名が編集状態かを表す値。
        /// </summary>
        private bool _isEditing;

        /// <summary>
        /// 通知プロパティ変更引数。
        /// </summary>
        private static readonly PropertyChangedEventArgs _isEditingChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.IsEditing);
        #endregion

        #region LayoutName

        /// <summary>
        /// レイアウト名。
        /// </summary>
        private string _layoutName;

        /// <summary>
        /// 通知プロパティ変更引数。
        /// </summary>
        private static readonly PropertyChangedEventArgs _layoutNameChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.LayoutName);
        #endregion

        #region UsuallyUse

        /// <summary>
        /// 通常使用中かを表す値。
        /// </summary>
        private bool _usuallyUse;

        /// <summary>
        /// 通知プロパティ変更引数。
        /// </summary>
        private static readonly PropertyChangedEventArgs _usuallyUseChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.UsuallyUseCheck);
        #endregion

        #region Visibility

        /// <summary>
        /// 使用状態かを表す値。
        /// </summary>
        private bool _visibility;

        /// <summary>
        /// 通知プロパティ変更引数。
        /// </summary>
        private static readonly PropertyChangedEventArgs _visibilityChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.VisibilityCheck);
        #endregion
        #region LayoutNameTextBoxFocus

        /// <summary>
        /// STextBoxLayoutNameのフォーカスの値。
        /// </summary>
        private bool _layoutNameTextBoxFocus;

        /// <summary>
        /// 通知プロパティ変更引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _layoutNameTextBoxFocusChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.LayoutNameTextBoxFocus);
        #endregion

        #region LayoutPanelFocus

        /// <summary>
        /// レイアウトパネルのフォーカスの値。
        /// </summary>
        private bool _layoutPanelFocus;

        /// <summary>
        /// 通知プロパティ変更引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _layoutPanelFocusChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.LayoutPanelFocus);
        #endregion

        #region IsTemporaryLayout
        /// <summary>
        /// 仮テンプレート状態なのか。
        /// </summary>
        private bool _isTemporaryLayout;

        /// <summary>
        /// 通知プロパティ変更引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _isTemporaryLayoutChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.IsTemporaryLayout);
        #endregion

        #region IsDeleteLayout
        /// <summary>
        /// 削除済みのレイアウトなのか。
        /// </summary>
        private bool _isDeleteLayout;

        /// <summary>
        /// プロパティ変更引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _isDeleteLayoutArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.IsDeleteLayout);
        #endregion

        #region IsShowLayout
        /// <summary>
        /// 仮テンプレートかもしくは削除済みのレイアウトなのか。
        /// </summary>
        private bool _showOnlyLayout;

        /// <summary>
        /// プロパティ変更引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _showOnlyLayout_ChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.ShowOnlyLayout);
        #endregion

        #region IsPopupOpen

        /// <summary>
        /// ポップアップを表示するのか。
        /// </summary>
        private bool _isPoupOpen;

        /// <summary>
        /// プロパティ変更引数
        /// </summary>
        private static readonly PropertyChangedEventArgs _isPoupOpenChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.IsPopupOpen);
        #endregion

        #region PopupErrorMessage

        /// <summary>
        /// ポップアップに表示するエラーメッセージ。
        /// </summary>
        private string _popupErrorMessage;

        /// <summary>
        /// プロパティ更新引数。
        /// </summary>
        private static readonly PropertyChangedEventArgs _popupErrorMessageChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.PopupErrorMessage);
        #endregion

        #region IsCopyLayoutToDeliveryInvoiceEnabled

        /// <summary>
        /// DeliveryInvoiceにレイアウトをコピーできますか。
        /// </summary>
        private bool _isCopyLayoutToDeliveryInvoiceEnabled;

        /// <summary>
        /// プロパティ更新引数。
        /// </summary>
        private static readonly PropertyChangedEventArgs _isCopyLayoutEnabledToDeliveryInvoiceChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.IsCopyLayoutToDeliveryInvoiceEnabled);
        #endregion

        #region IsCopyLayoutToQuoteEnabled

        /// <summary>
        /// 見積書にレイアウトをコピーできますか。
        /// </summary>
        private bool _isCopyLayoutToQuoteEnabled;

        /// <summary>
        /// プロパティ更新引数。
        /// </summary>
        private static readonly PropertyChangedEventArgs _isCopyLayoutToQuoteEnabledChangeArgs =
            ObservableHelper.CreateArgs<LayoutPanelViewModel>(x => x.IsCopyLayoutToQuoteEnabled);
        #endregion

        #endregion

        #region Constructor

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        public LayoutPanelViewModel()
        {
            // コマンドの初期化
            InitializeCommandFunction();
        }

        /// <summary>
        /// コマンドの初期化を行います。
        /// </summary>
        private void InitializeCommandFunction()
        {
            // レイアウトパネル選択
            SelectLayoutPanelCommand = new SimpleCommand<object, object>(SelectLayoutPanel);

            // レイアウト編集
            EditLayoutCommand = new SimpleCommand<object, object>(EditLayout);

            // レイアウト名編集終了
            EndEditLayoutPanelNameCommand = new SimpleCommand<object, object>(EndEditLayoutPanelName);

            // レイアウト削除
            RemoveLayoutCommand = new SimpleCommand<object, object>(RemoveLayout);

            // レイアウトファイル出力
            ExportLayoutCommand = new SimpleCommand<object, object>(ExportLayout);

            // レイアウトファイル取込
            ImportLayoutCommand = new SimpleCommand<object, object>(ImportLayout);

            // レイアウト複製
            CopyLayoutCommand = new SimpleCommand<object, object>(CopyLayout);

            // レイアウト名のテキストボックスのキー押下イベント
            EditTextKeyDownCommand = new SimpleCommand<object, object>(EditTextKeyDown);

            // レイアウトパネルのキー押下イベント
            LayoutPanelKeyDownCommand = new SimpleCommand<object, object>(LayoutPanelKeyDown);

            // LayoutPaneLostFocus
            LayoutPanelLostFocusCommand = new SimpleCommand<object, object>(LayoutPanelLostFocus);

            // 通常使用チェック
            ContextMenuUsuallyUseCheckedCommand = new SimpleCommand<object, object>(UsuallyUseChecked);

            // 表示チェック
            ContextMenuVisibilityCheckedCommand = new SimpleCommand<object, object>(VisibilityChecked);

            // 通常使用アンチェック
            ContextMenuUsuallyUseUnCheckedCommand = new SimpleCommand<object, object>(UsuallyUseUnChecked);

            // 表示アンチェック
            ContextMenuVisibilityUnCheckedCommand = new SimpleCommand<object, object>(VisibilityUnChecked);

            // LayoutSetFocus
            LayoutSetFocusCommand = new SimpleCommand<object, object>(LayoutSetFocus);
        }

        #endregion

        #region Command

        #region SelectLayoutPanelCommand

        /// <summary>
        /// LayoutPanelに対してのコマンド。
        /// </summary>
        public ICommand SelectLayoutPanelCommand
        {
            // Assigned once by InitializeCommandFunction from the constructor. SelectLayoutPanel
            // behind it selects an unselected layout on the first click and starts renaming on a
            // later click while the layout is selected.
            get;
            private set;
        }
        #endregion

        #region EditLayoutCommmand

        /// <summary>
        /// LayoutPanelに対してのコマンド。
        /// </summary>
        public ICommand EditLayoutCommand
        {
            // Runs EditLayout, which first selects this layout in the tab and then calls the tab's
            // EditLayoutCommand.
            get;
            private set;
        }
        #endregion

        #region EndEditLayoutPanelNameCommand

        /// <summary>
        /// LayoutPanelに対してのコマンド。
        /// </summary>
        public ICommand EndEditLayoutPanelNameCommand
        {
            // Runs EndEditLayoutPanelName, which reads and writes the database only when the
            // edited name differs from the model's name.
            get;
            private set;
        }
        #endregion

        #region RemoveLayoutCommand

        /// <summary>
        /// LayoutPanelに対してのコマンド。
        /// </summary>
        public ICommand RemoveLayoutCommand
        {
            // Runs RemoveLayout, which the Delete key in LayoutPanelKeyDown also reaches with the
            // same checks and confirmation.
            get;
            private set;
        }
        #endregion

        #region ExportLayoutCommand

        /// <summary>
        /// LayoutPanelに対してのコマンド。
        /// </summary>
        public ICommand ExportLayoutCommand
        {
            // Runs ExportLayout. The argument "ContextMenu" makes an unchangeable layout report
            // through the popup instead of a modal dialog.
            get;
            private set;
        }
        #endregion

        #region ImportLayoutCommand

        /// <summary>
        /// LayoutPanelに対してのコマンド。
        /// </summary>
        public ICommand ImportLayoutCommand
        {
            // Runs ImportLayout, which hands the whole import to Founder.ShowImportLayoutDialog.
            get;
            private set;
        }
        #endregion

        #region CopyLayoutCommand

        /// <summary>
        /// LayoutPanelに対してのコマンド。
        /// </summary>
        public ICommand CopyLayoutCommand
        {
            // Runs CopyLayout, which hands this panel's model to the tab's
            // CopySelectedLayoutCommand.
            get;
            private set;
        }

        #endregion

        #region EditTexteyDownCommand

        /// <summary>
        /// LayoutPanelに対してのコマンド。
        /// </summary>
        public ICommand EditTextKeyDownCommand
        {
            // Runs EditTextKeyDown, where Enter commits the rename and Escape cancels it.
            get;
            private set;
        }
        #endregion

        #region LayoutPanelKeyDownCommand

        /// <summary>
        /// LayoutPanelに対してのコマンド。
        /// </summary>
        public ICommand LayoutPanelKeyDownCommand
        {
            // Runs LayoutPanelKeyDown, which maps Delete to removal and F2 to selection or
            // renaming.
            get;
            private set;
        }
        #endregion

        #region LayoutPanelLostFocusCommand

        /// <summary>
        /// LayoutPanelに対してのコマンド。
        /// </summary>
        public ICommand LayoutPanelLostFocusCommand
        {
            // Besides the view, the popup timer created in OnPopupErrorMessage calls this
            // command's Execute to close the popup.
            get;
            private set;
        }

        /// <summary>
        /// LayoutSetFocusCommandのコマンド。
        /// </summary>
        public ICommand LayoutSetFocusCommand
        {
            // LayoutSetFocus raises LayoutPanelFocus only while _isShowPopupMesage is set. Only
            // the usually-use and visibility setters change that marker.
            get;
            private set;
        }

        /// <summary>
        /// 通常使用をチェックのコマンド。
        /// </summary>
        public ICommand ContextMenuUsuallyUseCheckedCommand
        {
            // Runs UsuallyUseChecked, which pushes the check back to false when the layout row is
            // missing or hidden.
            get;
            private set;
        }

        /// <summary>
        /// 通常使用のチェックを外すコマンド。
        /// </summary>
        public ICommand ContextMenuUsuallyUseUnCheckedCommand
        {
            // Runs UsuallyUseUnChecked, which sets the check back on when no panel of this form
            // type is left marked.
            get;
            private set;
        }

        /// <summary>
        ///表示のチェックをするコマンド。
        /// </summary>
        public ICommand ContextMenuVisibilityCheckedCommand
        {
            // Runs VisibilityChecked, which forces visibility on when the row is missing or the
            // layout is usually-use.
            get;
            private set;
        }

        /// <summary>
        ///表示のチェックを外すコマンド。
        /// </summary>
        public ICommand ContextMenuVisibilityUnCheckedCommand
        {
            // Runs VisibilityUnChecked, which only reacts when the layout row is missing.
            get;
            private set;
        }
        #endregion

        #region SelectLayoutPanelCommand
        /// <summary>
        /// LayoutPanelからフォーカスが外れた時の処理。
        /// </summary>
        /// <param name="args">パラメータ</param>
        private void LayoutPanelLostFocus(object args)
        {
            // Called both by the lost-focus binding and by the popup timer. Disposing and clearing
            // _timer here stops the repeating five-second timer after its first tick, and lets
            // OnPopupErrorMessage start a fresh one later.
            if (this._timer != null)
            {
                // 表示タイマの停止
                this._timer.Dispose();
                this._timer = null;
            }

            // The popup is closed even when no timer was running. The setter raises no
            // notification if the popup was already closed.
            IsPopupOpen = false;
        }

        /// <summary>
        /// LayoutPanelにキーがプッシュされた時の処理。
        /// </summary>
        /// <param name="args"></param>
        private void LayoutPanelKeyDown(object args)
        {
            // パラメータがnullもしくはLayoutPanelKeyDownイベント以外の時はメソッドを抜ける。
            if (!(args is EventToCommandArgs)) return;

            // Expects the wrapped event args to be KeyEventArgs. Only Delete and F2 lead to an
            // action, and every other key is ignored.
            Key key = (((args as EventToCommandArgs).EventArgs as System.Windows.Input.KeyEventArgs).Key);

            switch (key)
            {
                case Key.Delete:
                    // Delete goes through the same checks and the same Yes/No confirmation as the
                    // command. Null is passed because RemoveLayout does not read its argument.
                    RemoveLayout(null);
                    break;
                case Key.F2:
                    // F2 with null args takes the non-context-menu branch of SelectLayoutPanel. It
                    // selects an unselected layout, or starts renaming one that is already
                    // selected.
                    SelectLayoutPanel(null);
                    break;
            }
        }

        /// <summary>
        /// LayoutPanelでKeyDown時の処理。
        /// </summary>
        /// <param name="args">パラメータ</param>
        private void EditTextKeyDown(object args)
        {
            // パラメータがnullもしくはLayoutPanelKeyDownイベント以外の時はメソッドを抜ける。
            if (!(args is EventToCommandArgs)) return;

            // Expects KeyEventArgs inside the wrapper, as the panel key handler does. Only Return
            // and Escape change any state.
            System.Windows.Input.KeyEventArgs eventArgs = ((args as EventToCommandArgs).EventArgs as System.Windows.Input.KeyEventArgs);
            Key key = eventArgs.Key;

            // Enterキーが押下されたら。 
            if (key == Key.Return)
            {
                // When the flag starts as false, setting it true and then false raises two change
                // notifications, so the bound view sees a rise and a fall. When it is already
                // true, only the fall to false is notified.
                LayoutNameTextBoxFocus = true;
                LayoutNameTextBoxFocus = false;
                // Enter commits by calling EndEditLayoutPanelName directly. That call leaves edit
                // mode and saves the name only if it changed.
                EndEditLayoutPanelName(null);
            }

            // Escキーが押下されたら。 
            else if (key == Key.Escape)
            {
                // Escape arms the cancel flag, so the next write to LayoutName, from any caller,
                // is dropped once and the flag then clears itself. A value pushed into LayoutName
                // after editing ends is therefore discarded, and no database write happens.
                _isCancelledChangeLayoutName = true;
                IsEditing = false;
            }
        }

        /// <summary>
        /// LayoutSetFocusCommandの処理。
        /// </summary>
        private void LayoutSetFocus(object args)
        {
            // 表示メッセージが表示されているときのみ
            if (this._isShowPopupMesage)
                LayoutPanelFocus = true;
        }


        /// <summary>
        /// レイアウトの選択のイベント
        /// </summary>
        /// <param name="args">パラメータ</param>
        private void SelectLayoutPanel(object args)
        {
            // コンテキストメニューでマウスクリックイベントをキャンセルをする
            if (args is EventToCommandArgs)
            {
                ((args as EventToCommandArgs).EventArgs as MouseButtonEventArgs).Handled = true;
            }

            // レイアウトの選択から呼ばれた時
            if (args is string && (args as string) == "ContexeMenu")
            {
                // レイアウトの選択
                if (!IsSelected)
                {
                    // The ContexeMenu string path routes selection to the tab only when needed and
                    // then always starts renaming, even on a layout that was not selected before.
                    SelectLayout();
                }

                // レイアウト名の編集
                EditLayoutName();
            }
            else
            {
                // レイアウトの選択
                if (!IsSelected)
                {
                    // Outside that path, a click on an unselected layout only selects it. Renaming
                    // needs a further click while IsSelected is already true.
                    SelectLayout();
                }
                else
                {
                    // レイアウト名の編集
                    EditLayoutName();
                }
            }
        }

        /// <summary>
        /// レイアウトの選択を行います。
        /// </summary>
        private void SelectLayout()
        {
            // 親ルートから選択したレイアウトをロードするコマンドを呼ぶ
            LayoutTabViewModel parent = ((LayoutCategoryViewModel)this.Parent).Parent as LayoutTabViewModel;
            // The direct cast throws if Parent is not a LayoutCategoryViewModel, and the as-cast
            // yields null if that parent is not a LayoutTabViewModel. The tab's command receives
            // the LayoutBase model, not this view model.
            parent.SelectLayoutCommand.Execute(this.Model);
        }

        /// <summary>
        /// レイアウトの編集
        /// </summary>
        /// <param name="args"></param>
        private void EditLayout(object args)
        {
            // 親ルートから選択したレイアウトをロードするコマンドを呼ぶ
            LayoutTabViewModel parent = ((LayoutCategoryViewModel)this.Parent).Parent as LayoutTabViewModel;
            // The layout is selected first, so it is the selected one when the tab's
            // EditLayoutCommand then runs with a null argument.
            parent.SelectLayoutCommand.Execute(this.Model);
            parent.EditLayoutCommand.Execute(null);
        }

        /// <summary>
        /// レイアウトの複製
        /// </summary>
        /// <param name="args"></param>
        private void CopyLayout(object args)
        {
            Logger.Info("レイアウト複製");
            // LayoutPanelFocus only notifies when it was false, so a repeated copy raises no
            // second focus change.
            LayoutPanelFocus = true;

            var parent = ((LayoutCategoryViewModel) Parent).Parent as LayoutTabViewModel;
            // Copying is left entirely to the tab, which receives this panel's model as the
            // command parameter.
            parent.CopySelectedLayoutCommand.Execute(this.Model);
        }

        /// <summary>
        /// レイアウト名の編集
        /// </summary>
        private void EditLayoutName()
        {
            // 編集可能状態か
            if (false == this.Model.CanChange)
            {
                // Each rule returns right after showing its popup, so the first failing rule
                // decides the message. For example, a layout that cannot change reports that even
                // when it is also temporary or deleted.
                this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M016);
                return;
            }

            // 仮テンプレートの時は編集できなくする。
            if (true == this.IsTemporaryLayout)
            {
                this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M017);
                return;
            }

            // 削除済みの時参照できなくする。
            if (true == this.IsDeleteLayout)
            {
                this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M030);
                return;
            }

            // The edit box is reloaded from the model's stored name, not from the current
            // LayoutName. A still-armed cancel flag would swallow this assignment.
            LayoutName = this.Model.LayoutName;
            IsEditing = true;
            // IsEditing and LayoutNameTextBoxFocus are raised together here. Enter and Escape in
            // EditTextKeyDown, and EndEditLayoutPanelName, end this state.
            LayoutNameTextBoxFocus = true;
        }

        /// <summary>
        /// 編集終了時の処理。
        /// </summary>
        /// <param name="args">パラメータ</param>
        private void EndEditLayoutPanelName(object args)
        {
            Logger.Info("レイアウト名変更");
            // Editing ends before any check, so the panel leaves edit mode even when the rename is
            // skipped, rejected or fails.
            IsEditing = false;

            try
            {
                // An unchanged name causes no query and no write. The return skips the final model
                // update, which would change nothing here.
                if (this.Model.LayoutName == this.LayoutName)
                    return;

                // The row is re-read by ID so the update is applied to a freshly loaded template.
                // Take(1).FirstOrDefault gives null when no row has that ID.
                var dao = DaoManager.GetDao<ILayoutTemplateDao>();
                LayoutBase layoutTemplate =
                        dao.GetQuery()
                            .Where(l => l.ID == Model.ID)
                            .AsEnumerable()
                            .Take(1)
                            .FirstOrDefault();
                if (null == layoutTemplate)
                {
                    // A missing row shows an error dialog and resets LayoutName to the model's
                    // name. Both the model and the database stay unchanged.
                    DialogService.Show(Resources.Message004_M042, MessageBoxButton.OK, MessageBoxImage.Error);

                    // レイアウト名を明け渡す
                    LayoutName = this.Model.LayoutName;

                    Logger.Error("データが見つかりませんでした。");

                    return;
                }

                // レイアウト情報の取り出し
                layoutTemplate.LayoutName = LayoutName;

                // レイアウトの更新
                dao.Update(layoutTemplate);
            }
            catch (DataAccessException)
            {
                // レイアウト名を明け渡す
                LayoutName = this.Model.LayoutName;
                // On a data-access failure the displayed name is put back and the exception ends
                // here. The model keeps its old name.
                return;
            }

            // The model is renamed only after the database update returned normally, so
            // Model.LayoutName keeps matching what was written.
            this.Model.LayoutName = LayoutName;

        }

        /// <summary>
        /// レイアウトを削除する。
        /// </summary>
        /// <param name="args"></param>
        private void RemoveLayout(object args)
        {
            // Leaving rename mode and focusing the panel happen before any check, so they hold
            // even when deletion is refused or declined.
            IsEditing = false;
            LayoutPanelFocus = true;

            var dao = this.DaoManager.GetDao<ILayoutTemplateDao>();
            
            // 編集可能状態か
            if (false == this.Model.CanChange)
            {
                // The rules are checked in this order: not changeable, temporary, then
                // usually-use, first by the local flag and then by the stored row. Each refusal
                // only shows a popup and returns.
                this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M018);
                return;
            }

            if (true == this.IsTemporaryLayout)
            {
                this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M019);
                return;
            }

            if (true == this.UsuallyUse)
            {
                this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M041);
                return;
            }

            // 対象のID取得
            LayoutBase layout =
                dao.GetQuery().Where(x => x.ID == this.Model.ID).AsEnumerable().Take(1).FirstOrDefault();

            // 対象が「通常使用」なら削除禁止
            if (null != layout && layout.UsuallyUse)
            {
                // The stored row is checked as well as the local flag. A missing row does not
                // block deletion, and the flow goes on to the confirmation.
                this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M041);
                return;
            }

            // Only a Yes answer continues. Any other result leaves the layout, the list and the
            // database as they were.
            MessageBoxResult result = DialogService.ShowG901("レイアウト");

            if (result != MessageBoxResult.Yes)
                return;

            Logger.Info("レイアウト削除");

            try
            {
                // The delete runs inside a transaction of a newly resolved IDaoManager rather than
                // the injected DaoManager. The utility receives the transaction's factory.
                IDaoManager daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                daoManager.Transaction(
                    (IDaoFactory factory) =>
                    UnitySingleton.Instance.Container.Resolve<ILayoutTemplateUtility>().DeleteLayoutTemplateOnly(this.Model.ID, factory));
            }
            catch (DataAccessException)
            {
                // A data-access failure ends quietly here, and the panel keeps its normal name and
                // state.
                return;
            }

            // The panel stays in the list. It is renamed for display and marked deleted, which
            // raises ShowOnlyLayout and makes EditLayoutName refuse it from then on.
            this.LayoutName = "削除済み";
            this.IsDeleteLayout = true;
        }

        /// <summary>
        /// レイアウトの出力。
        /// </summary>
        /// <param name="args">パラメータ</param>
        private void ExportLayout(object args)
        {
            // As with removal, edit mode ends and the panel takes focus before the export checks
            // run.
            IsEditing = false;
            LayoutPanelFocus = true;
            // Only the exact string ContextMenu selects the popup style of error. Null or any
            // other argument gives a modal error dialog.
            bool isContextMenu = "ContextMenu".Equals(args);

            try
            {
                #region 可能かどうかのチェック
                // 編集可能状態か
                if (!this.Model.CanChange)
                {
                    // The CanChange check comes first, so an unchangeable layout logs nothing and
                    // writes no files or registry values.
                    if (isContextMenu)
                    {
                        OnPopupErrorMessage(Resources.Message004_M036);
                    }
                    else
                    {
                        DialogService.Show(Resources.Message004_M036,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    return;
                }

                Logger.Info("レイアウトファイル出力");

                var service = Container.Resolve<IFileSystemService>();

                #region ダイアログを表示する前の準備
                //
                // ダイアログの初期表示場所をレジストリから取得する。
                //

                string initialDirectory;

                string result;
                // The read result is used only through the out value. A null value falls back to
                // the key's default path, and that path is then checked for existence like any
                // other.
                RegistoryService.TryReadString(RegistoryKey.StateExchangePath, out result);

                if (result == null)
                {
                    Logger.Error("レジストリが読み込めませんでした。");
                    initialDirectory = RegistoryKey.StateExchangePath.Default;
                }
                else
                {
                    initialDirectory = result;
                }

                // レジストリが取得できなかったり、フォルダが存在しない時
                if (!service.DirectoryExists(initialDirectory))
                {
                    // The user's documents folder is used when neither the stored folder nor the
                    // default folder exists.
                    initialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                // The suggested file name is the layout name plus the exchange extension. The save
                // dialog may change both the name and the folder.
                string fileName = this.Model.LayoutName + DataFileHelper.EXCHANGE_LAYOUT_FILE_EXTENSION;
                #endregion

                #region 保存先選択ダイアログを表示
                //
                // 保存先選択ダイアログを表示
                //

                ExchangeLayoutDialogHandler dialogHandler = Container.Resolve<ExchangeLayoutDialogHandler>();
                // Modal-state messages are broadcast as true before the save dialog and false
                // after it, so the mediator's other colleagues are told while the dialog is open.
                Obtato.Seikyu.Presentation.Dialog.Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);

                DialogResult dialogResult =
                    dialogHandler.ShowSaveDialog(fileName, initialDirectory);
                // The chosen path is read back from the handler after the dialog closes. It is
                // also the target of the zip archive created later.
                fileName = dialogHandler.FileName;

                // メッセージの更新の無効化
                Obtato.Seikyu.Presentation.Dialog.Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);

                // A cancelled dialog returns before anything is written, the registry included.
                if (dialogResult != DialogResult.OK)
                    return;
                #endregion

                #region ダイアログで指定した場所をレジストリへ保存
                // Only the folder of the chosen file is remembered, as the next initial directory
                // for this dialog.
                RegistoryService.TryWriteString(RegistoryKey.StateExchangePath, Path.GetDirectoryName(fileName));
                #endregion
                #endregion

                #region 出力準備
                // 一時フォルダパスを所得する。
                string layoutTempFolder = ExchangeLayoutPathHelper.GetLayoutTempFolder();

                // 一時フォルダの作成
                service.DirectoryCreateDirectory(layoutTempFolder);

                // 販売ネットへ出力するフォルダのパスを取得します
                string directoryPath = ExchangeLayoutPathHelper.GetHanbaiExportDirectory();

                // 販売ネットへ出力するフォルダが存在している場合は、中身を一時的に削除します
                if (service.DirectoryExists(directoryPath))
                {
                    // The export folder is deleted recursively and then recreated, so files left
                    // from an earlier export cannot end up in this archive.
                    service.DirectoryDelete(directoryPath, true);
                }

                // 一時フォルダの作成
                service.DirectoryCreateDirectory(directoryPath);

                #region 画像ファイルの準備
                // 画像データは別途ダウンロードしてくる。
                IImageDao imageDao = DaoManager.GetDao<IImageDao>();

                // 1つの帳票に含まれている画像コントロールに設定されている画像一覧
                List<Image> images = GetAllImageIds()
                    .Select(id => imageDao.GetQuery().Where(x => x.ID == id).AsEnumerable().Take(1).First())
                    .ToList();
                #endregion
                #endregion

                #region フォームの出力
                #region 帳票情報ファイルを作成
                // Images is a lazy projection over the list already loaded, so serializing it does
                // not query the database again. FileName holds the layout ID, the same value used
                // as the layout file's name below.
                HanbaiExportLayoutInfo exportLayoutInfo = new HanbaiExportLayoutInfo()
                {
                    FileName = this.Model.ID,
                    LayoutTemplateName = this.Model.LayoutName,
                    Comment = string.Empty,
                    FormType = this.Model.FormType,
                    Creater = new HanbaiExportLayoutCreaterInfo(),
                    Images = images.Select(x => new HanbaiExportLayoutImageInfo()
                    {
                        ImageFileName = x.Name,
                        Id = x.ID
                    }),
                };

                // The information file is written before the layout and the images. Its path comes
                // from the helper.
                Container.Resolve<IHanbaiExportLayoutService>().Serialize(
                    ExchangeLayoutPathHelper.GetHanbaiExportDirectoryExportFormsInfoFile(), exportLayoutInfo);
                #endregion

                // The layout is serialized to a file named by its ID with no extension. Each image
                // is then written as raw bytes to a file named by its own ID.
                var serializer = Container.Resolve<IXmlSerializerService<LayoutBase>>();

                // レイアウト情報のシリアライズ
                serializer.Serialize(System.IO.Path.Combine(directoryPath, this.Model.ID.ToString()), this.Model);

                // 画像データはGUIDでダイレクトに出力していきます。
                foreach (Image image in images)
                {
                    service.FileWriteAllBytes(System.IO.Path.Combine(directoryPath, image.ID.ToString()), image.ImageData);
                }

                // The whole export folder is zipped into the file chosen in the dialog. The
                // service used is the one registered under the name Directory.
                Container.Resolve<IDotNetZipService>("Directory").Archive(fileName, directoryPath);
                #endregion

                #region フォルダを削除
                try
                {
                    // A cleanup failure is only logged, because the archive has already been
                    // written by this point.
                    service.DirectoryDelete(directoryPath, true);
                }
                catch (Exception e)
                {
                    Logger.Error(e, "フォルダを削除できませんでした。");
                    // ユーザーへの基本は不要です。一時ファイルは勝手にOSが
                    // クリアしてくれますので。
                }
                #endregion
            }
            #region Exceptionハンドリング
            catch (DataAccessException)
            {
                // Data-access exceptions end the export silently. Every other exception, including
                // First finding no image row, is logged and shown in the G903 dialog with its
                // message.
                return;
            }
            catch (Exception e)
            {
                // ファイルやフォルダを出力できない。
                // ここでのみ個別でユーザーに伝えることを行う。
                Logger.Error(e, "ファイルが書き込めませんでした。");
                DialogService.ShowG903("レイアウトファイル", e.Message);
            }
            #endregion
        }

        /// <summary>
        /// レイアウトの取込処理です
        /// </summary>
        /// <param name="parameter">パラメータ</param>
        private void ImportLayout(object parameter)
        {
            // The import dialog is wrapped by the same true and false modal-state messages as the
            // export dialog.
            Obtato.Seikyu.Presentation.Dialog.Mediator.Instance.NotifyColleagues("SetModalStateMessage", true);
            Founder.ShowImportLayoutDialog();
            Obtato.Seikyu.Presentation.Dialog.Mediator.Instance.NotifyColleagues("SetModalStateMessage", false);
        }

        /// <summary>
        /// 今出力しようとしている帳票に含まれているすべての画像タイトルを取得する
        /// </summary>
        /// <returns></returns>
        private Guid[] GetAllImageIds()
        {
            // Walks every control of the model recursively, keeps the image panels that have an
            // image set, and takes their IDs. Distinct removes repeats, so each image is exported
            // once. For example, panels with IDs a, a and b plus one unset panel give [a, b].
            IEnumerable<Guid> imageIds = this.Model.GetControlsAllWithRecursive().OfType<ImagePanel>()
                .Where(x => false == x.IsImageNotSet())
                .Select(x => x.ID);
            return imageIds.Distinct().ToArray();
        }

        /// <summary>
        /// レイアウトテンプレート情報を取得します。
        /// </summary>
        /// <returns>レイアウトテンプレート情報。取得できない時はnull。</returns>
        private LayoutTemplateInfo GetLayoutTempalteInfo()
        {
            try
            {
                IDaoManager daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                ILayoutTemplateInfoDao dao = daoManager.GetDao<ILayoutTemplateInfoDao>();
                // First throws when no row matches. The bare catch turns that, and any other
                // failure, into a null result.
                return dao.GetQuery().Where(x => x.ID == this.Model.ID).AsEnumerable().Take(1).First();
            }
            catch
            {
                return null;
            }
        }
        #endregion

        #endregion

        #region Property

        /// <summary>
        /// Unity fills these [Dependency] properties after construction, when the view model is
        /// resolved or built up through the container. The commands use them, so they must be set
        /// before any command runs.
        /// </summary>
        [Dependency]
        public IUnityContainer Container { get; set; }

        [Dependency]
        public IDaoManager DaoManager { get; set; }

        [Dependency]
        public IDialogService DialogService { get; set; }

        [Dependency]
        public IRegistoryService RegistoryService { get; set; }

        public LayoutBase Model
        {
            get
            {
                return this._model;
            }
            set
            {
                // Notifies only when the new value differs under !=. OnModelChanged runs before
                // the Model notification, so the derived properties are already refreshed when
                // listeners see it.
                if (this._model != value)
                {
                    this._model = value;
                    OnModelChanged();
                    NotifyPropertyChanged(_modelChangeArgs);
                }
            }
        }

        public ImageSource ImageUrl
        {
            get { return _imageUrl; }
            set
            {
                if (_imageUrl != value)
                {
                    _imageUrl = value;
                    this.NotifyPropertyChanged(_imageUrlChangeArgs);
                }
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    this.NotifyPropertyChanged(_isSelectedChangeArgs);
                }
            }
        }

        public bool IsEditing
        {
            get { return _isEditing; }
            set
            {
                if (_isEditing != value)
                {
                    _isEditing = value;
                    this.NotifyPropertyChanged(_isEditingChangeArgs);
                }
            }
        }

        public string LayoutName
        {
            get { return _layoutName; }
            set
            {
                // An armed cancel flag swallows exactly one assignment and then clears itself.
                // Apart from that there is no equality check, so every other write stores the
                // value and notifies.
                if (_isCancelledChangeLayoutName)
                {
                    _isCancelledChangeLayoutName = false;
                    return;
                }

                _layoutName = value;
                this.NotifyPropertyChanged(_layoutNameChangeArgs);
            }
        }

        public bool UsuallyUse
        {
            get { return _usuallyUse; }
            set
            {
                // A plain store with no notification and no database access, used when a model is
                // loaded. UsuallyUseCheck shares this field and is the path that checks and saves.
                _usuallyUse = value;
            }
        }

        public bool UsuallyUseCheck
        {
            get { return _usuallyUse; }
            // Reads the same field as UsuallyUse. Every write runs OnUsuallyUseChanged, which may
            // refuse the value and leave the field unchanged.
            set { this.OnUsuallyUseChanged(value); }
        }

        protected void OnUsuallyUseChanged(bool value)
        {
            
            // 対象のID取得
            var query = this.DaoManager.GetDao<ILayoutTemplateDao>().GetQuery();

            // The stored row is read on each change, so the rules combine database values with the
            // local flags.
            LayoutBase layout =
                query.Where(x => x.ID == this.Model.ID)
                    .AsEnumerable()
                    .Take(1)
                    .FirstOrDefault();
            
            // タブ内にレイアウトがない場合は、表示変更不可
            if (null == layout)
            {
                // With no stored row the value is not applied. A popup appears only when switching
                // on, and the notification makes the bound check box read the unchanged field
                // again.
                if (value)
                {
                    this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M040);
                }
                this._isShowPopupMesage = true;
                NotifyPropertyChanged(_usuallyUseChangeArgs);
                return;
            }

            // 対象の表示設定が「表示しない」になっている場合、使用できない
            if ((!layout.Visibility || !this.Visibility) &&
                value)
            {
                // Switching on is refused when either the stored row or the local flag says
                // hidden. Switching off is not blocked here, and this refusal returns without
                // raising a notification.
                this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M040);
                this._isShowPopupMesage = true;
                return;
            }

            // Only a real change clears the popup marker and saves the row. The row takes its
            // value through UsuallyUseCheck, which reads the field that was just set.
            if (this._usuallyUse != value)
            {
                this._isShowPopupMesage = false;
                this._usuallyUse = value;
                layout.UsuallyUse = this.UsuallyUseCheck;
                DaoManager.GetDao<ILayoutTemplateDao>().Update(layout);
                if (_usuallyUse)
                {
                    LayoutTabViewModel parent = ((LayoutCategoryViewModel) this.Parent).Parent as LayoutTabViewModel;
                    // Switching on clears the flag on every other panel of this tab with the same
                    // form type. Each such assignment re-enters this method with false and saves
                    // that panel's row. For example, with A marked, checking B for the same form
                    // type saves B as true, then A.UsuallyUseCheck = false saves A as false and
                    // notifies A's view.
                    var anotherLayout = parent.LayoutCategories.SelectMany(o => o.LayoutTemplates)
                        .Where(o => o.Model.ID != Model.ID && o.Model.FormType == Model.FormType);
                    foreach (var another in anotherLayout)
                    {
                        if (another.UsuallyUse)
                        {
                            // 値変更を起こす。
                            another.UsuallyUseCheck = false;
                        }
                    }

                    // A second pass over the database finds at most one other stored row of this
                    // form type still marked usually-use, including one that has no panel in this
                    // tab, and clears it.
                    var oldUsedLayoutInfo = DaoManager.GetDao<ILayoutTemplateInfoDao>().GetQuery()
                        .Where(x => x.FormType == Model.FormType && x.UsuallyUse && x.ID != Model.ID)
                        .AsEnumerable()
                        .Take(1).FirstOrDefault();
                    if (oldUsedLayoutInfo != null)
                    {
                        // The template query from above is reused to load that row by its ID
                        // before it is cleared and saved.
                        LayoutBase oldUsedLayout = query.Where(x => x.ID == oldUsedLayoutInfo.ID)
                        .AsEnumerable().FirstOrDefault();

                        if (oldUsedLayout != null)
                        {
                            oldUsedLayout.UsuallyUse = false;
                            DaoManager.GetDao<ILayoutTemplateDao>().Update(oldUsedLayout);
                        }
                    }
                }
            }
            // Reached whether or not the value changed, so the bound check box reads the field
            // again after every accepted or unchanged write.
            NotifyPropertyChanged(_usuallyUseChangeArgs);
        }

        public bool Visibility
        {
            get { return _visibility; }
            set
            {
                // A plain store with no notification or database access. VisibilityCheck shares
                // this field and does the checking and saving.
                _visibility = value;
            }
        }

        public bool VisibilityCheck
        {
            get { return _visibility; }
            set
            {
                var query = this.DaoManager.GetDao<ILayoutTemplateDao>().GetQuery();

                // 対象レイアウトの取得
                LayoutBase layout =
                    query.Where(x => x.ID == this.Model.ID).AsEnumerable().Take(1).FirstOrDefault();

                // A missing row blocks the change. A popup appears only when switching on, and the
                // notification makes the check box read the unchanged field again.
                if (null == layout)
                {
                    if (value)
                    {
                        this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M039);
                    }
                    this._isShowPopupMesage = true;
                    NotifyPropertyChanged(_visibilityChangeArgs);
                    return;
                }

                // 対象がUsuallyUseなら非表示禁止(逆はない)
                if ((layout.UsuallyUse || this.UsuallyUse) &&
                    !value)
                {
                    // Hiding is refused while the layout is usually-use by either the stored row
                    // or the local flag. Showing is not blocked here, and this refusal returns
                    // without a notification.
                    this.OnPopupErrorMessage(Obtato.Seikyu.Presentation.Properties.Resources.Message004_M039);
                    this._isShowPopupMesage = true;
                    return;
                }

                // 値変更がある場合は、データベースを更新する。
                if (this._visibility != value)
                {
                    // A real change clears the popup marker and saves the new value, which is read
                    // back through VisibilityCheck from the field just set.
                    this._isShowPopupMesage = false;
                    this._visibility = value;
                    LayoutTabViewModel parent = ((LayoutCategoryViewModel) this.Parent).Parent as LayoutTabViewModel;
                    layout.Visibility = this.VisibilityCheck;
                    DaoManager.GetDao<ILayoutTemplateDao>().Update(layout);
                }
                // Reached for both changed and unchanged values, so the bound check box reads the
                // field again.
                NotifyPropertyChanged(_visibilityChangeArgs);
            }
        }

        /// <summary>
        /// 通常使用用のContextMenuに対して取得、設定を行います。
        /// </summary>
        /// <param name="args"></param>
        protected void UsuallyUseChecked(object args)
        {
            // Runs when the context menu item is checked. It leaves edit mode, focuses the panel,
            // and pushes the check back to false only when the row is missing or the layout is
            // hidden.
            this.IsEditing = false;
            this.LayoutPanelFocus = true;

            // 対象のID取得
            var query = this.DaoManager.GetDao<ILayoutTemplateDao>().GetQuery();

            LayoutBase layout =
                query.Where(x => x.ID == this.Model.ID).AsEnumerable().Take(1).FirstOrDefault();

            // タブ内にレイアウトがない場合は、表示変更不可
            // 対象の表示設定が「表示しない」になっている場合、使用できない
            if (null == layout || !layout.Visibility || !this.Visibility)
            {
                // Setting false goes through OnUsuallyUseChanged. With a missing row it only
                // notifies. Otherwise false passes the visibility rule and is saved if the field
                // was true.
                this.UsuallyUseCheck = false;
            }
        }

        /// <summary>
        /// 表示用のContextMenuに対して制御を行います。
        /// </summary>
        /// <param name="args"></param>
        protected void VisibilityChecked(object args)
        {
            // Leaves edit mode and focuses the panel before checking the stored row.
            this.IsEditing = false;
            this.LayoutPanelFocus = true;

            // 対象のID取得
            var query = this.DaoManager.GetDao<ILayoutTemplateDao>().GetQuery();

            LayoutBase layout =
                query.Where(x => x.ID == this.Model.ID).AsEnumerable().Take(1).FirstOrDefault();
            if (null == layout ||
                layout.UsuallyUse ||
                this.UsuallyUse)
            {
                // Forces the check back on. For a missing row this only notifies. For a
                // usually-use layout whose field is false, it saves true to the database.
                this.VisibilityCheck = true;
            }
        }

        /// <summary>
        /// 通常使用用のContextMenuチェックを外した時処理を行います。
        /// </summary>
        /// <param name="args"></param>
        protected void UsuallyUseUnChecked(object args)
        {
            // Runs when the usually-use menu check is cleared.
            this.IsEditing = false;
            this.LayoutPanelFocus = true;

            LayoutTabViewModel parent = ((LayoutCategoryViewModel)this.Parent).Parent as LayoutTabViewModel;

            // 帳票属性変更禁止
            // 1つのタブに複数のチェックが発生することはありえないから、一致しなければ無視される。
            // 該当するアイテムを抽出。
            bool isCheck =
                (parent.LayoutCategories.SelectMany(o => o.LayoutTemplates).Where(o => o.Model.FormType == this.Model.FormType)).Any(layoutPanelViewModel => layoutPanelViewModel.UsuallyUse);

            // 複数個チェックの状態になっていなければ、チェックを戻す。
            // 複数チェックにすることはできないため
            if (!isCheck)
            {
                // チェックを外すと外がわから戻される。
                this.UsuallyUseCheck = true;
            }
        }

        /// <summary>
        /// 表示用のContextMenuチェックを外した時処理を行います。
        /// </summary>
        /// <param name="args"></param>
        protected void VisibilityUnChecked(object args)
        {
            // Leaves edit mode and focuses the panel whatever the outcome.
            this.IsEditing = false;
            this.LayoutPanelFocus = true;

            var query = this.DaoManager.GetDao<ILayoutTemplateDao>().GetQuery();

            // 対象のレイアウトを抽出いなければ、チェックを戻す。
            LayoutBase layout =
                query.Where(x => x.ID == this.Model.ID).AsEnumerable().Take(1).FirstOrDefault();

            
            // Only a missing row reverts anything. VisibilityCheck = false then takes the
            // missing-row branch and just notifies without a popup.
            if (null == layout)
            {
                // チェックを外すと外がわから戻される。
                this.VisibilityCheck = false;
            }
        }

        public bool LayoutNameTextBoxFocus
        {
            get { return _layoutNameTextBoxFocus; }
            set
            {
                // Notifies only on a change, so setting true when already true raises nothing.
                // EditTextKeyDown relies on this when it sets the flag to true and then false.
                if (_layoutNameTextBoxFocus != value)
                {
                    _layoutNameTextBoxFocus = value;
                    NotifyPropertyChanged(_layoutNameTextBoxFocusChangeArgs);
                }
            }
        }

        public bool LayoutPanelFocus
        {
            get { return _layoutPanelFocus; }
            set
            {
                // Notifies only on a change, so repeated requests for panel focus while it is
                // already true raise no event.
                if (_layoutPanelFocus != value)
                {
                    _layoutPanelFocus = value;
                    NotifyPropertyChanged(_layoutPanelFocusChangeArgs);
                }
            }
        }

        public bool IsTemporaryLayout
        {
            get { return _isTemporaryLayout; }
            set
            {
                if (_isTemporaryLayout != value)
                {
                    _isTemporaryLayout = value;
                    NotifyPropertyChanged(_isTemporaryLayoutChangeArgs);

                    // ShowOnlyLayout is recomputed from both flags whenever either changes, so it
                    // is true while the layout is temporary, deleted or both.
                    ShowOnlyLayout = IsDeleteLayout || IsTemporaryLayout;
                }
            }
        }

        public bool IsDeleteLayout
        {
            get { return _isDeleteLayout; }
            set {
                if (_isDeleteLayout != value)
                {
                    // Set by RemoveLayout after a successful delete. EditLayoutName refuses to
                    // rename a layout in this state.
                    _isDeleteLayout = value;
                    NotifyPropertyChanged(_isDeleteLayoutArgs);

                    ShowOnlyLayout = IsDeleteLayout || IsTemporaryLayout;
                }
            }
        }

        public bool ShowOnlyLayout
        {
            get { return _showOnlyLayout; }
            // The private setter keeps this value derived only from IsTemporaryLayout and
            // IsDeleteLayout.
            private set
            {
                if (_showOnlyLayout != value)
                {
                    _showOnlyLayout = value;
                    NotifyPropertyChanged(_showOnlyLayout_ChangeArgs);
                }
            }
        }

        public bool IsPopupOpen
        {
            get { return _isPoupOpen; }
            set
            {
                // OnPopupErrorMessage sets this to true, and LayoutPanelLostFocus sets it to
                // false, on focus loss or on the timer.
                if (_isPoupOpen != value)
                {
                    _isPoupOpen = value;
                    NotifyPropertyChanged(_isPoupOpenChangeArgs);
                }
            }
        }

        public string PopupErrorMessage
        {
            get { return _popupErrorMessage; }
            set
            {
                // Holds the last message passed to OnPopupErrorMessage. Closing the popup does not
                // clear it.
                if (_popupErrorMessage != value)
                {
                    _popupErrorMessage = value;
                    NotifyPropertyChanged(_popupErrorMessageChangeArgs);
                }
            }
        }

        public bool IsCopyLayoutToDeliveryInvoiceEnabled
        {
            get { return _isCopyLayoutToDeliveryInvoiceEnabled; }
            set
            {
                // Derived in OnModelChanged: true only when the model's form type is
                // DeliveryInvoice.
                if (_isCopyLayoutToDeliveryInvoiceEnabled != value)
                {
                    _isCopyLayoutToDeliveryInvoiceEnabled=value;
                    NotifyPropertyChanged(_isCopyLayoutEnabledToDeliveryInvoiceChangeArgs);
                }
            }
        }

        public bool IsCopyLayoutToQuoteEnabled
        {
            get{ return _isCopyLayoutToQuoteEnabled; }
            set
            {
                // Derived in OnModelChanged: true only when the model's form type is Quote.
                if (_isCopyLayoutToQuoteEnabled != value)
                {
                    _isCopyLayoutToQuoteEnabled = value;
                    NotifyPropertyChanged(_isCopyLayoutToQuoteEnabledChangeArgs);
                }
            }
        }
        #endregion

        #region Helper Method
        /// <summary>
        /// Modelの値の変更時の処理。
        /// </summary>
        protected virtual void OnModelChanged()
        {
            // Selection is derived by comparing IDs with Founder.Layout. The name goes through the
            // LayoutName setter, so an armed cancel flag would swallow it.
            this.IsSelected = this.Model.ID == Founder.Layout.ID;
            this.LayoutName = this.Model.LayoutName;
            // The plain setters are used so that loading a model neither queries nor writes the
            // database and raises no check-box notification.
            this.UsuallyUse = this.Model.UsuallyUse;
            this.Visibility = this.Model.Visibility;

            // At most one of the two copy flags is true, and both are false for any other form
            // type.
            this.IsCopyLayoutToDeliveryInvoiceEnabled = this.Model.FormType == FormType.DeliveryInvoice;
            this.IsCopyLayoutToQuoteEnabled = this.Model.FormType == FormType.Quote;

            // Without an image ID the method stops here, and ImageUrl keeps whatever it held
            // before.
            if (!this.Model.ImageID.HasValue)
            {
                return;
            }

            try
            {
                // 画像を取得する。
                IDaoManager daoManager = UnitySingleton.Instance.Container.Resolve<IDaoManager>();
                // The image DAO comes from a newly resolved IDaoManager, not from the injected
                // DaoManager.
                IImageDao imageDao = daoManager.GetDao<IImageDao>(true);

                var image =
                    imageDao.GetQuery()
                        .Where(i => i.ID == this.Model.ImageID)
                        .AsEnumerable()
                        .Take(1)
                        .First();

                // Any failure, including First finding no row, is swallowed by the empty catch and
                // leaves ImageUrl unchanged.
                this.ImageUrl = image.ImageData.ToBitmapImage();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// テンプレートパネルのPopupに表示するエラーメッセージ。
        /// </summary>
        /// <param name="errorMsg">表示メッセージ</param>
        protected void OnPopupErrorMessage(string errorMsg)
        {
            // 現在表示されているTimerを破棄。
            if (this._timer != null)
            {
                // Disposing the running timer first means only the latest message gets the
                // five-second close.
                this._timer.Dispose();
                this._timer = null;
            }

            // Opening the popup, focusing the panel and setting the message leave
            // _isShowPopupMesage unchanged. That marker belongs to the usually-use and visibility
            // setters.
            IsPopupOpen = true;

            // The timer created below calls LayoutPanelLostFocusCommand.Execute with null state
            // after 5000 ms. Its 5000 ms period would repeat, but LayoutPanelLostFocus disposes
            // the timer on the first tick. Like every System.Threading.Timer callback, it runs on
            // a thread-pool thread.
            LayoutPanelFocus = true;

            // メッセージを表示する。
            this.PopupErrorMessage = errorMsg;

            // タイマーの開始。
            this._timer = new System.Threading.Timer(LayoutPanelLostFocusCommand.Execute, null, 5000, 5000);
        }

        #endregion
    }
}
