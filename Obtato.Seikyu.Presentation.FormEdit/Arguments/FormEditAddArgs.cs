/*
 * Command parameter for creating a new form edit view model: the source view model is fixed at
 * construction, and the view model to create is attached afterward.
 */
using System.Windows;
using Obtato.Seikyu.Presentation.ViewModels;
using Obtato.Seikyu.BizLogic;

namespace Obtato.Seikyu.Presentation.FormEdit.Arguments
{
    /// <summary>
    /// 鑑編集コマンド（新規作成）用コマンドパラメータ
    /// </summary>
    internal class FormEditAddArgs
    {
        /// <summary>
        /// 複製元の帳票編集ＶＭ（テンプレート作成用）
        /// </summary>
        internal FormEditViewModel Source { get; private set; }

        /// <summary>
        /// 新規作成する帳票編集ＶＭ
        /// </summary>
        /// <remarks>帳票データセット生成ダイアログで作成した一つ目の帳票編集ＶＭを用いる。</remarks>
        internal FormEditViewModel DuplicateViewModel { get; private set; }

        /// <summary>
        /// 鑑編集コマンド（新規作成）の生成パラメータ
        /// </summary>
        /// <param name="source">複製元のFormEditViewModel</param>
        internal FormEditAddArgs(FormEditViewModel source)
        {
            // DuplicateViewModel stays null until SetDulicateViewModel runs, so readers must wait
            // for that call or handle null.
            this.Source = source;
        }

        /// <summary>
        /// 新規作成する帳票編集ＶＭを設定する。
        /// </summary>
        /// <param name="vm">新規作成する帳票編集ＶＭ</param>
        internal void SetDulicateViewModel(FormEditViewModel vm)
        {
            // The only way to set DuplicateViewModel; a later call replaces the earlier value.
            this.DuplicateViewModel = vm;
        }
    }
}
