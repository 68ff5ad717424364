/*
 * Serves the list of intervention types from the cache. Each raw row is turned into a model by
 * parsing its id, mapping stored codes to enums through the helper classes, and decoding the VAT
 * list from JSON. The result is filtered of nulls and sorted by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.InterventionType;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Model.Intervention.Type;
using Velvivio.Toolkit.Extensions;
using Newtonsoft.Json;

namespace Velvivio.Service.InterventionType
{
    public class InterventionTypeService : IInterventionTypeService
    {
        private readonly IInterventionTypeCache _interventionTypeCache;

        public InterventionTypeService(IInterventionTypeCache interventionTypeCache)
        {
            _interventionTypeCache = interventionTypeCache;
        }

        public async Task<IList<IInterventionType>> Get()
        {
            var interventionTypes = await _interventionTypeCache.Select(BuildInterventionType).ConfigureAwait(false);
            // Nulls are dropped before sorting, so OrderBy never reads Name on a null item. The
            // default string comparer places null names first.
            return interventionTypes.Where(x => x != null).OrderBy(x => x.Name).ToList();
        }

        private IInterventionType BuildInterventionType(InterventionTypeRaw interventionType)
        {
            // Guid.Parse throws a FormatException on a malformed id.
            var id = Guid.Parse(interventionType.Id);
            var category = InterventionTypeCategoryHelper.ToEnum(interventionType.Category);
            var calculatingTimeSpentType = CalculatingTimeSpentTypeHelper.ToEnum(interventionType.CalculatingTimeSpentType);
            var roundedUnitType = RoundedUnitTypeHelper.ToEnum(interventionType.RoundedUnitType);
            // The offered rounded unit uses the same helper as the regular rounded unit, so both
            // map to the same enum.
            var roundedUnitTypeOffered = RoundedUnitTypeHelper.ToEnum(interventionType.RoundedUnitTypeOffered);
            var vatRateType = VatRateTypeHelper.ToEnum(interventionType.VatRateType);

            // VAT is stored as a JSON array of floats, for example "[5.5,20]" becomes [5.5f, 20f].
            // A null or empty string gives a null list rather than an empty one.
            var vat = string.IsNullOrEmpty(interventionType.Vat) ? null : JsonConvert.DeserializeObject<List<float>>(interventionType.Vat);

            // Name is trimmed with TryTrim. Color and the boolean and time settings are copied
            // from the raw row unchanged.
            return new InterventionTypeModel(id, interventionType.Name.TryTrim(), interventionType.Color, category, interventionType.IsDefault, interventionType.NotAddTravelPackage, calculatingTimeSpentType, roundedUnitType,
                                             interventionType.MinimumTimeSpent, roundedUnitTypeOffered, vatRateType, vat, interventionType.IsSmsNotificationEnabled, interventionType.IsSynchronizationEnabled);
        }
    }
}
