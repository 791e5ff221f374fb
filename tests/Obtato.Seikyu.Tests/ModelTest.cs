/*
 * Checks model logic that needs no data file: consumption tax per rate and counting mode, the
 * NumberHelper rounding modes, frecency scores and automatic ratings, the default menu layout,
 * form creation per form type, and DeepCopy. The tax tests map three rate IDs through Rate and
 * share an item list that mixes a product at each rate with a 摘要 row, which the expected totals
 * leave out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Model.Helpers;
using Obtato.Seikyu.Model.Logic;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    public class ModelTest
    {
        /// <summary>
        /// New random IDs on each run. Only their identity matters, because Rate compares against
        /// them.
        /// </summary>
        private static readonly Guid Standard = Guid.NewGuid();
        private static readonly Guid Reduced = Guid.NewGuid();
        private static readonly Guid Exempt = Guid.NewGuid();

        /// <summary>
        /// Maps a rate ID to its percentage: 10 for Standard, 8 for Reduced, and 0 for Exempt or
        /// any other ID.
        /// </summary>
        private static decimal Rate(Guid id)
        {
            return id == Standard ? 10m : id == Reduced ? 8m : 0m;
        }

        /// <summary>
        /// Returns a fresh list on each call, so the case that appends tax rows does not change the
        /// input of the others.
        /// </summary>
        private static List<FormItem> Items()
        {
            return new List<FormItem>
            {
                new FormItem { ItemType = ItemType.Product, Price = 1005, TaxRateTypeID = Standard },
                new FormItem { ItemType = ItemType.Product, Price = 1001, TaxRateTypeID = Reduced },
                new FormItem { ItemType = ItemType.Product, Price = 500, TaxRateTypeID = Exempt },
                new FormItem { ItemType = ItemType.摘要, Price = 999, TaxRateTypeID = Standard },
            };
        }

        [Fact]
        public void ConsumptionTaxIsRoundedPerRateAsTheFormSays()
        {
            // Excluded per form: 1005 x 10% = 100.5 and 1001 x 8% = 80.08, each rate rounded on its own.
            Assert.Equal(180m, IFormBillingHelper.CalcConsumptionTax(Items(), FractionHandling.Truncate, TaxCounting.TaxExcluded, Rate, Exempt));
            Assert.Equal(182m, IFormBillingHelper.CalcConsumptionTax(Items(), FractionHandling.Ceiling, TaxCounting.TaxExcluded, Rate, Exempt));
            // Round takes 100.5 up to 101 and 80.08 down to 80, giving 181. Rounding half to even
            // would have given 180.
            Assert.Equal(181m, IFormBillingHelper.CalcConsumptionTax(Items(), FractionHandling.Round, TaxCounting.TaxExcluded, Rate, Exempt));

            // Included: 1005 - 1005 / 1.1 = 91.36 and 1001 - 1001 / 1.08 = 74.15.
            Assert.Equal(165m, IFormBillingHelper.CalcConsumptionTax(Items(), FractionHandling.Truncate, TaxCounting.TaxIncluded, Rate, Exempt));
            Assert.Equal(167m, IFormBillingHelper.CalcConsumptionTax(Items(), FractionHandling.Ceiling, TaxCounting.TaxIncluded, Rate, Exempt));

            // Excluded with the tax given per item in tax rows: the rows are the tax.
            var items = Items();
            // With BillTax rows present, the tax is their sum, 77 plus 3, giving 80 instead of the
            // 181 the same items give without them.
            items.Add(new FormItem { ItemType = ItemType.BillTax, Price = 77 });
            items.Add(new FormItem { ItemType = ItemType.BillTax, Price = 3 });
            Assert.Equal(80m, IFormBillingHelper.CalcConsumptionTax(items, FractionHandling.Round, TaxCounting.TaxExcluded, Rate, Exempt));

            // NotApplicable is not a counting mode this calculation accepts, so it is rejected
            // with ArgumentException.
            Assert.Throws<ArgumentException>(() => IFormBillingHelper.CalcConsumptionTax(Items(), FractionHandling.Round, TaxCounting.NotApplicable, Rate, Exempt));
        }

        [Fact]
        public void RoundKeepsTheSignAndTheDigits()
        {
            // Ceiling takes -2.4 to -3, away from zero rather than toward positive infinity.
            // Truncate takes -2.6 to -2, toward zero.
            Assert.Equal(-3m, NumberHelper.Round(FractionHandling.Ceiling, -2.4m));
            Assert.Equal(-2m, NumberHelper.Round(FractionHandling.Truncate, -2.6m));
            // 2.5 goes to 3, not to the even 2.
            Assert.Equal(3m, NumberHelper.Round(FractionHandling.Round, 2.5m));
            // The third argument is the number of decimal places: 1.231 raised to two places gives
            // 1.24.
            Assert.Equal(1.24m, NumberHelper.Round(FractionHandling.Ceiling, 1.231m, 2));
            // None carries no rounding rule and throws NotSupportedException.
            Assert.Throws<NotSupportedException>(() => NumberHelper.Round(FractionHandling.None, 1m));
        }

        [Fact]
        public void FrecencyRisesWithUseAndRating()
        {
            var customer = new Customer();
            var unused = FrecencyManager.GetFrecencyScore(customer);

            customer.UsedCount = 1;
            // A single use dated 40 days back must still raise the score above that of an unused
            // customer.
            customer.UsedDates.Add(DateTime.Now.AddDays(-40));
            var once = FrecencyManager.GetFrecencyScore(customer);

            customer.UsedCount = 2;
            customer.UsedDates.Add(DateTime.Now);
            var twice = FrecencyManager.GetFrecencyScore(customer);

            // Setting Rating alone must raise the score again.
            customer.Rating = 5;
            var rated = FrecencyManager.GetFrecencyScore(customer);

            Assert.True(unused < once && once < twice && twice < rated);

            // Automatic ratings follow use; a rating the user set stays.
            var often = new Customer { UsedCount = 10 };
            often.UsedDates.Add(DateTime.Now);
            var never = new Customer();
            var chosen = new Customer { Rating = 2, UserDefined = true };
            // Ratings are set across the whole group: the most-used customer gets 5, the unused
            // one 0, and the one with UserDefined keeps the 2 it was given.
            FrecencyManager.SetFrecencyWithRating(new[] { often, never, chosen });
            Assert.Equal(5, often.Rating);
            Assert.Equal(0, never.Rating);
            Assert.Equal(2, chosen.Rating);
            // Despite its fixed rating, the user-rated customer scores below the frequently used
            // one.
            Assert.True(often.FrecencyScore > chosen.FrecencyScore);
        }

        [Fact]
        public void DefaultMenuHoldsTheStandardCategories()
        {
            // A new UserSetting supplies the default menu without loading anything.
            var menu = new UserSetting().Menu;

            Assert.Equal(
                new[] { MenuCategoryType.NormalMenu, MenuCategoryType.ControlMenu, MenuCategoryType.DataManagementMenu, MenuCategoryType.SupportAndService },
                menu.MenuCategories.Select(x => x.CategoryType).ToArray());
            // The cast throws if the third category stops being the data management one.
            var dataManagement = (CommandMenuCategory)menu.MenuCategories[2];
            Assert.Contains(dataManagement.MenuItems, x => x.ItemType == MenuItemType.Backup);
            Assert.All(menu.MenuCategories.OfType<CommandMenuCategory>(), c => Assert.NotEmpty(c.MenuItems));
            // The fourth category is a FreeMenuCategory, so it falls outside the non-empty check,
            // which covers only command categories.
            Assert.IsType<FreeMenuCategory>(menu.MenuCategories[3]);
        }

        [Fact]
        public void CreateIFormGivesEachFormType()
        {
            var id = Guid.NewGuid();
            // Quote and DeliveryInvoice share the same class.
            Assert.IsType<FormQuoteDeliveryInvoice>(FormType.Quote.CreateIForm(id));
            Assert.IsType<FormQuoteDeliveryInvoice>(FormType.DeliveryInvoice.CreateIForm(id));
            Assert.IsType<FormDetailed>(FormType.Detailed.CreateIForm(id));
            Assert.IsType<FormRecipt>(FormType.Receipt.CreateIForm(id));
            var form = FormType.Detailed.CreateIForm(id);
            Assert.Equal(id, form.ID);
            Assert.Equal(FormType.Detailed, form.FormType);
            Assert.Throws<NotSupportedException>(() => FormType.None.CreateIForm(id));
        }

        [Fact]
        public void DeepCopySharesNothingWithItsSource()
        {
            var form = (FormQuoteDeliveryInvoice)FormType.Quote.CreateIForm(Guid.NewGuid());
            form.CustomerName = "得意先";
            form.Items.Add(new FormItem { ProductName = "商品", Price = 100 });

            // Changing the copy's first item and adding an item must leave the source's item name
            // and single-item list as they were, so items are copied, not shared.
            var copy = form.DeepCopy();
            copy.Items[0].ProductName = "別の商品";
            copy.Items.Add(new FormItem());

            Assert.NotSame(form, copy);
            Assert.Equal("得意先", copy.CustomerName);
            Assert.Equal("商品", form.Items[0].ProductName);
            Assert.Single(form.Items);
        }
    }
}
