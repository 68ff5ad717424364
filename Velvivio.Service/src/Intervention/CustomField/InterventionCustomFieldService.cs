/*
 * Keeps the custom fields of each intervention as one cached record, with all of that
 * intervention's fields serialized together as a JSON array. Reads deserialize the whole array
 * through BuildCustomFields. Update first sends the single field to the server. After success it
 * loads the cached list, replaces the entry with the same InternalName, and writes the
 * re-serialized list back as a new record. UpdateCache stores a server-supplied record directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Intervention.CustomField;
using Velvivio.DataSource.Intervention.CustomField;
using Velvivio.Model.Intervention.CustomField;
using Velvivio.Model.Intervention.CustomField.Json;
using Velvivio.Model.Intervention.Raw;
using Velvivio.Service.Settings;
using Newtonsoft.Json;

namespace Velvivio.Service.Intervention.CustomField
{
    public class InterventionCustomFieldService : IInterventionCustomFieldService
    {
        private readonly IInterventionCustomFieldRequest _customFieldRequest;
        private readonly IInterventionCustomFieldCache _customFieldCache;
        private readonly ISettingsService _settingsService;

        public InterventionCustomFieldService(IInterventionCustomFieldRequest customFieldRequest,
                                              IInterventionCustomFieldCache customFieldCache,
                                              ISettingsService settingsService)
        {
            _customFieldRequest = customFieldRequest;
            _customFieldCache = customFieldCache;
            _settingsService = settingsService;
        }

        public async Task<IList<IInterventionCustomField>> GetByInterventionId(Guid interventionId)
        {
            // The cache is keyed by intervention id and yields that intervention's full field list
            // in one lookup.
            var cache = await _customFieldCache.Find(interventionId, BuildCustomFields).ConfigureAwait(false);
            return cache;
        }

        public async Task<bool> Update(IInterventionCustomField customField)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);
            var updateResult = await _customFieldRequest.Update(serverUri, customField);
            // A refused server update returns false before the cached list is read or rewritten.
            if (!updateResult)
            {
                return false;
            }

            var all = await _customFieldCache.Find(customField.InterventionId, BuildCustomFields).ConfigureAwait(false);
            // Example: cached fields [A, B], updating B with value "x" gives [A, B(x)]. Updating B
            // with an empty value gives [A], so clearing a value removes the field from the cache.
            // The updated field always moves to the end of the list.
            var customFields = all.Where(f => f.InternalName != customField.InternalName).ToList();
            if (!string.IsNullOrEmpty(customField.Value))
            {
                customFields.Add(customField);
            }

            // The record is rebuilt in full, so Insert receives every field of the intervention,
            // not only the changed one.
            var raw = new InterventionCustomFieldsRaw
            {
                InterventionId = customField.InterventionId.ToString(),
                CustomFields = JsonConvert.SerializeObject(customFields.Select(f => f.ToJson()).ToList())
            };
            await _customFieldCache.Insert(raw).ConfigureAwait(false);

            return true;
        }

        public async Task UpdateCache(InterventionCustomFieldsRaw customFields)
        {
            await _customFieldCache.Insert(customFields).ConfigureAwait(false);
        }

        private IList<IInterventionCustomField> BuildCustomFields(InterventionCustomFieldsRaw customFieldsRaw)
        {
            // Guid.Parse throws a FormatException on a malformed intervention id.
            var interventionId = Guid.Parse(customFieldsRaw.InterventionId);

            // Each JSON entry is mapped with the same intervention id taken from the record, since
            // the entries themselves are converted through FromJson with that id supplied.
            var customFields = JsonConvert.DeserializeObject<List<InterventionCustomFieldJson>>(customFieldsRaw.CustomFields)
                                          .Select(f => InterventionCustomField.FromJson(interventionId, f)).ToList();

            return customFields;
        }
    }
}
