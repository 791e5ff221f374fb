/*
 * Checks that when the save handler throws, the detail view model's Save reports failure and
 * leaves the stored customer with its earlier name.
 */
using System;
using Obtato.Seikyu.Model;
using Obtato.Seikyu.Presentation.List.CustomerList;
using Unity;
using Xunit;

namespace Obtato.Seikyu.Tests
{
    public class CustomerDetailTest
    {
        [Fact]
        public void FailedSaveRestoresTheStoredCustomer()
        {
            var customer = new Customer { CustomerName = "before" };
            var logger = TestEnvironment.Container.Resolve<Slf.ILogger>();
            var detail = new CustomerDetailViewModel(customer, true) { Logger = logger };
            // The customer list's save handler throws when the data file can't be written.
            detail.SaveEvent += (sender, e) => { throw new InvalidOperationException(); };
            detail.CustomerName = "after";

            // Save must catch the handler's exception and return false; an escaping exception
            // would fail this test.
            Assert.False(detail.Save());
            Assert.Equal("before", customer.CustomerName);
        }
    }
}
