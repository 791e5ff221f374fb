/*
 * Checks that a CancelEdit arriving after EndEdit leaves the committed price in the grid item.
 */
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.List.ProductList;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    public class ProductUnitUpdateTest
    {
        [Fact]
        public void CancelAfterCommitKeepsTheEnteredPrices()
        {
            var product = new Product { EachWithoutTax = 100m, EachWithTax = 110m };
            var item = new ProductUnitUpdateReconfirmViewProductItem(product, 120m, 132m, 1);

            item.BeginEdit();
            item.AfterProductEachWithoutTax = 150m;
            item.EndEdit();
            // The grid may cancel a row that is no longer being edited.
            item.CancelEdit();

            // EndEdit committed 150, so the late cancel must not restore 120; the with-tax price
            // stays 132 because it was never edited.
            Assert.Equal(150m, item.AfterProductEachWithoutTax);
            Assert.Equal(132m, item.AfterProductEachWithTax);
        }
    }
}
