/*
 * Saves a quote twice through a copy of the editor's save sequence and checks that the second save
 * updates the form and files its first version as history. Save reads the stored form before
 * queuing anything. It then runs two queued actions in one transaction: the history write, only
 * when a stored form existed, followed by an update or a create, chosen by whether a list row with
 * the form's ID exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.BizLogic.Data.DataSource;
using Obtato.Seikyu.BizLogic.Data.DataSourceUtlities;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Unity;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    public class FormSaveTest
    {
        /// <summary>What the form editor's SaveForm queues below the view model, run in one transaction.</summary>
        private static void Save(FormBase form, IFormBaseUtility utility)
        {
            var save = new List<Action<IDaoFactory>>();
            // An existing form first keeps its stored version as history.
            var before = utility.GetForm(form.ID);
            save.Add(factory =>
            {
                if (before != null)
                {
                    utility.CreateFormHistory(before, factory);
                }
            });
            save.Add(factory =>
            {
                // AsEnumerable runs the ID check in memory over all list rows. On the first save
                // no row matches and CreateForm runs. On the second save UpdateForm runs.
                if (factory.GetDao<IFormInfoDao>().GetQuery().AsEnumerable().Any(x => x.ID == form.ID))
                {
                    utility.UpdateForm(form, factory);
                }
                else
                {
                    utility.CreateForm(form, factory);
                }
            });
            // The actions run in list order, so the history write always comes before the update
            // inside the same transaction.
            TestEnvironment.Container.Resolve<IDaoManager>().Transaction(factory => save.ForEach(action => action(factory)));
        }

        [Fact]
        public void SavingStoresTheFormWithItsItemsAndHistory()
        {
            TestEnvironment.NewDataFile();
            var utility = TestEnvironment.Container.Resolve<IFormBaseUtility>();
            var form = (FormQuoteDeliveryInvoice)FormType.Quote.CreateIForm(Guid.NewGuid());
            form.FormNo = 1;
            form.FormDate = new DateTime(2024, 5, 1);
            form.CustomerName = "山田商店";
            form.DateUpdated = new DateTime(2024, 5, 1, 10, 0, 0);
            form.Items.Add(new FormItem { ItemType = ItemType.Product, ProductName = "ボルト", Quantity = 10, Each = 30, Price = 300 });
            form.Total = 300;

            // The first save creates the form with one item and writes no history, because nothing
            // was stored yet.
            Save(form, utility);
            form.Items.Add(new FormItem { ItemType = ItemType.Product, ProductName = "ナット", Quantity = 10, Each = 20, Price = 200 });
            form.Total = 500;
            form.DateUpdated = new DateTime(2024, 5, 2, 9, 0, 0);
            // The second save adds an item, raises Total to 500 and moves DateUpdated later, so
            // history must hold the one-item version with the earlier stamp.
            Save(form, utility);

            var stored = (FormQuoteDeliveryInvoice)utility.GetForm(form.ID);
            Assert.Equal(new[] { "ボルト", "ナット" }, stored.Items.Select(x => x.ProductName).ToArray());
            Assert.Equal(500m, TestEnvironment.Container.Resolve<IDaoManager>().GetDao<IFormInfoDao>().GetQuery().Single(x => x.ID == form.ID).Total);

            var history = TestEnvironment.Container.Resolve<IDaoManager>().GetDao<IFormHistoryInfoDao>().GetQuery().Where(x => x.FormID == form.ID).ToList();
            // Exactly one history row exists, since the first save had nothing to keep.
            var row = Assert.Single(history);
            var previous = (FormQuoteDeliveryInvoice)utility.GetFormHistory(row.ID);
            Assert.Equal(new[] { "ボルト" }, previous.Items.Select(x => x.ProductName).ToArray());
            // The history row tells the saved version apart: what the history dialog shows, and when that version was saved.
            Assert.Equal(new object[] { "山田商店", new DateTime(2024, 5, 1), FormType.Quote, 1, 300m, new DateTime(2024, 5, 1, 10, 0, 0) },
                new object[] { row.CustomerName, row.FormDate, row.FormType, row.FormNo, row.Total, row.DateUpdated });
        }
    }
}
