/*
 * Reads and writes forms, form history entries and form templates through DAOs. Reads resolve
 * IDaoManager from the container and return the first match by ID, or null when there is none.
 * Writes go through the IDaoFactory the caller passes in, so they run in whatever unit of work the
 * caller opened. A history entry wraps a form: CreateFormHistory stores the form under a fresh ID,
 * and GetFormHistory unwraps it again.
 */
using System;
using System.Linq;
using Unity;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.DI;
using Obtato.Seikyu.Model;

namespace Obtato.Seikyu.BizLogic.Data.DataSourceUtlities
{
    /// <summary>
    /// 帳票、帳票の履歴、帳票テンプレートを保存、取得、削除します。
    /// </summary>
    public class FormBaseUtility : IFormBaseUtility
    {
        /// <summary>
        /// The manager is resolved from the container on every access and is not kept in a field.
        /// </summary>
        private static IDaoManager DaoManager
        {
            get { return UnitySingleton.Instance.Container.Resolve<IDaoManager>(); }
        }

        public FormBase GetForm(Guid id)
        {
            // The ID filter stays in the query, and FirstOrDefault runs after AsEnumerable over
            // the filtered results, returning null when nothing matches.
            return DaoManager.GetDao<IFormDao>().GetQuery().Where(x => x.ID == id).AsEnumerable().FirstOrDefault();
        }

        public FormBase GetFormTemplate(Guid id)
        {
            return DaoManager.GetDao<IFormTemplateDao>().GetQuery().Where(x => x.ID == id).AsEnumerable().FirstOrDefault();
        }

        public FormBase GetFormHistory(Guid id)
        {
            var history = DaoManager.GetDao<IFormHistoryDao>().GetQuery().Where(x => x.ID == id).AsEnumerable().FirstOrDefault();
            // The lookup is by the history entry's own ID, not the form's ID, and it returns the
            // wrapped Form or null.
            return history == null ? null : history.Form;
        }

        public void CreateForm(FormBase form, IDaoFactory factory)
        {
            factory.GetDao<IFormDao>().Create(form);
        }

        public void UpdateForm(FormBase form, IDaoFactory factory)
        {
            factory.GetDao<IFormDao>().Update(form);
        }

        /// <summary>
        /// 帳票と、その帳票の履歴をすべて削除します。
        /// </summary>
        public void DeleteForm(FormBase form, IDaoFactory factory)
        {
            // History IDs are looked up by FormID through IFormHistoryInfoDao, then each full
            // entry is loaded through IFormHistoryDao and deleted. IDs with no loadable entry are
            // skipped, and the form itself is deleted only after all its history entries.
            var historyDao = factory.GetDao<IFormHistoryDao>();
            var historyIds = factory.GetDao<IFormHistoryInfoDao>().GetQuery().Where(x => x.FormID == form.ID).Select(x => x.ID).ToList();
            foreach (var historyId in historyIds)
            {
                var history = historyDao.GetQuery().Where(x => x.ID == historyId).AsEnumerable().FirstOrDefault();
                if (history != null)
                {
                    historyDao.Delete(history);
                }
            }
            factory.GetDao<IFormDao>().Delete(form);
        }

        /// <summary>
        /// 帳票を新しい履歴として保存します。
        /// </summary>
        public void CreateFormHistory(FormBase form, IDaoFactory factory)
        {
            // Each call uses a new Guid, so every call adds another history entry instead of
            // replacing one.
            factory.GetDao<IFormHistoryDao>().Create(new FormHistory { ID = Guid.NewGuid(), Form = form });
        }

        public void DeleteFormHistory(FormHistory history, IDaoFactory factory)
        {
            factory.GetDao<IFormHistoryDao>().Delete(history);
        }

        public void CreateFormTemplete(FormBase form, IDaoFactory factory)
        {
            factory.GetDao<IFormTemplateDao>().Create(form);
        }

        public void UpdateFormTemplate(FormBase form, IDaoFactory factory)
        {
            factory.GetDao<IFormTemplateDao>().Update(form);
        }

        public void DeleteFormTemplate(FormBase form, IDaoFactory factory)
        {
            factory.GetDao<IFormTemplateDao>().Delete(form);
        }
    }
}
