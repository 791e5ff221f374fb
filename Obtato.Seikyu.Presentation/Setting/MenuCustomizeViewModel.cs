/*
 * View model for a settings page where the user builds a custom menu. The right list offers the
 * available menu items, filtered by the category picked in MenuTypeList, and the left list holds
 * the user's categories, each followed by its item rows while expanded. At construction the saved
 * categories are copied into CustomizeMenuItem wrappers. Commands then rename, add, delete and
 * move rows, and GetData writes the category rows back through ConvertViewToData. Category order
 * comes from left-list position, while item order lives in each CommandMenuCategory's MenuItems,
 * so every item move updates both.
 */
using Unity;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Presentation.Dialog;
using Obtato.Seikyu.Presentation.Properties;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.PresentationCore.Commands;

namespace Obtato.Seikyu.Presentation.Setting
{
    /// <summary>
    /// Overrides InitialLoad, ConvertDataToView, ConvertViewToData and GetData from
    /// UCSettingViewModelBase&lt;UserSetting&gt;. The constructor stores its three inputs and calls
    /// InitialLoad itself, so the lists are complete when construction returns. Left-list rows and
    /// right-list rows are both CustomizeMenuItem instances. Child rows are rebuilt as new objects
    /// on every expand, collapse or move, so code must not keep references to child rows across
    /// those operations.
    /// </summary>
    public class MenuCustomizeViewModel : UCSettingViewModelBase<UserSetting>
    {
        #region 定数定義

        /// <summary>
        /// Name given to the synthetic first entry of the category list. GetDisplayTargetList
        /// recognises the "all" choice by comparing the category Name with this constant, not by
        /// its CategoryType, so renaming the constant changes both the label and the check.
        /// </summary>
        private const string MENU_CATEGORY_ALL = "すべて";
        /// <summary>
        /// Item limit per left-list category. OnAddSettingMenuItemClick refuses when
        /// MenuItems.Count is already greater than or equal to this value, so a category can reach
        /// 20 items but never 21. The same figure is written into
        /// ERROR_MESSAGE_CANNOT_ADD_OVER_LIMIT, so the text must change with it.
        /// </summary>
        private const int MENU_MAX_COUNT = 20;
        /// <summary>
        /// Chosen by OnDeleteMenuItemClick when the selected default row is an item; the category
        /// counterpart is ERROR_MESSAGE_CANNOT_DELETE_CATEGORY, picked by IsMenuCategory.
        /// </summary>
        private const string ERROR_MESSAGE_CANNOT_DELETE_ITEM = "選択された項目は削除できません。";
        /// <summary>
        /// Chosen by OnChangeMenuLabelClick when the selected default row is an item;
        /// ERROR_MESSAGE_CANNOT_REMANE_CATEGORY is used for a default category row.
        /// </summary>
        private const string ERROR_MESSAGE_CANNOT_RENAME_ITEM = "選択された項目の名前は変更できません。";
        /// <summary>
        /// The {0} placeholder is filled by the up and down move handlers with the DisplayName of
        /// the default item's parent category, through string.Format.
        /// </summary>
        private const string ERROR_MESSAGE_CANNOT_MOVE = "選択された項目は{0}から移動できません。";
        private const string ERROR_MESSAGE_CANNOT_DELETE_CATEGORY = "選択された分類は削除できません。";
        private const string ERROR_MESSAGE_CANNOT_REMANE_CATEGORY = "選択された分類の名前は変更できません。";
        /// <summary>
        /// Shown when the left-list selection is a FreeMenuCategory row, which cannot own items,
        /// because the item constructor throws for such a parent.
        /// </summary>
        private const string ERROR_MESSAGE_CANNOT_ADD_ITEM = "選択された分類にはメニューを追加できません。";
        /// <summary>
        /// Shown when the right-list selection is itself a category row, because only single items
        /// can be copied into the left list.
        /// </summary>
        private const string ERROR_MESSAGE_CANNOT_ADD_CATEGORY = "選択した分類は追加できません。";
        private const string ERROR_MESSAGE_CANNOT_ADD_OVER_LIMIT = "1つの分類に登録できるメニューは20個までです。";

        #endregion

        #region メンバ変数

        /// <summary>
        /// 表示する項目を保持しているリスト(分類リスト） 
        /// </summary>
        private ObservableCollection<MenuCategoryBase> _menuTypeList;
        /// <summary>
        /// 選択中項目（分類）
        /// </summary>
        private MenuCategoryBase _menuTypeSelectedItem;
        /// <summary>
        /// 表示する項目を保持しているリスト(右リスト） 
        /// </summary>
        private ObservableCollection<CustomizeMenuItem> _targetMenuList = new ObservableCollection<CustomizeMenuItem>();
        /// <summary>
        /// 選択中項目（右リスト）
        /// </summary>
        private CustomizeMenuItem _targetMenuSelectedItem;
        /// <summary>
        /// 左リスト
        /// </summary>
        private ObservableCollection<CustomizeMenuItem> _displayMenuList;
        /// <summary>
        /// 選択中項目（左リスト）
        /// </summary>
        private CustomizeMenuItem _displayMenuSelectedItem;
        /// <summary>
        /// 追加ボタンがアクティブかどうか
        /// </summary>
        private bool _isVisibleAddMenu;
        /// <summary>
        /// EditContextMenuがアクティブかどうか
        /// </summary>
        private bool _isVisibleEditContextMenu;
        /// <summary>
        /// ユーザー設定
        /// </summary>
        private UserSetting _userSetting;
        /// <summary>
        /// 帳票テンプレートリスト
        /// </summary>
        private List<FormTemplateInfo> _formTemplateList;
        /// <summary>
        /// お気に入りリスト
        /// </summary>
        private List<Favorite> _favoriteList;
        /// <summary>
        /// 表示名変更ポップアップ
        /// </summary>
        private bool _isChangeLabelPopupOpen;
        /// <summary>
        /// 表示名変更ポップアップのエラーメッセージ
        /// </summary>
        private string _changeLabelPopupErrorMessage;
        /// <summary>
        /// 削除確認ポップアップ
        /// </summary>
        private bool _isDeleteItemPopupOpen;
        /// <summary>
        /// 削除確認ポップアップのエラーメッセージ
        /// </summary>
        private string _deleteItemPopupErrorMessage;
        /// <summary>
        /// スクロールリストボックス内の選択アイテムを中央もってくる
        /// </summary>
        private CustomizeMenuItem _scrollTargetItem;

        /// <summary>
        /// 追加できないメニューが選択されたときにするポップアップを出すか
        /// </summary>
        private bool _isAddMenuItemPopupOpen;
        /// <summary>
        /// 追加できないメニューが選択されたときにするポップアップに渡すメッセージ
        /// </summary>
        private string _addMenuItemPopupMessage;

        #endregion

        #region プロパティ

        /// <summary>
        /// 表示する項目を保持しているリスト
        /// </summary> 
        public ObservableCollection<MenuCategoryBase> MenuTypeList
        {
            // Only ConvertDataToView fills the backing field, directly and without raising
            // PropertyChanged; the setter is private and is not called in this class.
            get { return this._menuTypeList; }
            private set
            {
                this._menuTypeList = value;
                this.NotifyPropertyChanged(_menuTypeListChangedArgs);
            }
        }

        /// <summary>
        /// 選択中項目
        /// </summary>
        public MenuCategoryBase MenuTypeSelectedItem
        {
            get
            {
                return this._menuTypeSelectedItem;
            }
            set
            {
                // A null value is ignored, so clearing the list selection keeps the current
                // category and right list. The same value is ignored as well, so the right list is
                // rebuilt only when the category really changes.
                if (value == null)
                {
                    return;
                }

                if (this._menuTypeSelectedItem == value)
                {
                    return;
                }
                this._menuTypeSelectedItem = value;
                this.NotifyPropertyChanged(_menuTypeSelectedItemChangedArgs);

                // GetDisplayTargetList empties the collection currently bound and returns a newly
                // built one, so any right-list selection from before no longer belongs to the
                // displayed list.
                this.TargetMenuList = this.GetDisplayTargetList(this._menuTypeSelectedItem);
            }
        }

        /// <summary>
        /// 表示する項目を保持しているリスト
        /// </summary> 
        public ObservableCollection<CustomizeMenuItem> TargetMenuList
        {
            get { return this._targetMenuList; }
            set
            {
                this._targetMenuList = value;
                this.NotifyPropertyChanged(_targetMenuListChangedArgs);
            }
        }

        /// <summary>
        /// 選択中項目
        /// </summary>
        public CustomizeMenuItem TargetMenuSelectedItem
        {
            get
            {
                return this._targetMenuSelectedItem;
            }
            set
            {
                // The setter has no equality check, so every assignment raises PropertyChanged,
                // even when the same row is assigned again.
                this._targetMenuSelectedItem = value;
                this.NotifyPropertyChanged(_targetMenuSelectedItemChangedArgs);

                // The Add button's visibility follows only the right selection. The AddMenuItem
                // command's CanExecute, IsValidAddExecute, also requires a left selection.
                this.IsVisibleAddMenu = (this.TargetMenuSelectedItem != null);

            }
        }

        /// <summary>
        /// 表示する項目を保持しているリスト
        /// </summary> 
        public ObservableCollection<CustomizeMenuItem> DisplayMenuList
        {
            get { return this._displayMenuList; }
            set
            {
                this._displayMenuList = value;
                this.NotifyPropertyChanged(_displayMenuListChangedArgs);
            }
        }

        /// <summary>
        /// 選択中項目
        /// </summary>
        public CustomizeMenuItem DisplayMenuSelectedItem
        {
            get
            {
                return this._displayMenuSelectedItem;
            }
            set
            {
                // The previous row is captured before the field is overwritten so that its inline
                // popup can be closed. A message opened by a refused rename, delete or move
                // therefore disappears as soon as the selection moves.
                var oldValue = _displayMenuSelectedItem;

                this._displayMenuSelectedItem = value;
                this.NotifyPropertyChanged(_displayMenuSelectedItemChangedArgs);

                // The edit context menu is shown only while a left row is selected. The rename and
                // delete commands check the same condition through IsValidExecute.
                this.IsVisibleEditContextMenu = (this.DisplayMenuSelectedItem != null);

                if (oldValue != null)
                {
                    oldValue.IsPopupOpen = false;
                }
            }
        }

        /// <summary>
        /// 追加ボタンがアクティブかどうか
        /// </summary> 
        public bool IsVisibleAddMenu
        {
            get { return this._isVisibleAddMenu; }
            set
            {
                // Notifies only on a real change, unlike the popup flags above, which notify on
                // every assignment.
                if (_isVisibleAddMenu == value)
                {
                    return;
                }
                _isVisibleAddMenu = value;
                this.NotifyPropertyChanged(_isVisibleAddMenuChangedArgs);
            }
        }

        /// <summary>
        /// EditContextMenuがアクティブかどうか
        /// </summary> 
        public bool IsVisibleEditContextMenu
        {
            get { return this._isVisibleEditContextMenu; }
            set
            {
                if (_isVisibleEditContextMenu == value)
                {
                    return;
                }
                _isVisibleEditContextMenu = value;
                this.NotifyPropertyChanged(_isVisibleEditContextMenuChangedArgs);
            }
        }

        /// <summary>
        /// 「すべて」ボックスの名称の変更を実行します
        /// </summary>
        public SimpleCommand<object,object> ChangeMenuLabel
        {            
            // Created in InitialLoad with IsValidExecute as CanExecute, so it can run only while a
            // left-list row is selected. It runs OnChangeMenuLabelClick.
            get; 
            private set;
        }

        /// <summary>
        /// 「すべて」ボックス内に任意の分類項目の追加を実行します
        /// </summary>
        public SimpleCommand<object, object> AddMenuCategory
        {
            // Has no CanExecute predicate. A new category can be added whatever the selection; it
            // is always appended at the end of the left list.
            get;
            private set;
        }

        /// <summary>
        /// 「すべて」ボックス内に任意の分類ボックスを削除します
        /// </summary>
        public SimpleCommand<object, object> DeleteMenuItem
        {
            // Created with IsValidExecute, so it needs a left selection. OnDeleteMenuItemClick
            // still rechecks for null, because the key handler calls it directly.
            get;
            private set;
        }

        /// <summary>
        /// 一つ上に移動
        /// </summary>
        public SimpleCommand<object, object> UpDisplayMenu
        {
            // Has no CanExecute predicate; OnUpDisplayMenuItemClick returns early when nothing is
            // selected or the row is first.
            get;
            private set;
        }

        /// <summary>
        /// 一つ下に移動
        /// </summary>
        public SimpleCommand<object, object> DownDisplayMenu
        {
            get;
            private set;
        }

        /// <summary>
        /// 設定側メニューにメニューを追加
        /// </summary>
        public SimpleCommand<object, object> AddMenuItem
        {
            // Created with IsValidAddExecute, so it needs a selection in both lists.
            // OnAddSettingMenuItemClick repeats both checks before copying.
            get;
            private set;
        }

        /// <summary>
        /// 左リストビュでのキーダウンイベント用
        /// </summary>
        public SimpleCommand<object, EventToCommandArgs> KeyDownCommand
        {
            // Routes key presses from the left list to OnKeyDownListView: F2 renames, F9 or Delete
            // deletes, and plus or Right expands while minus or Left collapses.
            get;
            private set;
        }

        /// <summary>
        /// 左リストビュでのクリックハンドリングように作った(選択を外す）
        /// </summary>
        public SimpleCommand<object, EventToCommandArgs> ListViewClickCommand
        {
            // Clears the left selection through OnListViewClick, which also hides the edit context
            // menu through the DisplayMenuSelectedItem setter.
            get;
            private set;
        }

        /// <summary>
        /// 右リストビュでのクリックハンドリングように作った(選択を外す）
        /// </summary>
        public SimpleCommand<object, EventToCommandArgs> TargetListClickCommand
        {
            get;
            private set;
        }

        /// <summary>
        /// 右リストビュでのキーダウンイベント用
        /// </summary>
        public SimpleCommand<object, EventToCommandArgs> TargetListKeyDownCommand
        {
            // Routes right-list keys to OnKeyDownTargetList, which supports only expand and
            // collapse, because right-list rows cannot be renamed or deleted.
            get;
            private set;
        }
        
        /// <summary>
        /// メニューのデータを変えること発生したか？
        /// </summary>
        public bool IsMenuChanged
        {
            // Set false by the constructor and set true by the rename, add, delete and move
            // handlers. Nothing in this class sets it back to false.
            get;
            private set;
        }

        /// <summary>
        /// 表示名変更ポップアップのフラグ
        /// </summary>
        public bool IsChangeLabelPopupOpen
        {
            // Unlike IsAddMenuItemPopupOpen, this setter raises PropertyChanged on every
            // assignment, including a repeat of the value it already holds.
            get
            {
                return this._isChangeLabelPopupOpen;
            }
            set
            {
                this._isChangeLabelPopupOpen = value;
                this.NotifyPropertyChanged(_isChangeLabelPopupOpenChangedArgs);
            }
        }

        /// <summary>
        /// 表示名変更ポップアップのエラーメッセージ
        /// </summary>
        public string ChangeLabelPopupErrorMessage
        {
            get
            {
                return this._changeLabelPopupErrorMessage;
            }
            set
            {
                // Written just before IsChangeLabelPopupOpen is set true, so the popup has its
                // text when it opens.
                this._changeLabelPopupErrorMessage = value;
                this.NotifyPropertyChanged(_changeLabelPopupErrorMessageChangedArgs);
            }
        }

        /// <summary>
        /// 削除ポップアップのフラグ
        /// </summary>
        public bool IsDeleteItemPopupOpen
        {
            get
            {
                return this._isDeleteItemPopupOpen;
            }
            set
            {
                // Used only when OnDeleteMenuItemClick runs with a null sender; keyboard deletes
                // show their message on the row's own IsPopupOpen instead.
                this._isDeleteItemPopupOpen = value;
                this.NotifyPropertyChanged(_isDeleteItemPopupOpenChangedArgs);
            }
        }

        /// <summary>
        /// 削除ポップアップのエラーメッセージ
        /// </summary>
        public string DeleteItemPopupErrorMessage
        {
            get
            {
                return this._deleteItemPopupErrorMessage;
            }
            set
            {
                this._deleteItemPopupErrorMessage = value;
                this.NotifyPropertyChanged(_deleteItemPopupErrorMessageChangedArgs);
            }
        }

        /// <summary>
        /// スクロールリストボックス内の選択アイテムを中央もってくる
        /// </summary> 
        public CustomizeMenuItem ScrollTargetItem
        {
            get { return this._scrollTargetItem; }
            set
            {
                // Set after every add or move to the row that should be brought into view. It
                // notifies on each assignment, so assigning the same row again still raises the
                // change.
                this._scrollTargetItem = value;
                this.NotifyPropertyChanged(_scrollTargetItemChangedArgs);
            }
        }


        /// <summary>
        /// 追加できないメニューが選択されたときにするポップアップを出すかのフラグ
        /// </summary>
        public bool IsAddMenuItemPopupOpen
        {
            get
            {
                return this._isAddMenuItemPopupOpen;
            }
            set
            {
                // Skips notification when the value is unchanged. OnAddSettingMenuItemClick only
                // ever sets it to true, so a second refusal raises nothing until something sets
                // the flag back to false.
                if (this._isAddMenuItemPopupOpen == value)
                {
                    return;
                }

                this._isAddMenuItemPopupOpen = value;
                this.NotifyPropertyChanged(_isAddMenuItemPopupOpenChangedArgs);
            }
        }

        /// <summary>
        /// 追加できないメニューが選択されたときにするポップアップに渡すメッセージ
        /// </summary>
        public string AddMenuItemPopupMessage
        {
            get
            {
                return this._addMenuItemPopupMessage;
            }
            set
            {
                // The message is compared before notifying, so repeating the same refusal message
                // raises no change for this property.
                if (this._addMenuItemPopupMessage == value)
                {
                    return;
                }

                this._addMenuItemPopupMessage = value;
                this.NotifyPropertyChanged(_addMenuItemPopupMessageChangedArgs);
            }
        }

        #endregion 

        #region コンストラクタ

        /// <summary>
        /// メニューカスタマイズ設定用viewモデルのコンストラクタ
        /// </summary>
        /// <param name="userSetting">ユーザー設定クラス</param>
        /// <param name="formTemplateList">帳票テンプレートリスト</param>
        /// <param name="favorite">お気に入りリスト</param>
        public MenuCustomizeViewModel(UserSetting userSetting, List<FormTemplateInfo> formTemplateList, List<Favorite> favorite)
        {
            // The three inputs are kept by reference. _userSetting is the same object that GetData
            // later rewrites and returns.
            this._userSetting = userSetting;
            this._formTemplateList = formTemplateList;
            this._favoriteList = favorite;
            this.IsMenuChanged = false;
            // InitialLoad must run after the fields are stored, because building the category list
            // and both lists reads _formTemplateList, _favoriteList and _userSetting.
            this.InitialLoad();
        }
        #endregion 

        /// <summary>
        /// CanExecute for rename and delete. The sender is ignored and only a left selection is
        /// required.
        /// </summary>
        private bool IsValidExecute(object sender)
        {
            return DisplayMenuSelectedItem != null;
        }

        /// <summary>
        /// CanExecute for adding. A copy needs a source row on the right and a destination row,
        /// category or item, on the left.
        /// </summary>
        private bool IsValidAddExecute(object sender)
        {
            return TargetMenuSelectedItem != null && DisplayMenuSelectedItem != null;
        }

        /// <summary>
        /// Starts inline renaming of the selected left row. Default rows, meaning built-in
        /// categories and items whose ItemType is not FormatTemplate, are refused with a message
        /// instead.
        /// </summary>
        private void OnChangeMenuLabelClick(object sender)
        {
            if (DisplayMenuSelectedItem == null)
            {
                return;
            }

            if (DisplayMenuSelectedItem.IsDefault)
            {
                // デフォルトのボックスの名前は変更できない
                string message = DisplayMenuSelectedItem.IsMenuCategory
                    ? ERROR_MESSAGE_CANNOT_REMANE_CATEGORY
                    : ERROR_MESSAGE_CANNOT_RENAME_ITEM;

                // A null sender is the command path with no parameter, and the page-level popup
                // shows the message. Any other sender, such as the Key that OnKeyDownListView
                // passes for F2, puts the message on the row's own popup next to the row.
                if (sender == null)
                {
                    ChangeLabelPopupErrorMessage = message;
                    IsChangeLabelPopupOpen = true;
                }
                else
                {
                    DisplayMenuSelectedItem.PopupErrorMessage = message;
                    DisplayMenuSelectedItem.IsPopupOpen = true;
                }
                return;
            }
            // IsMenuChanged is set when editing begins, before any name is typed. Setting
            // IsEditing true pulses SetFocus and re-announces DisplayName. The new name is
            // committed later by the row's DisplayName setter.
            this.IsMenuChanged = true;
            this.DisplayMenuSelectedItem.IsEditing = true;
        }

        private void OnAddMenuCategoryItemClick(object sender)
        {
            // Builds a CommandMenuCategory with CategoryType Free. The wrapper therefore gets
            // IsDefault false, so it can be renamed and deleted, and IsFreeMenuCategory false, so
            // it can hold items. IsFreeMenuCategory depends on the class, not on CategoryType.
            this.IsMenuChanged = true;
            CommandMenuCategory commandMenuCategory = new CommandMenuCategory();
            commandMenuCategory.MenuItems = new ObservableCollection<MenuItem>();
            commandMenuCategory.CategoryType = MenuCategoryType.Free;
            MenuCustomizeViewModel.CustomizeMenuItem newCategoryItem = new MenuCustomizeViewModel.CustomizeMenuItem(commandMenuCategory);

            // Subscribing RemoveSelfEvent lets OnLostFocusTextBox drop the row if the user leaves
            // the name blank. OnLostFocusTextBox removes a row only when a subscriber exists.
            newCategoryItem.RemoveSelfEvent += EventHandlerUtils.MakeWeak<EventArgs>(OnRemoveDisplayItem,
                    eh => newCategoryItem.RemoveSelfEvent -= eh);

            // Left-list category rows send clicks to OnSettingListItemClick, which toggles
            // expansion inside DisplayMenuList rather than TargetMenuList.
            newCategoryItem.MenuListClickCommand = new SimpleCommand<object, object>(OnSettingListItemClick);
            this.DisplayMenuList.Add(newCategoryItem);
            // The selection is assigned before IsEditing and IsNewAdd so that both flags land on
            // the new row. IsNewAdd lets ForcusCommand focus the edit box once when it appears.
            this.DisplayMenuSelectedItem = newCategoryItem;
            this.DisplayMenuSelectedItem.IsEditing = true;
            this.DisplayMenuSelectedItem.IsNewAdd = true;
            // Scrolls the view to the appended row, because a new category is always added at the
            // end of a possibly long list.
            this.ScrollTargetItem = newCategoryItem;
        }

        private void OnTargetListItemClick(object senderObject)
        {
            // Same toggle logic as the left list, applied to TargetMenuList. Right-list categories
            // get this command through AddCategoryItemClickCommand.
            ExecuteCategoryMenuClick(senderObject, this.TargetMenuList);
        }

        /// <summary>
        /// Deletes the selected left row after a Yes/No confirmation, then selects a neighbouring
        /// row. Default rows are refused, and the message is placed according to the sender, as in
        /// OnChangeMenuLabelClick.
        /// </summary>
        private void OnDeleteMenuItemClick(object sender)
        {
            if (DisplayMenuSelectedItem == null)
            {
                return;
            }

            // The dialog service is resolved from the Unity container on every call, before the
            // default check, even when no dialog will be shown.
            IDialogService dialogService = UnitySingleton.Instance.Container.Resolve<IDialogService>();

            if (DisplayMenuSelectedItem.IsDefault)
            {
                // デフォルトのアイテムは削除できない
                string checkMessage
                    = DisplayMenuSelectedItem.IsMenuCategory
                    ? ERROR_MESSAGE_CANNOT_DELETE_CATEGORY
                    : ERROR_MESSAGE_CANNOT_DELETE_ITEM;

                if (sender == null)
                {
                    DeleteItemPopupErrorMessage = checkMessage;
                    IsDeleteItemPopupOpen = true;
                }
                else
                {
                    DisplayMenuSelectedItem.PopupErrorMessage = checkMessage;
                    DisplayMenuSelectedItem.IsPopupOpen = true;
                }
                return;
            }
            else
            {
                // 選択したアイテムのインデックスを取得
                int index = this.DisplayMenuList.IndexOf(DisplayMenuSelectedItem);

                // -1 means the selected object is no longer a row, for example a child row that an
                // expand or move rebuilt as a new wrapper.
                if (index < 0)
                {
                    return;
                }

                // A category that still owns items gets its own confirmation. Its visible child
                // rows are removed before the category row. The category then drops out of the
                // saved menu, because ConvertViewToData collects only the category rows still in
                // the list.
                if (DisplayMenuSelectedItem.IsMenuCategory
                    && (DisplayMenuSelectedItem.MenuCategory as CommandMenuCategory).MenuItems.Count > 0)
                {
                    // メニュー項目を持ってるメニュー分類の場合
                    //「この分類を"MSG207"削除してもよろしいですか」のMSG処理
                    if (MessageBoxResult.Yes
                        != dialogService.Show(Resources.Message007_M901,
                        MessageBoxButton.YesNo, MessageBoxImage.Question))
                    {
                        return;
                    }
                    // Child rows are found by their Parent reference, so a collapsed category has
                    // no child rows here and nothing is removed.
                    RemoveChildMenuList(DisplayMenuSelectedItem, this.DisplayMenuList);
                    DisplayMenuList.Remove(DisplayMenuSelectedItem);
                }
                else
                {
                    //「この[項目/分類]を削除してよろしいですか」のMSG処理
                    string targetText
                        = DisplayMenuSelectedItem.IsMenuCategory ? "分類" : "項目";

                    // ShowG901 receives the word for category or item to fill its confirmation
                    // text. Any answer other than Yes cancels without changes.
                    if (dialogService.ShowG901(targetText) != MessageBoxResult.Yes)
                    {
                        return;
                    }

                    // An empty category only needs its row removed. An item goes through Remove(),
                    // which takes its MenuItem out of the parent's MenuItems and raises
                    // RemoveSelfEvent. OnRemoveDisplayItem then removes the row, so the saved
                    // order and the list stay in step.
                    if (DisplayMenuSelectedItem.IsMenuCategory)
                    {
                        this.DisplayMenuList.Remove(DisplayMenuSelectedItem);
                    }
                    else
                    {
                        DisplayMenuSelectedItem.Remove();
                    }
                }

                // Reached only after a confirmed removal; refusals and cancelled dialogs return
                // earlier and leave the flag untouched.
                this.IsMenuChanged = true;

                // 削除された後更にそのindexに選択したアイテムがあれば
                // そのアイテムを選択する。
                if (DisplayMenuList.Count > index)
                {
                    // Reselecting at the old index lets the user keep deleting in place. Example:
                    // deleting index 2 of 5 rows selects the row that moved up into index 2.
                    // Deleting the last row, index 3 of 4, leaves 3 rows, so the next branch
                    // selects index 2.
                    DisplayMenuSelectedItem = DisplayMenuList[index];
                }
                // 削除された後そのindexに選択したアイテムがない場合
                else if (DisplayMenuList.Count > 0)
                {
                    // 最後のアイテム選択
                    DisplayMenuSelectedItem = DisplayMenuList[DisplayMenuList.Count - 1];
                }
            }
        }

        private void OnSettingListItemClick(object senderObject)
        {
            // Left-list entry point for category clicks, wired as MenuListClickCommand on every
            // left category row that is built here.
            ExecuteCategoryMenuClick(senderObject, this.DisplayMenuList);
        }

        /// <summary>
        /// リスト内のメニュー分類をクリック処理
        /// </summary>
        /// <param name="senderObject">sender</param>
        private void ExecuteCategoryMenuClick(object senderObject, ObservableCollection<CustomizeMenuItem> targetList)
        {
            // Expects the EventToCommandArgs from the click binding. Its CommandParameter must be
            // the clicked CustomizeMenuItem, so any other argument shape is silently ignored.
            EventToCommandArgs argss = senderObject as EventToCommandArgs;

            if(argss == null)
            {
                return;
            }

            CustomizeMenuItem selectedMenuItem = argss.CommandParameter as CustomizeMenuItem;

            if (selectedMenuItem == null)
            {
                return;
            }

            // Item rows have nothing to toggle. FreeMenuCategory rows pass this check, but
            // CreateChildMenuItem returns null for them, so expanding one adds nothing.
            if (!selectedMenuItem.IsMenuCategory)
            {
                return;
            }

            if(targetList == null)
            {
                return;
            }

            // An expanded category loses its child rows. A collapsed one gets freshly built rows
            // from its MenuItems, inserted right after the category. The flag is flipped only
            // after the rows have changed.
            if (selectedMenuItem.IsExpand)
            {
                RemoveChildMenuList(selectedMenuItem, targetList);
            }
            else
            {
                AddChildMenuList(selectedMenuItem, targetList);
            }
            selectedMenuItem.IsExpand = !selectedMenuItem.IsExpand;

            //Mvvmのパターンでは通知をしてくれないので、手動で通知するため以下を作った
            if(targetList == this.TargetMenuList)
            {
                this.NotifyPropertyChanged(_targetMenuListChangedArgs);
            }else if( targetList == this.DisplayMenuList)
            {
                this.NotifyPropertyChanged(_displayMenuListChangedArgs);
            }else{
                throw new ArgumentException("targetList is invalid object");
            }
        }

        /// <summary>
        /// リスト内のメニュー分類を展開処理
        /// </summary>
        /// <param name="selectedItem">選択内容</param>
        private void ExecuteExpandCategory(CustomizeMenuItem selectedMenuItem, ObservableCollection<CustomizeMenuItem> targetList)
        {
            // Keyboard path for expanding. Nulls, item rows, FreeMenuCategory rows and categories
            // that are already expanded are skipped. The row is then wrapped in an
            // EventToCommandArgs so the click path and the key path share one toggle.
            if (selectedMenuItem == null || !selectedMenuItem.IsMenuCategory || selectedMenuItem.IsFreeMenuCategory || selectedMenuItem.IsExpand)
            {
                return;
            }

            EventToCommandArgs argss = new EventToCommandArgs(null, null, selectedMenuItem, null);
            ExecuteCategoryMenuClick(argss, targetList);
        }

        /// <summary>
        /// リスト内のメニュー分類を縮小処理
        /// </summary>
        /// <param name="selectedItem">選択内容</param>
        private void ExecuteCollapssCategory(CustomizeMenuItem selectedMenuItem, ObservableCollection<CustomizeMenuItem> targetList)
        {
            // Counterpart of ExecuteExpandCategory that acts only on expanded categories. Because
            // the toggle flips IsExpand, calling the click path here collapses the category.
            if (selectedMenuItem == null || !selectedMenuItem.IsMenuCategory || selectedMenuItem.IsFreeMenuCategory || !selectedMenuItem.IsExpand)
            {
                return;
            }

            EventToCommandArgs argss = new EventToCommandArgs(null, null, selectedMenuItem, null);
            ExecuteCategoryMenuClick(argss, targetList);
        }

        /// <summary>
        /// リスト内のメニュー上に取得
        /// </summary>
        /// <param name="source">対象データ</param>
        /// <returns>上のメニューアイテム</returns>
        private CustomizeMenuItem GetUpperMenuItem(CustomizeMenuItem source)
        {
            // Finds the row after which an item moving up out of its category should land. The
            // caller uses it only when the row directly above the item is a category, so index-1
            // is normally that category.
            int index = this.DisplayMenuList.IndexOf(source);

            // Returns null when the source is missing or first, and the caller then refuses the
            // move.
            if (index == -1 || index == 0)
            {
                return null;
            }

            CustomizeMenuItem upItem = this.DisplayMenuList[index - 1];

            // A category in row 0 has nothing above it, so there is no earlier category to receive
            // the item.
            if (this.DisplayMenuList.IndexOf(upItem) == 0)
            {
                return null;
            }

            // Example: [A, a1, a2, B, b1] with b1 at index 4. upItem is B at 3; B is expanded, so
            // row index-2, which is 2, gives a2, and the caller appends the item under a2's parent
            // A. With A collapsed, [A, B, b1] gives row 0, A itself.
            if (upItem.IsMenuCategory && upItem.IsExpand)
            {
                upItem = this.DisplayMenuList[index - 2];
            }

            //アイテムが"フリー項目"の場合は再帰処理
            if (upItem.IsFreeMenuCategory)
            {
                // A FreeMenuCategory cannot own items, so the search restarts from that row and
                // looks further up.
                return GetUpperMenuItem(upItem);
            }

            return upItem;
        }

        /// <summary>
        /// リスト内のメニュー下に取得
        /// </summary>
        /// <param name="source">対象データ</param>
        /// <returns>下のメニューアイテム</returns>
        private CustomizeMenuItem GetLowerMenuItem(CustomizeMenuItem source)
        {
            // Returns the row just below the source. FreeMenuCategory rows are skipped by
            // recursion, and null is returned when the source is missing or last. The down-move
            // caller uses it only when that row is a category, which then receives the item at its
            // first position.
            int index = this.DisplayMenuList.IndexOf(source);

            if (index == -1 || index == this.DisplayMenuList.Count - 1)
            {
                return null;
            }

            CustomizeMenuItem downItem = this.DisplayMenuList[index + 1];

            //アイテムが"フリー項目"の場合は再帰処理
            if (downItem.IsFreeMenuCategory)
            {
                // If only FreeMenuCategory rows follow, the recursion reaches the last row and
                // returns null, and the move is refused.
                return GetLowerMenuItem(downItem);
            }
            return downItem;
        }

        /// <summary>
        /// Moves the selected left row up one step. A category jumps above the previous category
        /// and takes its children with it. An item swaps with a sibling above, or, when its own
        /// category row is directly above, moves to the end of the previous category that can hold
        /// items.
        /// </summary>
        private void OnUpDisplayMenuItemClick(object sender)
        {
            if (DisplayMenuSelectedItem == null || DisplayMenuList == null)
            {
                return;
            }

            // 左リストの選択行なしの場合
            int curIndex = DisplayMenuList.IndexOf(DisplayMenuSelectedItem);

            // Row 0 cannot move; -1 means the selection is no longer a row in the list.
            if (curIndex <= 0)
            {
                return;
            }

            // 移動させるアイテム
            CustomizeMenuItem moveItem = DisplayMenuSelectedItem;

            //移動させるアイテムがメニュー分類の場合
            if (moveItem.IsMenuCategory)
            {
                // 目的地アイテム
                CustomizeMenuItem toItem = null;

                // Scans upward for the nearest category row, skipping item rows of other
                // categories. If none is found the category is already the first group.
                for (int i = curIndex - 1; i >= 0; i--)
                {
                    if (DisplayMenuList[i].IsMenuCategory)
                    {
                        toItem = DisplayMenuList[i];
                        break;
                    }
                }

                if (toItem == null)
                {
                    return;
                }

                int moveTargetIndex = DisplayMenuList.IndexOf(toItem);

                IsMenuChanged = true;

                // Example: [A, a1, B, b1] with B selected. toItem is A at 0. Removing B gives [A,
                // a1, b1], and inserting at 0 gives [B, A, a1, b1]. Removing B first does not
                // shift A's index, because A is above B.
                DisplayMenuList.Remove(moveItem);
                DisplayMenuList.Insert(moveTargetIndex, moveItem);

                // The category row moved alone and left its child rows behind. Removing them by
                // Parent and rebuilding them after the category gives [B, b1, A, a1]. IsExpand is
                // forced true because the children are now shown.
                RemoveChildMenuList(moveItem, this.DisplayMenuList);
                AddChildMenuList(moveItem, this.DisplayMenuList);
                moveItem.IsExpand = true;

                // The category object itself is unchanged. Reassigning it still notifies, because
                // this setter has no equality check.
                DisplayMenuSelectedItem = moveItem;

                this.ScrollTargetItem = DisplayMenuSelectedItem;

            }
            else
            {
                // 移動アイテムの直後アイテム(最終はメニュー項目の場合は分類が必ずある）
                CustomizeMenuItem upItem = DisplayMenuList[curIndex - 1];

                //直後がメニュー分類ではない場合
                if (!upItem.IsMenuCategory)
                {
                    // Sibling swap: the row moves up one position in the list, and UpItem makes
                    // the same swap in the parent's MenuItems. That keeps ConvertViewToData's
                    // saved order equal to what is displayed.
                    DisplayMenuList.Remove(moveItem);
                    DisplayMenuList.Insert(--curIndex, moveItem);
                    DisplayMenuSelectedItem = moveItem;
                    moveItem.UpItem();
                    this.ScrollTargetItem = DisplayMenuSelectedItem;
                    IsMenuChanged = true;
                    return;
                }

                //フリー項目は上に移動できない
                if (this.DisplayMenuList.IndexOf(upItem) == 0)
                {
                    return;
                }

                //「全て」には追加できない
                if (DisplayMenuSelectedItem.IsDefault)
                {
                    string label = DisplayMenuSelectedItem.Parent.DisplayName;
                    DisplayMenuSelectedItem.PopupErrorMessage = string.Format(ERROR_MESSAGE_CANNOT_MOVE, label);
                    DisplayMenuSelectedItem.IsPopupOpen = true;
                    return;
                }

                // 直後がメニュー分類の場合、その分類の上の分類に分類の最後に移動
                CustomizeMenuItem targteItem = GetUpperMenuItem(moveItem);

                if (targteItem == null)
                {
                    return;
                }
                IsMenuChanged = true;
                // Remove() takes the MenuItem out of its current category and, through
                // RemoveSelfEvent, deletes the old row. The same MenuItem can then be wrapped
                // under its new parent without appearing twice.
                moveItem.Remove();
                CustomizeMenuItem addTarget = null;
                // A category landing row has no visible children above the moved item, so it
                // becomes the parent; otherwise the landing row is an item and its Parent is used.
                // The two-argument constructor appends the MenuItem to the end of that parent's
                // MenuItems.
                if (targteItem.Parent == null)
                {
                    addTarget = new CustomizeMenuItem(moveItem.MenuItem, targteItem);
                }
                else
                {
                    addTarget = new CustomizeMenuItem(moveItem.MenuItem, targteItem.Parent);
                }

                // Wired like every left row, so the moved row can later delete itself through
                // Remove().
                addTarget.RemoveSelfEvent += EventHandlerUtils.MakeWeak<EventArgs>(OnRemoveDisplayItem,
                    eh => addTarget.RemoveSelfEvent -= eh);

                // The landing row is the last visible row of the target group, so inserting right
                // after it puts the item at the end of that group, matching the append in the
                // model.
                DisplayMenuList.Insert(DisplayMenuList.IndexOf(targteItem) + 1, addTarget);

                var leaderMenu = addTarget.Parent;
                // A collapsed target is expanded by rebuilding its children. The row just inserted
                // is removed in that rebuild, because its Parent matches, and is replaced by a
                // fresh wrapper for the same MenuItem.
                if (!leaderMenu.IsExpand)
                {
                    RemoveChildMenuList(leaderMenu, _displayMenuList);
                    AddChildMenuList(leaderMenu, _displayMenuList);
                    leaderMenu.IsExpand = true;
                }

                // The moved item is last in the parent's MenuItems, so its row is at the category
                // index plus the item count. Example: a category at row 5 that now holds 3 items
                // puts the moved row at row 8.
                DisplayMenuSelectedItem = DisplayMenuList[DisplayMenuList.IndexOf(leaderMenu)
                    + ((leaderMenu.MenuCategory as CommandMenuCategory).MenuItems.Count)];


                this.ScrollTargetItem = DisplayMenuSelectedItem;
            }
        }

        /// <summary>
        /// Moves the selected left row down one step. A category jumps past the next category and
        /// its children. An item swaps with a sibling below, or, when a category row is directly
        /// below, becomes the first item of that category.
        /// </summary>
        private void OnDownDisplayMenuItemClick(object sender)
        {
            if (DisplayMenuSelectedItem == null || DisplayMenuList == null)
            {
                return;
            }

            // 左リストの選択行なしの場合
            int curIndex = DisplayMenuList.IndexOf(DisplayMenuSelectedItem);

            if (curIndex < 0)
            {
                return;
            }
            
            // The last row has nothing below it, whether it is a category or an item.
            if (curIndex == DisplayMenuList.Count - 1)
            {
                // 末尾行の場合は何もしない
                return;
            }

            // 移動させるアイテム
            CustomizeMenuItem moveItem = DisplayMenuSelectedItem;

            //移動させるアイテムがメニュー分類の場合
            if (DisplayMenuSelectedItem.IsMenuCategory)
            {
                //移動対象アイテムが選択アイテム
                // 目的地アイテム
                CustomizeMenuItem toItem = null;

                // Scans downward for the next category row, skipping this category's own child
                // rows.
                for (int i = curIndex + 1; i < DisplayMenuList.Count; i++)
                {
                    if (DisplayMenuList[i].IsMenuCategory)
                    {
                        toItem = DisplayMenuList[i];
                        break;
                    }
                }

                if (toItem == null)
                {
                    return;
                }

                IsMenuChanged = true;

                int moveTargetIndex = DisplayMenuList.IndexOf(toItem);

                // Walks forward to the last child row of the destination, so the moved category
                // lands after that whole block. Example: [A, a1, B, b1, b2] with A selected. B is
                // at 2 and its last child b2 is at 4. Removing A shifts every row up one, so
                // inserting at 4 puts A after b2.
                for (int i = moveTargetIndex; i < DisplayMenuList.Count; i++)
                {
                    if (DisplayMenuList[i].IsMenuCategory == false
                        && DisplayMenuList[i].Parent == toItem)
                    {
                        moveTargetIndex = i;
                    }
                }

                DisplayMenuList.Remove(moveItem);
                DisplayMenuList.Insert(moveTargetIndex, moveItem);

                // Same child rebuild as the up move: [a1, B, b1, b2, A] becomes [B, b1, b2, A,
                // a1]. With a collapsed destination, moveTargetIndex stays at B's index, and after
                // the removal the insert puts A directly below B.
                RemoveChildMenuList(moveItem, this.DisplayMenuList);
                AddChildMenuList(moveItem, this.DisplayMenuList);
                moveItem.IsExpand = true;

                DisplayMenuSelectedItem = moveItem;

                this.ScrollTargetItem = DisplayMenuSelectedItem;
            }
            else
            {
                // 移動アイテムの直下アイテム(最終はメニュー項目の場合は分類が必ずある）
                CustomizeMenuItem downItem = DisplayMenuList[curIndex + 1];

                //直下がメニュー分類ではない場合
                if (!downItem.IsMenuCategory)
                {
                    //移動対象アイテムが選択アイティムの場合
                    DisplayMenuList.Remove(moveItem);
                    // Sibling swap downward. DownItem makes the same swap in the parent's
                    // MenuItems so the saved order follows the list.
                    DisplayMenuList.Insert(++curIndex, moveItem);
                    DisplayMenuSelectedItem = moveItem;
                    moveItem.DownItem();

                    this.ScrollTargetItem = DisplayMenuSelectedItem;
                    IsMenuChanged = true;
                    return;
                }

                //「全て」には追加できない
                if (moveItem.IsDefault)
                {
                    // Default items cannot leave their category, and the message names the
                    // category they belong to.
                    string label = DisplayMenuSelectedItem.Parent.DisplayName;
                    DisplayMenuSelectedItem.PopupErrorMessage = string.Format(ERROR_MESSAGE_CANNOT_MOVE, label);
                    DisplayMenuSelectedItem.IsPopupOpen = true;
                    return;
                }

                // 直下がフリー項目分類場合、その分類の新分類にその分類の一行目に移動
                CustomizeMenuItem targteItem = GetLowerMenuItem(moveItem);

                // null means no category that can hold items follows, for example when only
                // FreeMenuCategory rows come after this one.
                if (targteItem == null)
                {
                    return;
                }

                IsMenuChanged = true;

                moveItem.Remove();
                // The int-index constructor does not append. It inserts the MenuItem at position 0
                // of the target's MenuItems, which matches the row placed directly after the
                // category row below.
                CustomizeMenuItem addTarget = new CustomizeMenuItem(moveItem.MenuItem, targteItem, 0);

                addTarget.RemoveSelfEvent += EventHandlerUtils.MakeWeak<EventArgs>(OnRemoveDisplayItem,
                    eh => addTarget.RemoveSelfEvent -= eh);

                DisplayMenuList.Insert(DisplayMenuList.IndexOf(targteItem) + 1, addTarget);

                //移動先の"フリー項目分類"が縮小の場合は
                if (!targteItem.IsExpand)
                {
                    RemoveChildMenuList(targteItem, _displayMenuList);
                    AddChildMenuList(targteItem, _displayMenuList);
                    targteItem.IsExpand = true;
                }
                // The moved item is first in the model, so its row is the one immediately after
                // the category row.
                DisplayMenuSelectedItem = DisplayMenuList[DisplayMenuList.IndexOf(targteItem) + 1];

                this.ScrollTargetItem = DisplayMenuSelectedItem;
            }
        }

        /// <summary>
        /// Copies the right-list selection into the left list. With a category selected, the copy
        /// is appended to the end of that category. With an item selected, it is inserted just
        /// after that item inside the same category.
        /// </summary>
        private void OnAddSettingMenuItemClick(object sender)
        {
            if (TargetMenuSelectedItem == null || DisplayMenuSelectedItem == null)
            {
                return;
            }

            // Category rows from the right list cannot be copied, only single items.
            if (TargetMenuSelectedItem.IsMenuCategory)
            {
                this.AddMenuItemPopupMessage = ERROR_MESSAGE_CANNOT_ADD_CATEGORY;
                this.IsAddMenuItemPopupOpen = true;
                return;
            }


            // A FreeMenuCategory cannot own items, because the item constructor throws for such a
            // parent.
            if (DisplayMenuSelectedItem != null
                && DisplayMenuSelectedItem.IsFreeMenuCategory)
            {
                this.AddMenuItemPopupMessage = ERROR_MESSAGE_CANNOT_ADD_ITEM;
                this.IsAddMenuItemPopupOpen = true;
                return;
            }

            #region 追加処理

            if (DisplayMenuList.Count == 0)
            {
                return;
            }

            CustomizeMenuItem addItem = null;
            CustomizeMenuItem leaderMenu = null;
            CommandMenuCategory commandCategory = null;

            IsMenuChanged = true;
            //選択している行が"メニュー分類"かどうか
            leaderMenu = DisplayMenuSelectedItem.IsMenuCategory ? DisplayMenuSelectedItem : DisplayMenuSelectedItem.Parent;
            commandCategory = (CommandMenuCategory)leaderMenu.MenuCategory;
            // Example: with 19 items the copy is allowed and the category reaches 20; at 20 the
            // check refuses and the popup opens with ERROR_MESSAGE_CANNOT_ADD_OVER_LIMIT.
            if (commandCategory.MenuItems.Count >= MENU_MAX_COUNT)
            {
                // 分類が20個以上
                this.AddMenuItemPopupMessage = ERROR_MESSAGE_CANNOT_ADD_OVER_LIMIT;
                this.IsAddMenuItemPopupOpen = true;
                return;
            }
            // 分類を含めた分類下のアイテムの数

            if (DisplayMenuSelectedItem.IsMenuCategory)
            {
                // メニューの最後に追加
                addItem = CustomizeMenuItem.CustomCopy(this.TargetMenuSelectedItem, leaderMenu);
            }
            else
            {
                //選択行がカスタムメニューの下に追加
                addItem = CustomizeMenuItem.CustomCopy(this.TargetMenuSelectedItem,
                    leaderMenu, DisplayMenuSelectedItem.IndexOfCategory + 1);
            }
            // CustomCopy gives the copy ItemType FormatTemplate, so the new row is never a default
            // row and can be renamed, moved across categories and deleted. The copy inserts its
            // MenuItem into leaderMenu's model at the index passed.
            addItem.RemoveSelfEvent += EventHandlerUtils.MakeWeak<EventArgs>(OnRemoveDisplayItem,
                eh => addItem.RemoveSelfEvent -= eh);
            //メニューの項目は後から追加できるのだが、
            //一行目のメニュー項目は親メニューを展開＝見えるようにしなければならない
            #region 親メニューを展開
            int leaderIndex = DisplayMenuList.IndexOf(leaderMenu);
            // Computed after the copy is in the model. Example for a selected category whose
            // MenuItems.Count is now 4: the adjustment is 3, and the row selected below is
            // leaderIndex+4, the fourth child. For a selected item at IndexOfCategory 1, the copy
            // sits at model index 2, and leaderIndex+2+1 is its row.
            var selectedIndexAdjust = DisplayMenuSelectedItem.IsMenuCategory ? commandCategory.MenuItems.Count - 1 : DisplayMenuSelectedItem.IndexOfCategory + 1;
            var selectedIndex = leaderIndex + selectedIndexAdjust;

            // The visible row comes from this rebuild, not from addItem. The rebuild reads the
            // category's MenuItems, which already contains the copy. leaderIndex was read before
            // it, and removing child rows below the category does not shift the category row.
            RemoveChildMenuList(leaderMenu, _displayMenuList);
            AddChildMenuList(leaderMenu, _displayMenuList);
            leaderMenu.IsExpand = true;

            #endregion
            // selectedIndex+1 points at the new row, because the category is expanded and its rows
            // follow the MenuItems order.
            DisplayMenuSelectedItem = DisplayMenuList[selectedIndex + 1];
            this.ScrollTargetItem = DisplayMenuSelectedItem;

            #endregion
        }

        /// <summary>
        /// Key handler for the left list. Only a KeyEventArgs with a selected row is handled; every
        /// other argument shape is ignored.
        /// </summary>
        private void OnKeyDownListView(EventToCommandArgs args)
        {
            if (args == null)
            {
                return;
            }

            if (args.EventArgs == null)
            {
                return;
            }

            KeyEventArgs keyeventargs = args.EventArgs as KeyEventArgs;

            if (keyeventargs == null || DisplayMenuSelectedItem == null)
            {
                return;
            }

            switch (keyeventargs.Key)
            {
                case Key.F2:
                    // The Key is passed as the sender. Being non-null, it makes rename and delete
                    // messages appear in the row's own popup rather than the page-level popup.
                    OnChangeMenuLabelClick(keyeventargs.Key);
                    break;
                case Key.F9:
                case Key.Delete:
                    OnDeleteMenuItemClick(keyeventargs.Key);
                    break;
                case Key.Right:
                case Key.OemPlus:
                case Key.Add:
                    ExecuteExpandCategory(DisplayMenuSelectedItem, DisplayMenuList);
                    break;
                case Key.Left:
                case Key.OemMinus:
                case Key.Subtract:
                    ExecuteCollapssCategory(DisplayMenuSelectedItem, DisplayMenuList);
                    break;
                default:
                    return;
            }
            
            // Handled is set only for the keys listed above, so other keys keep their normal list
            // behaviour. Expand and collapse keys are marked handled even when the row could not
            // toggle.
            keyeventargs.Handled = true;
            return;
        }

        /// <summary>
        /// Right-list keys support only expand and collapse; rename and delete are not offered for
        /// available items.
        /// </summary>
        private void OnKeyDownTargetList(EventToCommandArgs args)
        {
            if (args == null)
            {
                return;
            }

            if (args.EventArgs == null)
            {
                return;
            }

            KeyEventArgs keyeventargs = args.EventArgs as KeyEventArgs;

            if (keyeventargs == null)
            {
                return;
            }

            if (TargetMenuSelectedItem == null)
            {
                return;
            }

            switch (keyeventargs.Key)
            {
                
                case Key.Right:
                case Key.OemPlus:
                case Key.Add:
                    ExecuteExpandCategory(TargetMenuSelectedItem, TargetMenuList);
                    break;
                case Key.Left:
                case Key.OemMinus:
                case Key.Subtract:
                    ExecuteCollapssCategory(TargetMenuSelectedItem, TargetMenuList);
                    break;
                default:
                    return;

            }

            keyeventargs.Handled = true;
            return;
        }

        private void OnListViewClick(EventToCommandArgs args)
        {
            // Clearing the left selection goes through the DisplayMenuSelectedItem setter, which
            // hides the edit context menu and closes the previous row's popup.
            this.DisplayMenuSelectedItem = null;
        }

        private void OnTargetListClick(EventToCommandArgs args)
        {
            // Clearing the right selection sets IsVisibleAddMenu false through the
            // TargetMenuSelectedItem setter.
            this.TargetMenuSelectedItem = null;
        }

        /// <summary>
        /// Handler for each left row's RemoveSelfEvent. It is raised by CustomizeMenuItem.Remove(),
        /// and removes the sending row from DisplayMenuList.
        /// </summary>
        private void OnRemoveDisplayItem(object sender, EventArgs e)
        {
            if (sender is CustomizeMenuItem == false)
            {
                return;
            }

            this.DisplayMenuList.Remove(sender as CustomizeMenuItem);
        }


        /// <summary>
        /// ViewModelの初期化
        /// </summary>
        protected override void InitialLoad()
        {
            // Creates the commands first, then fills the lists. Rename, delete and add get
            // CanExecute predicates. Up, down and the event commands have none and guard inside
            // their handlers.
            this.DisplayName = "メニューのカスタマイズ";
            //処理実行時の引数を定義
            this.ChangeMenuLabel = new SimpleCommand<object, object>(IsValidExecute, OnChangeMenuLabelClick);
            this.AddMenuCategory = new SimpleCommand<object, object>(this.OnAddMenuCategoryItemClick);
            this.DeleteMenuItem = new SimpleCommand<object, object>(IsValidExecute, this.OnDeleteMenuItemClick);
            this.UpDisplayMenu = new SimpleCommand<object, object>(this.OnUpDisplayMenuItemClick);
            this.DownDisplayMenu = new SimpleCommand<object, object>(this.OnDownDisplayMenuItemClick);
            this.AddMenuItem = new SimpleCommand<object, object>(IsValidAddExecute, this.OnAddSettingMenuItemClick);
            this.KeyDownCommand = new SimpleCommand<object, EventToCommandArgs>(this.OnKeyDownListView);
            this.ListViewClickCommand = new SimpleCommand<object, EventToCommandArgs>(this.OnListViewClick);
            this.TargetListClickCommand = new SimpleCommand<object, EventToCommandArgs>(this.OnTargetListClick);
            this.TargetListKeyDownCommand = new SimpleCommand<object, EventToCommandArgs>(this.OnKeyDownTargetList);

            // ConvertDataToView assigns the backing fields directly, which is enough here because
            // this runs inside the constructor.
            this.ConvertDataToView();
        }

        /// <summary>
        /// アプリケーションが保持しているデータを返します
        /// </summary>
        /// <returns>アプリケーションで使用しているデータ</returns>
        public override UserSetting GetData()
        {
            // Rewrites the menu categories of the UserSetting passed to the constructor and
            // returns that same object. Each call replaces MenuCategories with a new collection
            // built from the current left list.
            ConvertViewToData();
            return _userSetting;
        }

        /// <summary>
        /// <see cref="UserSetting"/> → 各ViewModel
        /// </summary>
        protected override void ConvertDataToView()
        {
            // Backing fields are set without PropertyChanged. The first category, the "all" entry
            // that CreateMenuCategoryList always inserts at index 0, is selected, so the right
            // list starts with every available item.
            _menuTypeList = this.CreateMenuCategoryList();
            _menuTypeSelectedItem = _menuTypeList[0];
            _targetMenuList = this.GetDisplayTargetList(_menuTypeList[0]);
            _displayMenuList = InitialUserSettingMenu();
        }

        /// <summary>
        /// 各ViewModel → <see cref="UserSetting"/>
        /// </summary>
        protected override void ConvertViewToData()
        {
            // Assumes _userSetting and its Menu are non-null. The left list keeps copies made in
            // InitialUserSettingMenu, so the stored setting changes only at this point.
            _userSetting.Menu.MenuCategories = new ObservableCollection<MenuCategoryBase>();

            foreach (var category in DisplayMenuList)
            {
                // Only category rows are collected, in list order, so category order is whatever
                // the up and down moves left. Item order comes from each category's MenuItems.
                // FreeMenuCategory rows are saved like any other category.
                if (category.IsMenuCategory && category.MenuCategory != null)
                {
                    _userSetting.Menu.MenuCategories.Add(category.MenuCategory);
                }
            }
        }

        #region リスト内操作方法

        /// <summary>
        /// 指定のメニューに属している子メニューをリストへ追加
        /// </summary>
        /// <param name="menuCategory">対象メニュー分類</param>
        /// <param name="targetList">対象リスト</param>
        private void AddChildMenuList(CustomizeMenuItem menuCategory, ObservableCollection<CustomizeMenuItem> targetList)
        {
            // Inserts the category's child rows directly after the category row. Nothing happens
            // for a null argument, for a category that is not in the list, or for a row that
            // cannot have children.
            if (menuCategory == null || targetList == null)
            {
                return;
            }

            // Returns new wrappers built from MenuCategory.MenuItems on every call, or null for
            // item rows and FreeMenuCategory rows.
            List<CustomizeMenuItem> childList = menuCategory.CreateChildMenuItem();

            if (childList == null)
            {
                return;
            }

            int index = targetList.IndexOf(menuCategory);

            if (index == -1)
            {
                return;
            }

            foreach (var menuItem in childList)
            {
                // Only left-list children are wired to OnRemoveDisplayItem. Right-list rows never
                // delete themselves from TargetMenuList.
                if (targetList == this.DisplayMenuList)
                {
                    menuItem.RemoveSelfEvent += EventHandlerUtils.MakeWeak<EventArgs>(OnRemoveDisplayItem,
                            eh => menuItem.RemoveSelfEvent -= eh);
                }
                // Pre-increment keeps the model order. Example: a category at row 4 with two items
                // places them at rows 5 and 6.
                targetList.Insert(++index, menuItem);
            }
        }

        /// <summary>
        /// 子メニューを縮小を実行
        /// </summary>
        /// <param name="menuNormalCategory">親メニュー</param>
        /// <param name="targetList">対象リスト</param>
        private void RemoveChildMenuList(CustomizeMenuItem menuNormalCategory, ObservableCollection<CustomizeMenuItem> targetList)
        {
            if (menuNormalCategory == null || targetList == null)
            {
                return;
            }

            // Removes every row whose Parent is the given category, wherever it sits. The rows are
            // collected first, because modifying an ObservableCollection while enumerating it
            // throws InvalidOperationException.
            List<CustomizeMenuItem> childMenuList = new List<CustomizeMenuItem>();

            foreach (var item in targetList)
            {
                if (item.Parent == menuNormalCategory)
                {
                    childMenuList.Add(item);
                }
            }

            foreach (var item in childMenuList)
            {
                targetList.Remove(item);
            }
        }

        /// <summary>
        /// 対象メニュー内の<see cref="CustomizeMenuItem.MenuListClickCommand"/>プロパティに<see cref="OnTargetListItemClick"/>を登録する。
        /// 対象メニューがフリー項目に場合は使用しない
        /// </summary>
        /// <param name="target">設定する対象</param>
        /// <returns>対象メニュー</returns>
        private CustomizeMenuItem AddCategoryItemClickCommand(CustomizeMenuItem target)
        {
            // Returns the same object so the call can sit inside inputList.Add. FreeMenuCategory
            // rows get no click command because they have no children to toggle.
            if (target == null || target.IsFreeMenuCategory)
            {
                return target;
            }

            target.MenuListClickCommand = new SimpleCommand<object, object>(OnTargetListItemClick);

            return target;
        }

        /// <summary>
        /// 分類リストを作成する
        /// </summary>
        /// <returns>
        /// 分類リスト
        /// </returns>
        private ObservableCollection<MenuCategoryBase> CreateMenuCategoryList()
        {
            // The "all" entry is placed first; ConvertDataToView depends on index 0 being it. It
            // is a Free-type category renamed to MENU_CATEGORY_ALL.
            ObservableCollection<MenuCategoryBase> category = new ObservableCollection<MenuCategoryBase>();

            MenuCategoryBase allCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.Free);
            allCategory.Name = MENU_CATEGORY_ALL;
            category.Insert(0, allCategory);

            //行を追加する場合、必ずここに追加する
            category.Add(MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.NormalMenu));
            category.Add(MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.ControlMenu));
            category.Add(MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.DataManagementMenu));

            // Form template and favorite categories appear only when their source lists have
            // entries, matching the guards in GetDisplayTargetList.
            if (_formTemplateList != null
                && _formTemplateList.Count > 0)
            {
                category.Add(MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.FormTemplate));
            }

            if (_favoriteList != null
                && _favoriteList.Count > 0)
            {
                category.Add(MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.FavoriteMenu));
            }

            return category;
        }

        /// <summary>
        /// 「分類」と「選択中分類（すべて以外）」で表示する項目を作成
        /// 「分類」と「選択中分類（すべて）」は表示する項目を初期化にあって作成（用意）している
        /// </summary>
        /// <param name="selectedMenuCategory">選択した分類</param>
        /// <returns>
        /// 【すべて】：全部のアイテム
        /// 【"分類"】："分類"別のアイテムリスト
        /// </returns>
        private ObservableCollection<CustomizeMenuItem> GetDisplayTargetList(MenuCategoryBase selectedMenuCategory)
        {
            // Empties the collection still held in _targetMenuList and returns a new collection.
            // The caller assigns the new one, so the old collection is left empty.
            _targetMenuList.Clear();

            //表示する項目を保持しているリスト
            ObservableCollection<CustomizeMenuItem> targetMenuList = new ObservableCollection<CustomizeMenuItem>();
            //---リストに入れる項目を保持するためのリスト
            List<CustomizeMenuItem> menuList = new List<CustomizeMenuItem>();

            #region 「すべて」を選択した場合

            //選択した分類が「すべて」の場合
            //すべてのメニューアイテムを追加
            if (selectedMenuCategory.Name == MENU_CATEGORY_ALL)
            {
                //--- 「すべて」のリストに入れる項目を保持するためのリストに
                #region メニューアイテムを追加

                //通常の項目
                List<CustomizeMenuItem> normalMenuItem = CreateNormalCategoryAndMenuItems();
                //コントロールの項目
                List<CustomizeMenuItem> controlMenuItem = CreateControlCategoryAndMenuItems();
                //データの項目
                List<CustomizeMenuItem> dataMenuItem = CreateDataManagementCategoryAndMenuItems();
                //フォームテンプレートの項目
                List<CustomizeMenuItem> formMenuItem = null;                
                //お気に入りの項目
                List<CustomizeMenuItem> favoriteMenuItem = null;

                // Each group is a category row followed by its item rows. The groups are joined as
                // Normal, Control and DataManagement, then FormTemplate and Favorite only when
                // their sources are non-empty. Category rows here get OnTargetListItemClick so
                // they can be collapsed.
                menuList.AddRange(normalMenuItem.ToArray());
                menuList.AddRange(controlMenuItem.ToArray());
                menuList.AddRange(dataMenuItem.ToArray());

                if (_formTemplateList != null
                    && _formTemplateList.Count > 0)
                {
                    formMenuItem = CreateFormTemplateCategoryAndMenuItems();
                    menuList.AddRange(formMenuItem.ToArray());
                }
                if (_favoriteList != null
                    && _favoriteList.Count > 0)
                {
                    favoriteMenuItem = CreateFavoriteCategoryAndMenuItems();
                    menuList.AddRange(favoriteMenuItem.ToArray());
                }

                #endregion

                foreach (CustomizeMenuItem item in menuList)
                {
                    targetMenuList.Add(item);
                }

                //対象リストを返す
                return targetMenuList;
            }
            #endregion

            #region 帳票テンプレート
            // With no templates, the FormTemplate choice yields an empty list instead of reaching
            // the switch.
            if (selectedMenuCategory.CategoryType == MenuCategoryType.FormTemplate)
            {
                if (_formTemplateList == null || _formTemplateList.Count == 0)
                {
                    return targetMenuList;
                }
            }
            #endregion

            #region お気に入り
            // With no favorites, the Favorite choice yields an empty list.
            if (selectedMenuCategory.CategoryType == MenuCategoryType.FavoriteMenu)
            {
                if (_favoriteList == null || _favoriteList.Count == 0)
                {
                    return targetMenuList;
                }
            }
            #endregion

            #region 「分類」に該当するメニューを追加
            // Single-category views list only items. Their parent wrapper is never added to the
            // returned list, and the items are built with isItemOnly true, so IsItemParagraphsShow
            // is false for them.
            switch (selectedMenuCategory.CategoryType)
            {
                case MenuCategoryType.NormalMenu:
                    // ■通常　の場合
                    //■通常用親メニューアイテム
                    CustomizeMenuItem normalParentMenu = new MenuCustomizeViewModel.CustomizeMenuItem(selectedMenuCategory);
                    // リストに追加する
                    menuList = this.CreateNormalMenuItems(normalParentMenu, true);
                    break;

                case MenuCategoryType.ControlMenu:
                    // ■コントロール　の場合

                    //■通常用親メニューアイテム
                    CustomizeMenuItem controlparentMenu = new MenuCustomizeViewModel.CustomizeMenuItem(selectedMenuCategory);
                    // リストに追加する
                    menuList = this.CreateControlMenuItems(controlparentMenu, true);
                    break;

                case MenuCategoryType.DataManagementMenu:
                    //■データ　の場合
                    //■データ用項目

                    //■通常用親メニューアイテム
                    CustomizeMenuItem dataparentMenu = new MenuCustomizeViewModel.CustomizeMenuItem(selectedMenuCategory);
                    // リストに追加する
                    menuList = this.CreateDataManagementMenuItems(dataparentMenu, true);

                    break;

                case MenuCategoryType.FormTemplate:
                    //■帳票テンプレート用項目

                    MenuCategoryBase formParentMenuCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.Free);
                    // For form templates the parent wrapper is made from a Free-type category, not
                    // from the selected one. Only the item rows it produces are returned.
                    CustomizeMenuItem formMenu = new CustomizeMenuItem(formParentMenuCategory);
                    menuList = CreateFormTemplateMenuItems(formMenu, true);

                    break;

                case MenuCategoryType.FavoriteMenu:
                    //■お気に入り　の場合

                    MenuCategoryBase favoriteParentMenuCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.Free);
                    CustomizeMenuItem favoriteMenu = new CustomizeMenuItem(favoriteParentMenuCategory);
                    menuList = CreateFavoriteMenuItems(favoriteMenu, true);

                    break;

                // The "all" entry and any other type not listed above give an empty list.
                default:
                    return targetMenuList;
            }

            foreach (CustomizeMenuItem item in menuList)
            {
                targetMenuList.Add(item);
            }

            #endregion

            return targetMenuList;

        }

        #region 「すべて」で使用するメソッド

        /// <summary>
        /// 「通常」のメニューをセット
        /// </summary>
        /// <returns>
        /// 関数終了後<see cref="GetDisplayTargetList"/>メソッドへ戻す
        /// </returns>
        private List<CustomizeMenuItem> CreateNormalCategoryAndMenuItems()
        {
            //■関数を抜けた後受け渡す用のリスト
            List<CustomizeMenuItem> inputList = new List<CustomizeMenuItem>();

            // Builds the Normal group for the "all" view. The category gets a fresh, empty
            // MenuItems, which the item constructors then fill, so collapsing and expanding it can
            // rebuild the rows from that model.
            CommandMenuCategory commandNormalMenuCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.NormalMenu) as CommandMenuCategory;
            commandNormalMenuCategory.MenuItems = new ObservableCollection<MenuItem>();
            //「通常」メニューに対して親メニューの御設定
            inputList.Add(this.AddCategoryItemClickCommand(new MenuCustomizeViewModel.CustomizeMenuItem(commandNormalMenuCategory)));
            //「通常」列に対して追加したリストはそのまま入れる
            inputList.AddRange(this.CreateNormalMenuItems(inputList[0], false).ToArray());

            // inputList[0] is the category row and the rest are its items, in the order
            // CreateNormalMenuItems returns them.
            return inputList;
        }

        /// <summary>
        /// 通常メニューに該当する子メニュー群作成、
        /// または「通常」作成時のみ使用
        /// </summary>
        /// <param name="menuNormalCategory">親メニュー</param>
        /// <param name="isItemOnly">「すべて」から通常を展開しようとするとき
        /// この処理はいるので、でなければ「通常」から追加しているとき
        /// </param>
        /// <returns></returns>
        private List<CustomizeMenuItem> CreateNormalMenuItems(CustomizeMenuItem menuNormalCategory, bool isItemOnly)
        {
            //受け渡し用リスト
            List<CustomizeMenuItem> normalMenuItems = new List<CustomizeMenuItem>();

            //■通常用項目 ■印刷
            MenuItem printMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.Print);
            // The bool constructor also appends each MenuItem to the parent category's MenuItems
            // as a side effect, so building these rows fills the parent's model.
            CustomizeMenuItem printItem = new MenuCustomizeViewModel.CustomizeMenuItem(printMenuItem, menuNormalCategory, isItemOnly);

            //■通常用項目 ■PDF出力
            MenuItem pdfMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.ExportPdf);
            CustomizeMenuItem pdfItem = new MenuCustomizeViewModel.CustomizeMenuItem(pdfMenuItem, menuNormalCategory, isItemOnly);

            //■通常用項目 ■期別設定
            MenuItem setPeriodMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.SetSeikyuPeriod);
            CustomizeMenuItem periodItem = new MenuCustomizeViewModel.CustomizeMenuItem(setPeriodMenuItem, menuNormalCategory, isItemOnly);

            //■通常用項目 ■確定
            MenuItem fixMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.Settlement);
            CustomizeMenuItem fixItem = new MenuCustomizeViewModel.CustomizeMenuItem(fixMenuItem, menuNormalCategory, isItemOnly);

            //■通常用項目 ■確定解除
            MenuItem dissolutionSettlementMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.DissolutionSettlement);
            CustomizeMenuItem dissolutionSettlementItem = new MenuCustomizeViewModel.CustomizeMenuItem(dissolutionSettlementMenuItem, menuNormalCategory, isItemOnly);

            //■通常用項目 ■一時保存
            MenuItem tempSaveMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.TemporarySaved);
            CustomizeMenuItem tempSaveItem = new MenuCustomizeViewModel.CustomizeMenuItem(tempSaveMenuItem, menuNormalCategory, isItemOnly);

            //■通常用項目 ■お気に入りに追加
            MenuItem addFavoritMenuItem =
                MenuItemTypeHelper.CreateMenuItem(MenuItemType.AddFavorit);
            CustomizeMenuItem addFavoritItem = new MenuCustomizeViewModel.CustomizeMenuItem(addFavoritMenuItem, menuNormalCategory, isItemOnly);

            //■通常用項目 ■一時保存解除
            MenuItem cancelTempSaveMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.ReleaseTemporarySaved);
            CustomizeMenuItem cancelTempSaveItem = new MenuCustomizeViewModel.CustomizeMenuItem(cancelTempSaveMenuItem, menuNormalCategory, isItemOnly);

            //■作成したメニューをリストに追加

            normalMenuItems.Add(printItem);
            normalMenuItems.Add(pdfItem);
            normalMenuItems.Add(periodItem);
            normalMenuItems.Add(addFavoritItem);
            normalMenuItems.Add(fixItem);
            normalMenuItems.Add(dissolutionSettlementItem);
            normalMenuItems.Add(tempSaveItem);
            normalMenuItems.Add(cancelTempSaveItem);
            #endregion

            return normalMenuItems;
        }

        /// <summary>
        /// 「コントロール」をセット
        /// </summary>
        /// <returns>関数終了後<see cref="GetDisplayTargetList"/>メソッドへ戻す</returns>
        private List<CustomizeMenuItem> CreateControlCategoryAndMenuItems()
        {
            //受け渡し用リスト
            List<CustomizeMenuItem> inputList = new List<CustomizeMenuItem>();

            //■関数を抜けた後受け渡す用のリスト

            CommandMenuCategory commandControlMenuCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.ControlMenu) as CommandMenuCategory;
            // A fresh collection is assigned before any item constructor appends to it, because
            // those constructors add to the parent's MenuItems.
            commandControlMenuCategory.MenuItems = new ObservableCollection<MenuItem>();
            //「通常」メニューに対して親メニューの御設定
            inputList.Add(this.AddCategoryItemClickCommand(new MenuCustomizeViewModel.CustomizeMenuItem(commandControlMenuCategory)));
            //「通常」列に対して追加したリストはそのまま入れる
            inputList.AddRange(this.CreateControlMenuItems(inputList[0], false).ToArray());

            return inputList;
        }

        /// <summary>
        /// 「コントロール」に該当するメニュー作成
        /// </summary>
        /// <param name="menuControlCategory">親メニュー</param>
        /// <param name="isItemOnly">「すべて」から通常を展開しようとするとき
        /// この処理はいるので、でなければ「通常」から追加しているとき
        /// </param>
        /// <returns></returns>
        private List<CustomizeMenuItem> CreateControlMenuItems(CustomizeMenuItem menuControlCategory, bool isItemOnly)
        {
            List<CustomizeMenuItem> controlMenuItems = new List<CustomizeMenuItem>();

            //■業務メニューに移動 業務入力
            MenuItem gotoBusinessMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.GotoBusinessMenu);
            // Control items carry ActionArgument.Empty as their Args, unlike form template and
            // favorite items, which carry their own argument objects.
            gotoBusinessMenuItem.Args = ActionArgument.Empty;
            CustomizeMenuItem gotoBusinessItem = new MenuCustomizeViewModel.CustomizeMenuItem(gotoBusinessMenuItem, menuControlCategory, isItemOnly);

            //■業務メニューに移動 業務印刷
            MenuItem printMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.BusinessPrint);
            printMenuItem.Args = ActionArgument.Empty;
            CustomizeMenuItem printItem = new MenuCustomizeViewModel.CustomizeMenuItem(printMenuItem, menuControlCategory, isItemOnly);

            //■定型文登録
            MenuItem formRegisterMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.FormTemplateRegister);
            formRegisterMenuItem.Args = ActionArgument.Empty;
            CustomizeMenuItem formRegisterItem = new MenuCustomizeViewModel.CustomizeMenuItem(formRegisterMenuItem, menuControlCategory, isItemOnly);

            //■定型文更新
            MenuItem formEditMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.Page9);
            formEditMenuItem.Args = ActionArgument.Empty;
            CustomizeMenuItem formEditItem = new MenuCustomizeViewModel.CustomizeMenuItem(formEditMenuItem, menuControlCategory, isItemOnly);

            // Four rows, each tied to menuCategory through Parent and appended to its MenuItems by
            // the constructor.
            controlMenuItems.Add(gotoBusinessItem);
            controlMenuItems.Add(printItem);
            controlMenuItems.Add(formRegisterItem);
            controlMenuItems.Add(formEditItem);

            return controlMenuItems;

        }

        /// <summary>
        /// 「データ」をセット
        /// </summary>
        /// <returns>関数終了後<see cref="GetDisplayTargetList"/>メソッドへ戻す</returns>
        private List<CustomizeMenuItem> CreateDataManagementCategoryAndMenuItems()
        {
            //受け渡し用リスト
            List<CustomizeMenuItem> inputList = new List<CustomizeMenuItem>();

            //■関数を抜けた後受け渡す用のリスト

            CommandMenuCategory commandDataMenuCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.DataManagementMenu) as CommandMenuCategory;
            // Same pattern as the Normal group: an empty MenuItems, filled by the item
            // constructors for later rebuilds.
            commandDataMenuCategory.MenuItems = new ObservableCollection<MenuItem>();
            //「データ」メニューに対して親メニューの御設定
            inputList.Add(this.AddCategoryItemClickCommand(new MenuCustomizeViewModel.CustomizeMenuItem(commandDataMenuCategory)));
            //「データ」列に対して追加したリストはそのまま入れる
            inputList.AddRange(this.CreateDataManagementMenuItems(inputList[0], false).ToArray());

            return inputList;
        }

        /// <summary>
        /// 「データ」に該当するメニュー作成
        /// </summary>
        /// <param name="menuOfficeDataCategory">親メニュー</param>
        /// <param name="isItemOnly">「すべて」から通常を展開しようとするとき
        /// この処理はいるので、でなければ「通常」から追加しているとき
        /// </param>
        /// <returns></returns>
        private List<CustomizeMenuItem> CreateDataManagementMenuItems(CustomizeMenuItem menuOfficeDataCategory, bool isItemOnly)
        {
            //受け渡し用リスト
            List<CustomizeMenuItem> dataMenuItems = new List<CustomizeMenuItem>();

            //■データ用項目

            //■帳票へ挿入
            MenuItem insertToOfficeMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.EnterpriseDataCreate);
            // Each data management item gets ActionArgument.Empty before it is wrapped, so
            // CustomCopy later copies that same Args into user copies.
            insertToOfficeMenuItem.Args = ActionArgument.Empty;
            CustomizeMenuItem insertToOfficeItem = new MenuCustomizeViewModel.CustomizeMenuItem(insertToOfficeMenuItem, menuOfficeDataCategory, isItemOnly);

            //■印刷対象一括設定
            MenuItem lumpPrintTargetMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.EnterpriseDataRestore);
            lumpPrintTargetMenuItem.Args = ActionArgument.Empty;
            CustomizeMenuItem lumpPrintTargetItem = new MenuCustomizeViewModel.CustomizeMenuItem(lumpPrintTargetMenuItem, menuOfficeDataCategory, isItemOnly);

            //■一括確定・一時保存 
            MenuItem LumpFixMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.EnterpriseDataSelect);
            LumpFixMenuItem.Args = ActionArgument.Empty;
            CustomizeMenuItem LumpFixItem = new MenuCustomizeViewModel.CustomizeMenuItem(LumpFixMenuItem, menuOfficeDataCategory, isItemOnly);

            //■一括一時保存・一時保存
            MenuItem LumpTempsaveMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.Backup);
            LumpTempsaveMenuItem.Args = ActionArgument.Empty;
            CustomizeMenuItem LumpTempsaveItem = new MenuCustomizeViewModel.CustomizeMenuItem(LumpTempsaveMenuItem, menuOfficeDataCategory, isItemOnly);

            //■会社後付け設定
            MenuItem menuOtherCompSetting = MenuItemTypeHelper.CreateMenuItem(MenuItemType.CompanyLaterAttachedSetting);
            LumpTempsaveMenuItem.Args = ActionArgument.Empty;
            CustomizeMenuItem menuOtherCompSettingItem = new MenuCustomizeViewModel.CustomizeMenuItem(menuOtherCompSetting, menuOfficeDataCategory, isItemOnly);

            //■データ終了　
            MenuItem dataEndInputMenuItem = MenuItemTypeHelper.CreateMenuItem(MenuItemType.EndDataEntry);
            dataEndInputMenuItem.Args = ActionArgument.Empty;
            CustomizeMenuItem dataEndInputItem = new MenuCustomizeViewModel.CustomizeMenuItem(dataEndInputMenuItem, menuOfficeDataCategory, isItemOnly);





            //■作成したメニューをリストに追加
            dataMenuItems.Add(insertToOfficeItem);
            dataMenuItems.Add(lumpPrintTargetItem);
            dataMenuItems.Add(LumpFixItem);
            dataMenuItems.Add(LumpTempsaveItem);
            dataMenuItems.Add(menuOtherCompSettingItem);
            dataMenuItems.Add(dataEndInputItem);

            // Six rows are returned; the category row is added separately by
            // CreateDataManagementCategoryAndMenuItems.
            return dataMenuItems;
        }

        #endregion

        #region 「分類」で使用する処理

        /// <summary>
        /// 「帳票テンプレート」をセット
        /// </summary>
        /// <returns>関数終了後<see cref="GetDisplayTargetList"/>メソッドへ戻す</returns>
        private List<CustomizeMenuItem> CreateFormTemplateCategoryAndMenuItems()
        {
            //受け渡し用リスト
            List<CustomizeMenuItem> inputList = new List<CustomizeMenuItem>();

            //■関数を抜けた後受け渡す用のリスト

            FreeMenuCategory formTemplateParent = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.FormTemplate) as FreeMenuCategory;
            // The helper's category for this type is read as a FreeMenuCategory. A parent of that
            // class would make the item constructor throw, so a CommandMenuCategory with the same
            // name and a FormTemplate type is built to hold the template rows.
            CommandMenuCategory commandDataMenuCategory = new CommandMenuCategory();
            commandDataMenuCategory.Name = formTemplateParent.Name;
            commandDataMenuCategory.CategoryType = MenuCategoryType.FormTemplate;
            commandDataMenuCategory.MenuItems = new ObservableCollection<MenuItem>();
            //「データ」メニューに対して親メニューの御設定
            inputList.Add(this.AddCategoryItemClickCommand(new MenuCustomizeViewModel.CustomizeMenuItem(commandDataMenuCategory)));
            //「データ」列に対して追加したリストはそのまま入れる
            inputList.AddRange(this.CreateFormTemplateMenuItems(inputList[0], false).ToArray());

            // The category row gets OnTargetListItemClick through AddCategoryItemClickCommand,
            // because it is a CommandMenuCategory and not a FreeMenuCategory.
            return inputList;
        }

        /// <summary>
        /// 「帳票テンプレート」に該当するメニュー群作成
        /// </summary>
        /// <param name="menuTemplateCategory">親メニュー</param>
        /// <param name="isItemonly">「すべて」から通常を展開しようとするとき
        /// この処理はいるので、でなければ「通常」から追加しているとき
        /// </param>
        /// <returns></returns>
        private List<CustomizeMenuItem> CreateFormTemplateMenuItems(CustomizeMenuItem menuTemplateCategory, bool isItemonly)
        {
            List<CustomizeMenuItem> formTemplateMenuItems = new List<CustomizeMenuItem>();

            // A null list gives an empty result; an empty list also gives an empty result through
            // the loop.
            if (_formTemplateList == null)
            {
                return formTemplateMenuItems;
            }

            foreach (var formTemplate in _formTemplateList)
            {
                // One row per template, named after the form. The FormEdit action carries the
                // template ID, the form type and a Template data source.
                MenuItem tempMenu = MenuItemTypeHelper.CreateMenuItem(MenuItemType.FormatTemplate);
                tempMenu.Name = formTemplate.FormName;
                tempMenu.ActionType = MenuActionType.FormEdit;
                //引数用
                tempMenu.Args = new FormEditActionArgument()
                {
                    FormTemplateID = formTemplate.ID,
                    FormType = formTemplate.FormType,
                    DataSourceType = DataSourceType.Template,
                };

                tempMenu.IconType = MenuIconType.FormTemplate;

                formTemplateMenuItems.Add(
                    new CustomizeMenuItem(tempMenu, menuTemplateCategory, isItemonly));
            }

            // Rows follow the order of _formTemplateList.
            return formTemplateMenuItems;
        }

        /// <summary>
        /// 「お気に入り」のメニュー項目
        /// </summary>
        /// <returns>関数終了後<see cref="GetDisplayTargetList"/>メソッドへ戻す</returns>
        private List<CustomizeMenuItem> CreateFavoriteCategoryAndMenuItems()
        {
            //受け渡し用リスト
            List<CustomizeMenuItem> inputList = new List<CustomizeMenuItem>();

            //■関数を抜けた後受け渡す用のリスト
            FreeMenuCategory commandFavoriteCategory = MenuCategoryTypeHelper.CreateMenuCategory(MenuCategoryType.FavoriteMenu) as FreeMenuCategory;
            // Same reason as for form templates: the helper's favorite category is a
            // FreeMenuCategory, so a CommandMenuCategory copy with its name and CategoryType is
            // used as the parent.
            CommandMenuCategory commandDataMenuCategory = new CommandMenuCategory();
            commandDataMenuCategory.Name = commandFavoriteCategory.Name;
            commandDataMenuCategory.CategoryType = commandFavoriteCategory.CategoryType;
            commandDataMenuCategory.MenuItems = new ObservableCollection<MenuItem>();
            //「データ」メニューに対して親メニューの御設定
            inputList.Add(this.AddCategoryItemClickCommand(new MenuCustomizeViewModel.CustomizeMenuItem(commandDataMenuCategory)));
            //「データ」列に対して追加したリストはそのまま入れる
            inputList.AddRange(this.CreateFavoriteMenuItems(inputList[0], false).ToArray());

            return inputList;
        }

        /// <summary>
        /// 「お気に入り」の項目作成
        /// </summary>
        /// <param name="menuFavoriteCategory">親メニュー</param>
        /// <param name="isItemOnly">「すべて」から通常を展開しようとするとき
        /// この処理はいるので、でなければ「通常」から追加しているとき
        /// </param>
        /// <returns></returns>
        private List<CustomizeMenuItem> CreateFavoriteMenuItems(CustomizeMenuItem menuFavoriteCategory, bool isItemOnly)
        {
            List<CustomizeMenuItem> favoriteMenuItems = new List<CustomizeMenuItem>();

            if (_favoriteList == null)
            {
                return favoriteMenuItems;
            }
            // Only favorites whose Visibility is true get a row. A list with only hidden favorites
            // still makes the Favorite category appear, but it has no items.
            foreach (var favorite in _favoriteList.Where(f => f.Visibility))
            {
                //アイテムの作成

                //「お気に入り」用項目は○○表示
                MenuItem tempMenu = MenuItemTypeHelper.CreateMenuItem(MenuItemType.FormatTemplate);
                tempMenu.Name = favorite.FavoriteName;
                //処理
                //お気に入りID渡す
                tempMenu.Args = new FormListActionArgument();
                // Favorite rows open a form list, and the FavoriteID is set on the
                // FormListActionArgument just created.
                tempMenu.ActionType = MenuActionType.FormList;
                
                tempMenu.IconType = MenuIconType.SaveFavoriteSearch;

                (tempMenu.Args as FormListActionArgument).FavoriteID = favorite.ID;

                favoriteMenuItems.Add(
                    new CustomizeMenuItem(tempMenu, menuFavoriteCategory, isItemOnly));
            }

            return favoriteMenuItems;
        }

        #endregion

        /// <summary>
        /// ユーザー設定から設定した各メニューリストからリストを作り直す
        /// </summary>
        /// <returns></returns>
        private ObservableCollection<CustomizeMenuItem> InitialUserSettingMenu()
        {
            // Rebuilds the left list from the saved categories, each category row followed by its
            // item rows. Every category starts expanded, because the wrapper constructor sets
            // IsExpand true.
            ObservableCollection<CustomizeMenuItem> dispalyList = new ObservableCollection<CustomizeMenuItem>();

            if (_userSetting == null
                || _userSetting.Menu == null
                || _userSetting.Menu.MenuCategories == null)
            {
                // A missing setting, menu or category collection gives an empty left list, not an
                // exception.
                return dispalyList;
            }

            foreach (var value in _userSetting.Menu.MenuCategories)
            {
                // The category and its items are copied first, so renames and moves change the
                // copies, and _userSetting stays untouched until ConvertViewToData.
                CustomizeMenuItem item = new CustomizeMenuItem(this.CopyMenuCategory(value));
                item.MenuListClickCommand = new SimpleCommand<object, object>(OnSettingListItemClick);
                dispalyList.Add(item);
                //子外漢リストを作り直す
                List<CustomizeMenuItem> childList = item.CreateChildMenuItem();
                // childList is null for FreeMenuCategory rows, which then appear with no items
                // under them.
                if (childList != null)
                {
                    foreach (var childItem in childList)
                    {
                        // Saved child rows are wired like every other left row, so Remove() and
                        // OnLostFocusTextBox can take them out of the list.
                        childItem.RemoveSelfEvent += EventHandlerUtils.MakeWeak<EventArgs>(OnRemoveDisplayItem,
                            eh => childItem.RemoveSelfEvent -= eh);
                        dispalyList.Add(childItem);
                    }
                }
            }

            return dispalyList;
        }

        #region メニューのコピー用

        /// <summary>
        /// Copies one saved category for editing; a null category throws ArgumentNullException.
        /// </summary>
        private MenuCategoryBase CopyMenuCategory(MenuCategoryBase category)
        {
            if (category == null)
            {
                throw new ArgumentNullException();
            }

            // A FreeMenuCategory is copied as type and name only, because it owns no items.
            if (category is FreeMenuCategory)
            {
                FreeMenuCategory ret = new FreeMenuCategory();
                ret.CategoryType = category.CategoryType;
                ret.Name = category.Name;

                return ret;

            }

            // Every other category is treated as a CommandMenuCategory and gets a new MenuItems
            // list of copied items, in the same order.
            MenuCategoryBase retItem = new CommandMenuCategory();
            retItem.CategoryType = category.CategoryType;
            (retItem as CommandMenuCategory).MenuItems = new ObservableCollection<MenuItem>();
            retItem.Name = category.Name;            

            foreach (var value in (category as CommandMenuCategory).MenuItems)
            {
                (retItem as CommandMenuCategory).MenuItems.Add(CopyMenuItem(value));
            }

            return retItem;
        }

        /// <summary>
        /// Copies one menu item field by field, including ItemType. A built-in item therefore stays
        /// a default row after being reloaded from the setting.
        /// </summary>
        private MenuItem CopyMenuItem(MenuItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            // Args is assigned from the source item, not rebuilt.
            MenuItem ret = new MenuItem()
            {
                ActionType = item.ActionType,
                Args = item.Args,
                IconType = item.IconType,
                ItemType = item.ItemType,
                Name = item.Name,
            };

            return ret;
        }
        #endregion

       
        #region 自由にリストボックス内のアイテムを編集できるようにするためのサブクラス
        /// <summary>
        /// 画面上に表示するメニューテンプレートをViewModelにしました
        /// </summary>
        public class CustomizeMenuItem : ViewModelBaseEX
        {
            #region メンバ変数

            /// <summary>
            /// 表示値
            /// </summary>
            private string _displayName;
            /// <summary>
            /// 編集中フラグ
            /// </summary>
            private bool _isEditing;
            /// <summary>
            /// 項目アイテムのみかどうか
            /// </summary>
            private bool _isItemOnly;
            /// <summary>
            /// 入力を取り消す場合（次コンボボックスの選択のもの)
            /// </summary>
            private bool _isInputCancel;
            /// <summary>
            /// 展開されているかどうか
            /// </summary>
            private bool _isExpand;

            /// <summary>
            /// フォーカスを外れる時の命令
            /// </summary>
            private SimpleCommand<object, object> _lostFocusCommand;

            /// <summary>
            /// キーダウンイベントなどが発生した時の命令
            /// </summary>
            private SimpleCommand<object, EventToCommandArgs> _keyDownCommand;

            /// <summary>
            /// 構造に左ボックスのアイテムに変化を与える時呼ばれるイベント
            /// </summary>
            public event EventHandler<EventArgs> RemoveSelfEvent;

            /// <summary>
            /// フォーカスが変更された時の命令
            /// </summary>
            private SimpleCommand<object, object> _forcusCommand;

            #endregion

            #region プロパティ

            /// <summary>
            /// 表示値
            /// </summary>
            public override string DisplayName
            {
                // Rows are created with their model's name, and later edits write through to
                // MenuCategory.Name or MenuItem.Name.
                get { return _displayName; }
                set
                {
                    if (_displayName == value)
                    {
                        return;
                    }

                    // Null, empty and whitespace-only values are dropped here, so the row and its
                    // model keep their previous name.
                    if (string.IsNullOrEmpty(value))
                    {
                        return;
                    }

                    //空白は入力できない
                    if (!IsValidDisplyName(value))
                    {
                        return;
                    }

                    // The Escape path sets _isInputCancel. The next changed, non-blank value is
                    // discarded, the flag is cleared, and the old name stays in place.
                    if (_isInputCancel)
                    {
                        _isInputCancel = false;
                        return;
                    }

                    // The field is set and announced before the model is written, so the binding
                    // sees the new name first.
                    _displayName = value;
                    NotifyPropertyChanged(_displayNameChangedArgs);

                    // メニュー分類の場合
                    if (this.IsMenuCategory && this.MenuCategory != null)
                    {
                        // Categories write to MenuCategory.Name and items to MenuItem.Name.
                        // ConvertViewToData then saves the name with the model. During
                        // construction, neither model is assigned yet, so nothing is written back.
                        this.MenuCategory.Name = value;
                    }
                    else if (!this.IsMenuCategory && this.MenuItem != null)
                    {
                        this.MenuItem.Name = value; 
                    }
                }
            }

            /// <summary>
            /// 展開されているかどうかのフラグ
            /// </summary>
            public bool IsExpand
            {
                get
                {
                    return this._isExpand;
                }
                set
                {
                    // IsExpand itself is not announced. The two derived properties are, because
                    // the view binds to IsMenuCategoryExpand and IsMenuCategoryCollapse.
                    this._isExpand = value;
                    this.NotifyPropertyChanged(_isMenuCategoryExpandChangedArgs);
                    this.NotifyPropertyChanged(_isMenuCategoryCollapseChangedArgs);
                }
            }
            
            /// <summary>
            /// デフォルトのアイテムかどうか
            /// </summary>
            public bool IsShowIcon
            {
                get
                {
                    // True only for default item rows. Category rows return false for both icon
                    // properties.
                    return (!IsMenuCategory) && IsDefault;
                }
            }

            /// <summary>
            /// 任意アイテムかどうか
            /// </summary>
            public bool IsHiddenIcon
            {
                get
                {
                    // True for item rows that are not default, such as copies made by CustomCopy
                    // and form template or favorite items.
                    return (!IsMenuCategory) && (!IsDefault);
                }
            }

            /// <summary>
            /// 分類かどうか
            /// </summary>
            public bool IsMenuCategory
            {
                get;
                private set;
            }

            /// <summary>
            /// フォルダアイコンよりも下始めてフォルダ名見えるように
            /// </summary>
            public bool IsItemParagraphsShow
            {
                // True for item rows created with isItemOnly false, which are shown under a parent
                // row. Rows in a single-category right list are built with true and return false.
                get { return (!IsMenuCategory) && (false == _isItemOnly); }
            }

            /// <summary>
            /// 自分自身
            /// </summary>
            public CustomizeMenuItem Self
            {
                // Exposes the row itself, so a binding can pass the row as a command parameter.
                get { return this; }
            }

            /// <summary>
            /// 編集中フラグ
            /// </summary>
            public bool IsEditing
            {
                get { return _isEditing; }
                set
                {
                    // Every assignment notifies, even a repeat. Turning editing on pulses SetFocus
                    // and re-announces DisplayName, so the edit box receives focus and the current
                    // name.
                    _isEditing = value;
                    NotifyPropertyChanged(_isEditingChangedArgs);

                    if (_isEditing)
                    {
                        SetFocus = true;
                        NotifyPropertyChanged(_displayNameChangedArgs);
                    }
                }
            }
            
            /// <summary>
            /// 左パラグラフ（ListBoxItem内）の表示
            /// false＝非表示、true＝表示
            /// </summary>
            public bool IsMenuCategoryExpand
            {
                get
                {
                    // Shown only for category rows that can have children and are expanded;
                    // FreeMenuCategory rows never show either indicator.
                    return IsMenuCategory && !IsFreeMenuCategory && IsExpand;
                }
            }

            /// <summary>
            /// 右パラグラフ（ListBoxItem内）の表示
            /// false＝非表示、true＝表示
            /// </summary>
            public bool IsMenuCategoryCollapse
            {
                get
                {
                    // The complement of IsMenuCategoryExpand for category rows that can have
                    // children. Item rows return false for both.
                    return IsMenuCategory && !IsFreeMenuCategory && !IsExpand;
                }
            }
            /// <summary>
            /// フォーカスしたかどうか
            /// </summary>
            public bool SetFocus
            {
                get
                {
                    return _setFocus;
                }
                set
                {
                    // A one-shot pulse: the value is true while PropertyChanged is raised and is
                    // set back to false afterward without notification, so each assignment of true
                    // is a single focus request.
                    _setFocus = value;
                    NotifyPropertyChanged(_setFocusChangedEventArgs);
                    _setFocus = false;
                }
            }

            /// <summary>
            ///  左ボックス内のメニュー分類のクリック呼び鈴
            /// </summary>
            public SimpleCommand<object, object> MenuListClickCommand
            {
                // Set by the outer view model: OnSettingListItemClick for left rows and
                // OnTargetListItemClick for right-list categories. FreeMenuCategory rows and item
                // rows keep it null.
                get;
                set;
            }

            /// <summary>
            /// フォーカスが外れた時の命令
            /// </summary>
            public SimpleCommand<object, object> LostFocusCommand
            {
                get
                {
                    if (this._lostFocusCommand == null)
                    {
                        // Created lazily on first access, so rows that are never edited do not
                        // allocate the command.
                        _lostFocusCommand = new SimpleCommand<object, object>(OnLostFocusTextBox);
                    }
                    return _lostFocusCommand;
                }
            }

            /// <summary>
            /// キーダウンイベントが発生した時の命令
            /// </summary>
            public SimpleCommand<object, EventToCommandArgs> KeyDownCommand
            {
                get
                {
                    if (this._keyDownCommand == null)
                    {
                        // Lazily created like LostFocusCommand; it handles only Return and Escape
                        // while editing.
                        this._keyDownCommand = new SimpleCommand<object, EventToCommandArgs>(OnKeyDownCommand);
                    }
                    return this._keyDownCommand;
                }
            }

            /// <summary>
            /// フォーカスが変わった時の命令
            /// </summary>
            public SimpleCommand<object, object> ForcusCommand
            {
                get
                {
                    if (this._forcusCommand == null)
                    {
                        // Bound to the edit box becoming visible; OnVisibleChangeEditText acts
                        // only for a newly added row that is being edited.
                        this._forcusCommand = new SimpleCommand<object, object>(OnVisibleChangeEditText);
                    }
                    return this._forcusCommand;
                }
            }

            /// <summary>
            /// 「フリー項目」メニュー判定
            /// </summary>
            public bool IsFreeMenuCategory
            {
                // Set by the category constructor from the runtime class, FreeMenuCategory, and
                // false for every item row.
                get;
                private set;
            }

            /// <summary>
            /// <see cref="MenuCustomizeViewModel.IsAddMenuItemPopupOpen"/>のような機能を持つ 
            /// </summary>
            public bool IsPopupOpen
            {
                get
                {
                    return this._isPopupOpen; 
                }
                set
                {
                    // Notifies on every assignment. The outer view model opens it with true after
                    // setting PopupErrorMessage and closes it when the selection moves.
                    this._isPopupOpen = value;
                    this.NotifyPropertyChanged(_isPopupOpenChangedArgs);
                }
            }

            /// <summary>
            /// <see cref="IsPopupOpen"/>を開いたときに表示するメッセージ 
            /// </summary>
            public string PopupErrorMessage
            {
                get
                {
                    return this._popupErrorMessage; 
                }
                set
                {
                    this._popupErrorMessage = value;
                    this.NotifyPropertyChanged(_popupErrorMessageChangedArgs);
                }
            }

            /// <summary>
            /// 自分が分類に属したときの項目のインデックス定数
            /// </summary>
            public int IndexOfCategory
            {
                get
                {
                    // -1 for category rows and for items without a parent. Otherwise it is the
                    // position of this MenuItem within the parent's MenuItems, for example 2 for
                    // the third item.
                    if (IsMenuCategory
                        || MenuItem == null
                        || Parent == null
                        || Parent.MenuCategory == null)
                    {
                        return -1;
                    }
                    // The position comes from the model, not from the left list, so it stays right
                    // when the category is collapsed.
                    return (Parent.MenuCategory as CommandMenuCategory).MenuItems.IndexOf(MenuItem);
                }
            }

            #region Proxy

            /// <summary>
            /// 親<see cref="CustomizeMenuItem"/>
            /// </summary>
            public CustomizeMenuItem Parent { get; private set; }

            /// <summary>
            /// メニュー分類
            /// <see cref="MenuCategory"/>
            /// </summary>
            public MenuCategoryBase MenuCategory { get; private set; }

            /// <summary>
            /// メニュー項目
            /// <see cref="MenuItem"/>
            /// </summary>
            public MenuItem MenuItem { get; private set; }

            /// <summary>
            /// デフォルト項目かどうか
            /// <c>default item :デフォルト 'all'</c>
            /// <c>free item :フリー項目</c>
            /// </summary>
            public bool IsDefault
            {
                get;
                private set;
            }

            #endregion

            #endregion

            #region コンストラクタ

            /// <summary>
            /// メニュー項目の作成
            /// </summary>
            /// <param name="menuItem">メニュー項目</param>
            /// <param name="parentMenu">メニュー項目の親</param>
            /// <exception cref="ArgumentException">
            /// <para>フリーメニュー分類に属した項目が作れない</para>
            /// </exception>
            public CustomizeMenuItem(MenuItem menuItem, CustomizeMenuItem parentMenu)
                : this(menuItem, parentMenu, true, false)
            {

            }

            /// <summary>
            /// メニュー項目の作成
            /// </summary>
            /// <param name="menuItem">メニュー項目</param>
            /// <param name="parentMenu">メニュー項目の親</param>
            /// <param name="isItemOnly">項目だけ追加する場合、親メニューに追加しない（指定したインデックスに追加）</param>
            /// <exception cref="ArgumentException">
            /// <para>フリーメニュー分類に属した項目が作れない</para>
            /// </exception>
            public CustomizeMenuItem(MenuItem menuItem, CustomizeMenuItem parentMenu, bool isItemOnly)
                : this(menuItem, parentMenu, true, isItemOnly)
            {

            }

            /// <summary>
            /// メニュー項目の作成
            /// </summary>
            /// <param name="menuItem">メニュー項目</param>
            /// <param name="parentMenu">メニュー項目の親</param>
            /// <param name="menuItemIndex">メニュー項目をどのインデックスに挿入するか</param>
            /// <exception cref="ArgumentException">
            /// <para>フリーメニュー分類に属した項目が作れない</para>
            /// </exception>
            public CustomizeMenuItem(MenuItem menuItem, CustomizeMenuItem parentMenu, int menuItemIndex)
                : this(menuItem, parentMenu, false, false)
            {
                (Parent.MenuCategory as CommandMenuCategory).MenuItems.Insert(menuItemIndex, MenuItem);
            }

            /// <summary>
            /// メニュー項目の作成
            /// </summary>
            /// <param name="menuItem">メニュー項目</param>
            /// <param name="parentMenu">メニュー項目の親</param>
            /// <param name="isParentAdd">同じメニュー項目があったら自動に新しいメニュー項目を追加するかどうか</param>
            /// <param name="isItemOnly">項目だけ追加する場合、親メニューに追加しない（指定したインデックスに追加）</param>
            /// <exception cref="ArgumentNullException">
            /// <para>親メニューが設定されていない</para>
            /// </exception>
            /// <exception cref="ArgumentException">
            /// <para>フリーメニュー分類に属した項目が作れない</para>
            /// </exception>
            private CustomizeMenuItem(MenuItem menuItem, CustomizeMenuItem parentMenu, bool isParentAdd, bool isItemOnly)
            {
                // Every item constructor runs through here. It rejects a null parent and a
                // FreeMenuCategory parent with exceptions.
                if (parentMenu == null)
                {
                    throw new ArgumentNullException("parentMenu");
                }

                if (parentMenu.IsFreeMenuCategory)
                {
                    throw new ArgumentException("フリー項目に紐づくメニューは作成できません");
                }

                
                // Item rows are marked expanded, but only category rows use that flag.
                this.IsMenuCategory = false;
                this.IsFreeMenuCategory = false;
                this.IsExpand = true;
                // DisplayName is set before MenuItem is assigned, so the setter stores the name
                // without writing it back. A blank name is ignored by the setter.
                this.DisplayName = menuItem.Name;
                // Only items whose ItemType is FormatTemplate are treated as user rows; all other
                // item types are default rows that cannot be renamed, deleted or moved out of
                // their category.
                this.IsDefault = (menuItem.ItemType != MenuItemType.FormatTemplate);

                this.Parent = parentMenu;
                this.MenuItem = menuItem;
                this._isItemOnly = isItemOnly;

                // Appending is for rows built at the same time as their category's model.
                // CreateChildMenuItem passes false, so rebuilding rows never duplicates entries in
                // MenuItems.
                if (isParentAdd)
                {
                    (this.Parent.MenuCategory as CommandMenuCategory).MenuItems.Add(this.MenuItem);
                }                
            }
         
            /// <summary>
            /// メニュー分類の作成
            /// </summary>
            /// <param name="menuCategory">メニュー分類</param>
            public CustomizeMenuItem(MenuCategoryBase menuCategory)
            {
                // IsFreeMenuCategory depends on the class, while IsDefault depends on
                // CategoryType. A CommandMenuCategory of type Free is therefore a non-default
                // category that can still hold items.
                this.IsFreeMenuCategory = (menuCategory is FreeMenuCategory);
                this.IsMenuCategory = true;
                this.IsExpand = true;
                this.IsDefault = (menuCategory.CategoryType != MenuCategoryType.Free);
                // Set while MenuCategory is still null, so the name is only stored on the row.
                this.DisplayName = menuCategory.Name;

                this.Parent = null;
                this.MenuCategory = menuCategory;
            }
            #endregion

            /// <summary>
            /// 対象項目を上に移動（設定ファイルには反映されない）
            /// </summary>
            /// <remarks>
            /// このメソッド前にとメニュー分類に属している項目かどうか判定してください
            /// </remarks>
            public void UpItem()
            {
                // Swaps this item with the one above it inside the parent's MenuItems only; the
                // left-list row is moved separately by the caller.
                if (IsMenuCategory)
                {
                    return;
                }

                int curIndex = this.IndexOfCategory;

                // Example: the item at index 2 is removed and reinserted at 1. Index 0 and -1
                // return without change.
                if (curIndex <= 0)
                {
                    return;
                }

                (this.Parent.MenuCategory as CommandMenuCategory).MenuItems.Remove(this.MenuItem);
                (this.Parent.MenuCategory as CommandMenuCategory).MenuItems.Insert(--curIndex, this.MenuItem);
            }

            /// <summary>
            /// 対象項目を下に移動（設定ファイルには反映されない）
            /// </summary>
            /// <remarks>
            /// このメソッド前にとメニュー分類に属している項目かどうか判定してください
            /// </remarks>
            public void DownItem()
            {
                // Swaps this item with the one below it in the parent's MenuItems; the list row is
                // moved by OnDownDisplayMenuItemClick.
                if (IsMenuCategory)
                {
                    return;
                }

                int curIndex = this.IndexOfCategory;

                // Example: in a category of 4 items the last index is 3 and does nothing, while
                // index 1 is reinserted at 2.
                if (curIndex == (this.Parent.MenuCategory as CommandMenuCategory).MenuItems.Count - 1)
                {
                    return;
                }

                (this.Parent.MenuCategory as CommandMenuCategory).MenuItems.Remove(this.MenuItem);
                (this.Parent.MenuCategory as CommandMenuCategory).MenuItems.Insert(++curIndex, this.MenuItem);
            }

            /// <summary>
            /// 自分が属している分類に属しているアイテムをすべて取得
            /// </summary>
            /// <remarks>
            /// このメソッド前にとメニュー分類かどうかを判定してください
            /// </remarks>
            /// <returns>
            /// アイテムランのリスト（アイテムが空の時、ぬる）
            /// </returns>
            public List<CustomizeMenuItem> CreateChildMenuItem()
            {
                // Returns null for item rows, for a missing model and for FreeMenuCategory rows.
                // Otherwise it returns a new list that is empty when the category has no items.
                if (!IsMenuCategory || MenuCategory == null || IsFreeMenuCategory)
                {
                    return null;
                }

                List<CustomizeMenuItem> inputList = new List<CustomizeMenuItem>();

                foreach (var menu in (MenuCategory as CommandMenuCategory).MenuItems)
                {
                    // isParentAdd is false because the MenuItems already exist in the model;
                    // isItemOnly false marks the rows as shown under their parent.
                    inputList.Add(new MenuCustomizeViewModel.CustomizeMenuItem(menu, this, false, false));
                }

                return inputList;
            }

            /// <summary>
            /// 自分を削除する <see cref="RemoveSelfEvent"/>
            /// </summary>
            public void Remove()
            {
                // Takes the MenuItem out of the parent's MenuItems when it is there, so
                // ConvertViewToData no longer saves it. Category rows have no Parent and skip this
                // step.
                if (Parent != null)
                {
                    CommandMenuCategory category = Parent.MenuCategory as CommandMenuCategory;

                    if (category != null
                        && category.MenuItems != null
                        && category.MenuItems.Contains(MenuItem))
                    {
                        category.MenuItems.Remove(MenuItem);
                    }
                }

                // Raising RemoveSelfEvent is what removes the row from the left list. Rows without
                // a subscriber, such as right-list rows, stay where they are.
                if (RemoveSelfEvent != null)
                {
                    RemoveSelfEvent(this, new EventArgs());
                }
            }

            /// <summary>
            /// メニュー項目を作成
            /// </summary>
            /// <param name="target">コピー対象</param>
            /// <remarks>
            /// このメソッド呼び出しの前にアイテムかどうかをチェックすること
            /// </remarks>
            /// <param name="parentMenuItem">
            /// コピー対象の親メニュー項目
            /// </param>
            /// <returns>
            /// コピー完了した先
            /// コピー対象をぬる
            /// </returns>
            public static CustomizeMenuItem CustomCopy(CustomizeMenuItem target, CustomizeMenuItem parentMenuItem)
            {
                // Appends at the end by passing the current item count as the insert index. It
                // assumes parentMenuItem is a CommandMenuCategory row.
                return CustomCopy(target, parentMenuItem, (parentMenuItem.MenuCategory as CommandMenuCategory).MenuItems.Count);
            }

            /// <summary>
            /// メニュー項目を作成
            /// </summary>
            /// <param name="target">コピー対象</param>
            /// <remarks>
            /// このメソッド呼び出しの前にアイテムかどうかをチェックすること
            /// </remarks>
            /// <param name="parentMenuItem">
            /// コピー対象の親メニュー項目
            /// </param>
            /// <param name="menuItemIndex">自分をどのインデックスに挿入する引数</param>
            /// <returns>
            /// コピー完了した先
            /// コピー対象をぬる
            /// </returns>
            public static CustomizeMenuItem CustomCopy(CustomizeMenuItem target, CustomizeMenuItem parentMenuItem, int menuItemIndex)
            {
                // Returns null for category rows and for missing input, and then nothing is
                // inserted into any model.
                if (target == null
                    || parentMenuItem == null
                    || target.IsMenuCategory
                    || target.MenuItem == null)
                {
                    return null;
                }



                // The copy always gets ItemType FormatTemplate, so copied rows are never default
                // rows, whatever the source item was.
                MenuItem copyMenu = new MenuItem()
                {
                    Name = target.MenuItem.Name,
                    ActionType = target.MenuItem.ActionType,
                    ItemType = MenuItemType.FormatTemplate,
                    IconType = target.MenuItem.IconType,
                    Args = target.MenuItem.Args
                };


                // The int-index constructor inserts copyMenu into the parent's MenuItems at
                // menuItemIndex. The index must lie between 0 and the current count, or Insert
                // throws.
                CustomizeMenuItem addTarget = new MenuCustomizeViewModel.CustomizeMenuItem(copyMenu, parentMenuItem, menuItemIndex);

                return addTarget;
            }

            #region 左リストボックス内コマンド

            /// <summary>
            /// KeyDownイベントのデータを用いて、任意アイテムの決められた操作の実行
            /// </summary>
            /// <param name="args">EventToCommandArgsに突っ込んだ、KeyDownイベントのある情報</param>
            private void OnKeyDownCommand(EventToCommandArgs args)
            {
                // Handles keys while the name is being edited; only Return and Escape are acted
                // on.
                if (args == null)
                {
                    return;
                }

                if (args.EventArgs == null)
                {
                    return;
                }
                KeyEventArgs keyeventargs = args.EventArgs as KeyEventArgs;

                // Other keys return before Handled is set, so normal typing reaches the edit box.
                if (keyeventargs.Key != Key.Escape && keyeventargs.Key != Key.Return )
                {
                    return;
                }

                switch ((args.EventArgs as KeyEventArgs).Key)
                {
                    // Return just ends editing; the name was already committed through the
                    // DisplayName binding.
                    case Key.Return:
                        IsEditing = false;
                        break;

                    case Key.Escape:
                        // The cancel flag is set before editing ends, so a value arriving
                        // afterward is discarded by the DisplayName setter.
                        _isInputCancel = true;
                        IsEditing = false;
                        break;
	                default:
                        break;
                }

                keyeventargs.Handled = true;
                return;
            }

            /// <summary>
            /// フォーカスが外れるときの動作
            /// </summary>
            /// <param name="args">コマンド引数</param>
            private void OnLostFocusTextBox(object args)
            {
                // With a valid name the row just leaves edit mode.
                if (IsValidDisplyName(DisplayName))
                {
                    IsEditing = false;
                    return;
                }
                
                //no event handler check to whether it is still new item
                if(RemoveSelfEvent != null)
                {
                    // With a blank name, a row that has a RemoveSelfEvent subscriber, such as a
                    // new category just added to the left list, ends editing and removes itself.
                    IsEditing = false;
                    Remove();
                }
            }

            /// <summary>
            /// 新しく追加したアイテムの編集開始時にフォーカスする
            /// </summary>
            /// <param name="args">コマンド引数</param>
            private void OnVisibleChangeEditText(object args)
            {
                // Acts only once per new row: IsNewAdd is cleared after the single focus request.
                if (!IsEditing || !IsNewAdd)
                {
                    return;
                }

                this.SetFocus = true;
                IsNewAdd = false;
            }

            private bool IsValidDisplyName(string changedName)
            {
                // Null and empty names are invalid, and so are names made only of whitespace,
                // which the pattern below checks. Any other text is valid.
                if(string.IsNullOrEmpty(changedName))
                {
                    return false;
                }

                //空だったら反映しない
                if (System.Text.RegularExpressions.Regex.IsMatch(changedName, @"^\s+$"))
                {
                    // For example, a name of three spaces fails here, while a name with leading
                    // spaces and other characters passes.
                    return false;
                }

                return true;
            }

            /// <summary>
            /// 表示値のPropertyChangedEventArgs
            /// </summary>
            private static PropertyChangedEventArgs _displayNameChangedArgs =
                ObservableHelper.CreateArgs<CustomizeMenuItem>(x => x.DisplayName);

            /// <summary>
            /// 編集中フラグのPropertyChangedEventArgs
            /// </summary>
            private static PropertyChangedEventArgs _isEditingChangedArgs =
                ObservableHelper.CreateArgs<CustomizeMenuItem>(x => x.IsEditing);

            /// <summary>
            /// <see cref="IsMenuCategoryExpand"/>のPropertyChangedEventArgs
            /// </summary>
            private static PropertyChangedEventArgs _isMenuCategoryExpandChangedArgs =
                ObservableHelper.CreateArgs<CustomizeMenuItem>(x => x.IsMenuCategoryExpand);

            /// <summary>
            /// <see cref="IsMenuCategoryCollapse"/>のPropertyChangedEventArgs
            /// </summary>
            private static PropertyChangedEventArgs _isMenuCategoryCollapseChangedArgs =
                ObservableHelper.CreateArgs<CustomizeMenuItem>(x => x.IsMenuCategoryCollapse);

            /// <summary>
            /// フォーカスするかどうか
            /// </summary>
            private bool _setFocus;
            /// <summary>
            /// フォーカスするかどうかのePropertyChangedEventArgs
            /// </summary>
            private static PropertyChangedEventArgs _setFocusChangedEventArgs = 
                ObservableHelper.CreateArgs<CustomizeMenuItem>(x => x.SetFocus);

            /// <summary>
            /// 新しく追加したアイテム
            /// </summary>
            public bool IsNewAdd { get; set; }

            /// <summary>
            /// 追加できない項目を作ろうとしたときのポップアップ用
            /// </summary>
            private bool _isPopupOpen;
            /// <summary>
            /// <see cref="_isPopupOpen"/>のePropertyChangedEventArgs
            /// </summary>
            private static PropertyChangedEventArgs _isPopupOpenChangedArgs =
                ObservableHelper.CreateArgs<CustomizeMenuItem>(x => x.IsPopupOpen);

            /// <summary>
            /// <see cref="_isPopupOpen"/>で開くポップアップに用いるメッセージ
            /// </summary>
            private string _popupErrorMessage;
            /// <summary>
            /// <see cref="_popupErrorMessage"/>のePropertyChangedEventArgs
            /// </summary>
            private static PropertyChangedEventArgs _popupErrorMessageChangedArgs =
                ObservableHelper.CreateArgs<CustomizeMenuItem>(x => x.PopupErrorMessage);
            #endregion
        }

        #endregion

        /// <summary>
        /// 分類リストのPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _menuTypeListChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.MenuTypeList);

        /// <summary>
        /// 選択中分類のPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _menuTypeSelectedItemChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.MenuTypeSelectedItem);

        /// <summary>
        /// 右リストのPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _targetMenuListChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.TargetMenuList);

        /// <summary>
        /// 右リスト選択中項目のPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _targetMenuSelectedItemChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.TargetMenuSelectedItem);

        /// <summary>
        /// 左リストのPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _displayMenuListChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.DisplayMenuList);

        /// <summary>
        /// 左リスト選択中項目のPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _displayMenuSelectedItemChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.DisplayMenuSelectedItem);

        /// <summary>
        /// 追加ボタンがアクティブかどうかのPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _isVisibleAddMenuChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.IsVisibleAddMenu);

        /// <summary>
        /// EditContextMenuがアクティブかどうかのPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _isVisibleEditContextMenuChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.IsVisibleEditContextMenu);

        /// <summary>
        /// 表示名変更ポップアップのフラグのPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _isChangeLabelPopupOpenChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.IsChangeLabelPopupOpen);

        /// <summary>
        /// 表示名変更ポップアップのエラーメッセージのPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _changeLabelPopupErrorMessageChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.ChangeLabelPopupErrorMessage);

        /// <summary>
        /// 削除ポップアップのフラグのPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _isDeleteItemPopupOpenChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.IsDeleteItemPopupOpen);

        /// <summary>
        /// 削除ポップアップのエラーメッセージのPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _deleteItemPopupErrorMessageChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.DeleteItemPopupErrorMessage);

        /// <summary>
        /// スクロールリストボックス内の選択アイテムを中央もってくるPropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _scrollTargetItemChangedArgs = 
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.ScrollTargetItem);

        /// <summary>
        /// 追加できないメニューが選択されたときにするポップアップを出すかのフラグの
        /// PropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _isAddMenuItemPopupOpenChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.IsAddMenuItemPopupOpen);

        /// <summary>
        /// 追加できないメニューが選択されたときにするポップアップに渡すメッセージの
        /// PropertyChangedEventArgs
        /// </summary>
        private static PropertyChangedEventArgs _addMenuItemPopupMessageChangedArgs =
            ObservableHelper.CreateArgs<MenuCustomizeViewModel>(x => x.AddMenuItemPopupMessage);
   }
}
