/*
 * Two enums, rounded time units and VAT-rate modes; Unknown is last in each, so a
 * default-initialized value is the first member, not Unknown.
 */
using System;
using Velvivio.Toolkit.Attributes;
using Newtonsoft.Json;

namespace Velvivio.Model.Intervention.Type
{
    public enum RoundedUnitTypeEnum
    {
        QuarterHour,
        HalfHour,
        Hour,

        Unknown
    }

    public enum VatRateTypeEnum
    {
        Default,
        SingleRate,
        MultipleRate,

        Unknown
    }
}
