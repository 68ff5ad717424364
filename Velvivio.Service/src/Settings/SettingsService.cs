/*
 * Supplies app settings from two kinds of store. Plain key-value entries in an Akavache-backed
 * cache hold the server type, developer mode and synchronization state. Typed caches hold general
 * settings, planning settings and custom fields, and each is given a builder that turns raw
 * records into models. The server type falls back to Prod when the stored value is missing, cannot
 * be parsed, or the read throws. GetServerUri maps that type to a configured URL. The general and
 * planning getters return Left with a localized message when their cache yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache;
using Velvivio.DataSource.Cache.CustomField;
using Velvivio.DataSource.Cache.Settings;
using Velvivio.Model.CustomField;
using Velvivio.Model.CustomField.Assignment;
using Velvivio.Model.CustomField.FieldType;
using Velvivio.Model.CustomField.Raw;
using Velvivio.Model.Global;
using Velvivio.Model.Settings;
using Velvivio.Model.Settings.CurrencyType;
using Velvivio.Model.Settings.Raw;
using Velvivio.Model.Synchronization;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;
using Newtonsoft.Json;
using static MoreLinq.Extensions.DistinctByExtension;

namespace Velvivio.Service.Settings
{
    public class SettingsService : ISettingsService
    {
        private readonly IGeneralSettingsCache _generalSettingsCache;
        private readonly IPlanningSettingsCache _planningSettingsCache;
        private readonly ICustomFieldCache _customFieldCache;
        private readonly IAkavacheCache _akavacheCache;

        public SettingsService(IGeneralSettingsCache generalSettingsCache, IPlanningSettingsCache planningSettingsCache, ICustomFieldCache customFieldCache, IAkavacheCache akavacheCache)
        {
            _generalSettingsCache = generalSettingsCache;
            _planningSettingsCache = planningSettingsCache;
            _customFieldCache = customFieldCache;
            _akavacheCache = akavacheCache;
        }

        public async Task<ServerTypeEnum> GetServerType()
        {
            try
            {
                // The same key is written by SetServerType, so both must stay in step.
                string value = await _akavacheCache.GetString("SERVER_TYPE");

                if (value.IsNullOrEmpty())
                {
                    return ServerTypeEnum.Prod;
                }

                // This overload is case-sensitive, so "prod" fails and falls back to Prod. A
                // numeric string such as "7" parses even if no member has that value. The default
                // arm in GetServerUri then maps it to ProdUrl.
                if (Enum.TryParse(value, out ServerTypeEnum serverTypeEnum))
                {
                    return serverTypeEnum;
                }

                return ServerTypeEnum.Prod;
            }
            catch (Exception)
            {
                // Any exception from the cache read is treated as Prod.
                return ServerTypeEnum.Prod;
            }
        }
        
        public async Task<Uri> GetServerUri()
        {
            try
            {
                ServerTypeEnum serverType = await GetServerType();

                // For example, a stored "Preprod" gives PreprodUrl.
                return serverType switch
                {
                    ServerTypeEnum.Debug => Configuration.DebugUrl,
                    ServerTypeEnum.Preprod => Configuration.PreprodUrl,
                    ServerTypeEnum.Prod => Configuration.ProdUrl,
                    _ => Configuration.ProdUrl
                };
            }
            catch
            {
                return Configuration.ProdUrl;
            }
        }

        public async Task<bool> GetDeveloperMode()
        {
            try
            {
                string value = await _akavacheCache.GetString("DEVELOPER_MODE");

                // Only text that bool.TryParse reads as true enables the mode. SetDeveloperMode
                // writes bool.ToString(), which is "True" or "False", and both parse back.
                return !value.IsNullOrEmpty() && bool.TryParse(value, out var result) && result;
            }
            catch
            {
                return false;
            }
        }

        public async Task SetServerType(ServerTypeEnum serverType)
        {
            // The value is stored as the enum member name, which GetServerType parses back.
            await _akavacheCache.InsertString("SERVER_TYPE", serverType.ToString());
        }

        public async Task SetDeveloperMode(bool isEnableDeveloperMode)
        {
            await _akavacheCache.InsertString("DEVELOPER_MODE", isEnableDeveloperMode.ToString());
        }

        public async Task<IEither<string, IGeneralSettings>> GetGeneral()
        {
            IGeneralSettings generalSettings = await _generalSettingsCache.Get(BuildGeneralSettings);
            if (generalSettings == null)
            {
                return Either.Left<string, IGeneralSettings>(AppResources.UnableGetSettings);
            }

            return Either.Right<string, IGeneralSettings>(generalSettings);
        }
        public async Task<IEither<string, IPlanningSettings>> GetPlanning()
        {
            IPlanningSettings planningSettings = await _planningSettingsCache.Get(BuildPlanningSettings);
            if (planningSettings == null)
            {
                return Either.Left<string, IPlanningSettings>(AppResources.UnableGetSettings);
            }

            return Either.Right<string, IPlanningSettings>(planningSettings);
        }

        public async Task<IList<ICustomField>> GetCustomFields()
        {
            return await _customFieldCache.Select(BuildCustomField);
        }

        public async Task SetSynchronizationState(ISynchronizationState state)
        {
            // The cast requires the concrete SynchronizationState type; any other
            // ISynchronizationState implementation throws InvalidCastException.
            await _akavacheCache.InsertObject("SYNCHRONIZATION_STATE", (SynchronizationState)state);
        }

        public async Task<ISynchronizationState> GetSynchronizationState()
        {
            // Reads the entry back with the same concrete type it was stored as.
            return await _akavacheCache.GetObject<SynchronizationState>("SYNCHRONIZATION_STATE");
        }

        private static IGeneralSettings BuildGeneralSettings(GeneralSettingsDetailRaw settingsDetail)
        {
            CurrencyTypeEnum currency = CurrencyTypeHelper.ToEnum(settingsDetail.CurrencyType);
            Address address = new Address(settingsDetail.Address.TryTrim(), settingsDetail.Zipcode.TryTrim(), settingsDetail.City.TryTrim(), settingsDetail.CountryCode);
            // TaxRates holds a JSON array of numbers, which is read as floats before MoreLinq
            // DistinctBy and OrderBy run over it.
            List<float> vatList = MoreLinq.Extensions.DistinctByExtension.DistinctBy(JsonConvert.DeserializeObject<List<float>>(settingsDetail.TaxRates), FunctionHelper.Id).OrderBy(FunctionHelper.Id).ToList();
            return new GeneralSettings(settingsDetail.CompanyName.TryTrim(), address, settingsDetail.Phone.TryTrim(), settingsDetail.MobilePhone.TryTrim(), settingsDetail.Fax.TryTrim(),
                settingsDetail.Email.TryTrim(), settingsDetail.Website.TryTrim(), settingsDetail.DefaultCountryCode, currency, settingsDetail.TaxName.TryTrim(), vatList);
        }

        private static IPlanningSettings BuildPlanningSettings(PlanningSettingsDetailRaw settingsDetail)
        {
            // Raw planning values are passed through with no trimming or checks.
            return new PlanningSettings(settingsDetail.TimeSlotInMins, settingsDetail.StartHour, settingsDetail.EndHour, settingsDetail.DisplayWeekend, settingsDetail.PrefixInterventionDisplayId, settingsDetail.MinimumNumberInterventionDisplayId);
        }

        private ICustomField BuildCustomField(CustomFieldRaw customFieldRaw)
        {
            // Guid.Parse throws FormatException on a malformed Id.
            Guid id = Guid.Parse(customFieldRaw.Id);
            CustomFieldTypeEnum type = CustomFieldTypeHelper.ToEnum(customFieldRaw.FieldType);
            // The raw field type and assignment strings are mapped to enums by their helper
            // classes before the model is built.
            CustomFieldAssignmentEnum assignment = CustomFieldAssignmentHelper.ToEnum(customFieldRaw.Assignment);
            return new global::Velvivio.Model.CustomField.CustomField(
                id,
                customFieldRaw.InternalName,
                customFieldRaw.Name,
                type,
                assignment,
                customFieldRaw.IsHighlighted,
                customFieldRaw.IsDisplayedOnMobile,
                customFieldRaw.MaximumLength);
        }
    }
}
