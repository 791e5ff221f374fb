using System;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSourceUtlities
{
    /// <summary>
    /// 帳票、帳票の履歴、帳票テンプレートを保存、取得、削除します。
    /// 書き込みは呼び出し元のトランザクション (IDaoFactory) の中で行います。
    /// </summary>
    public interface IFormBaseUtility
    {
        /// <summary>帳票を取得します。なければ null。</summary>
        FormBase GetForm(Guid id);

        /// <summary>帳票テンプレートを取得します。なければ null。</summary>
        FormBase GetFormTemplate(Guid id);

        /// <summary>帳票の履歴 (履歴の ID) の帳票を取得します。なければ null。</summary>
        FormBase GetFormHistory(Guid id);

        /// <summary>帳票を新規に保存します。</summary>
        void CreateForm(FormBase form, IDaoFactory factory);

        /// <summary>帳票を上書き保存します。</summary>
        void UpdateForm(FormBase form, IDaoFactory factory);

        /// <summary>帳票と、その履歴を削除します。</summary>
        void DeleteForm(FormBase form, IDaoFactory factory);

        /// <summary>帳票の今の内容を履歴に保存します。</summary>
        void CreateFormHistory(FormBase form, IDaoFactory factory);

        /// <summary>帳票の履歴を削除します。</summary>
        void DeleteFormHistory(FormHistory history, IDaoFactory factory);

        /// <summary>帳票テンプレートを新規に保存します。</summary>
        void CreateFormTemplete(FormBase form, IDaoFactory factory);

        /// <summary>帳票テンプレートを上書き保存します。</summary>
        void UpdateFormTemplate(FormBase form, IDaoFactory factory);

        /// <summary>帳票テンプレートを削除します。</summary>
        void DeleteFormTemplate(FormBase form, IDaoFactory factory);
    }
}
