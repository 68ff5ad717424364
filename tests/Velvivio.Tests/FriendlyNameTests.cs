using System;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Resource;
using Velvivio.Toolkit.Attributes;
using Velvivio.Toolkit.Extensions;
using Xunit;

namespace Velvivio.Tests
{
    /// <summary>
    /// Pickers list enum values by the text their Localized key names in the resources, and map a
    /// picked text back to its value.
    /// </summary>
    public class FriendlyNameTests
    {
        private enum Clashing
        {
            [Localized("Part")] First,
            [Localized("Part")] Second,
        }

        private enum Plain
        {
            Unnamed,
        }

        [Fact]
        public void TextsComeFromTheResourcesAndMapBack()
        {
            Assert.Equal(AppResources.LaborPrice, InvoiceItemTypeEnum.LaborPrice.GetFriendlyName());
            Assert.Equal(InvoiceItemTypeEnum.LaborPrice, EnumExtension.AsMap<InvoiceItemTypeEnum>()[AppResources.LaborPrice]);
            Assert.False(EnumExtension.AsMap<InvoiceItemTypeEnum>(v => v == InvoiceItemTypeEnum.Unknown).ContainsKey(AppResources.Unknown));
            Assert.Equal("Unnamed", Plain.Unnamed.GetFriendlyName());
        }

        [Fact]
        public void TwoValuesWithOneTextAreRefused()
        {
            Assert.Throws<AggregateException>(() => EnumExtension.AsMap<Clashing>());
        }
    }
}
