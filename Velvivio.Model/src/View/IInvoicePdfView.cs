/*
 * A PDF view for an invoice, set up from its id.
 */
using System;

namespace Velvivio.Model.View
{
    public interface IInvoicePdfView : IView
    {
        CustomInitialization Initialization(Guid invoiceId);
    }
}
