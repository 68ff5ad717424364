/*
 * Invoice kinds, classic or proforma; Classic, not Unknown, is the default value.
 */
using System;
using Velvivio.Toolkit.Attributes;
using Newtonsoft.Json;

namespace Velvivio.Model.Invoice.Type
{
    public enum InvoiceTypeEnum
    {
        Classic,
        Proforma,

        Unknown
    }
}
