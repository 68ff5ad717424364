/*
 * Checks the amounts of each invoice line type as the app's own summary factory computes them,
 * inside the shared in-process app. Each row gives a type, quantity, unit price and tax rate,
 * followed by the expected excluding-tax total and tax.
 */
using System;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Toolkit.Ioc;
using Velvivio.ViewModel.Invoice.Factory;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// The line amounts an invoice's totals and its "total cannot be negative" check add up, as the
    /// app's own factory builds the lines.
    /// </summary>
    [Collection(InProcessApp.Name)]
    public class DocumentRuleTests
    {
        /// <summary>
        /// In every row, tax is the excluding-tax total times the rate over 100, so 190 at 10 gives
        /// 19. Labour turns 90 and 40 into 90/60 × 40 = 60. A travel package ignores its quantity,
        /// a discount turns negative, and a comment counts as zero.
        /// </summary>
        [Theory]
        [InlineData(InvoiceItemTypeEnum.LaborPrice, 90f, 40f, 20f, 60f, 12f)]
        [InlineData(InvoiceItemTypeEnum.Part, 2f, 12.5f, 20f, 25f, 5f)]
        [InlineData(InvoiceItemTypeEnum.ServiceDelivery, 2f, 95f, 10f, 190f, 19f)]
        [InlineData(InvoiceItemTypeEnum.TravelPackage, 3f, 25f, 10f, 25f, 2.5f)]
        [InlineData(InvoiceItemTypeEnum.Discount, 1f, 20f, 10f, -20f, -2f)]
        [InlineData(InvoiceItemTypeEnum.Comment, 1f, 20f, 10f, 0f, 0f)]
        public void LineAmountsFollowTheItemType(InvoiceItemTypeEnum type, float quantity, float unitPrice, float taxRate, float excludingTax, float tax)
        {
            // The Resolver needs the app running; after the first call in a run, Start only
            // returns the server that is already started.
            TestApp.Start();
            var item = new InvoiceItem(Guid.NewGuid(), Guid.NewGuid(), 1, new InvoiceItemType(type, null), "ligne", quantity, unitPrice, taxRate, null, null, null);

            var line = Resolver.Resolve<IInvoiceItemSummaryViewModelFactory>().CreateViewModel(item, null, false, false);

            Assert.Equal(excludingTax, line.TotalPriceExcludingTax, 3);
            Assert.Equal(tax, line.TotalTax, 3);
        }
    }
}
