using System.Collections.Generic;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.PresentationCore.ViewModels.FormEdit
{
    public partial interface IFormEdit
    {
        /// <summary>宛名ラベルの印刷を始める。</summary>
        void InitializePrintCustomerLabels(IEnumerable<Customer> customers);

        /// <summary>帳票の新規作成を始める。</summary>
        void InitializeCreateForm(FormBase form, DataSourceType? originalDataSourceType);

        /// <summary>テンプレートの新規作成を始める。</summary>
        void InitializeCreateFormTemplate(FormBase form, DataSourceType? originalDataSourceType);

        /// <summary>帳票の編集を始める。</summary>
        void InitializeEditForm(FormBase form, DataSourceType? originalDataSourceType);

        /// <summary>テンプレートの編集を始める。</summary>
        void InitializeEditFormTemplate(FormBase form, DataSourceType? originalDataSourceType);

        /// <summary>帳票の履歴の編集を始める。</summary>
        void InitializeEditFormHistory(FormBase form, DataSourceType? originalDataSourceType);

        /// <summary>複数の帳票の印刷を始める。</summary>
        void InitializePrintForms(IEnumerable<FormBase> forms);
    }
}
