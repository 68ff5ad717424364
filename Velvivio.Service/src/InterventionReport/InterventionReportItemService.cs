/*
 * Manages the line items of an intervention report: reads come from a local cache, while every
 * write goes first to the server at the URI read from settings and reaches the cache only when the
 * server call returns true. The AddDefault methods build labor price, travel package and service
 * delivery items from appointments grouped by repairman and send each one through New, one at a
 * time. Each new line number is the cached item count for the report plus one. This works only
 * because items are added one after another and each successful New is cached before the next
 * count is taken. Cached raw rows are turned back into model items by BuildInterventionReportItem,
 * which parses the stored identifiers and deserializes the JSON user summaries.
 */
using Velvivio.DataSource.Cache.InterventionReport;
using Velvivio.DataSource.InterventionReport;
using Velvivio.Model.Appointment;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.InterventionReport.Item;
using Velvivio.Model.InterventionReport.Item.Raw;
using Velvivio.Model.InterventionReport.ItemType;
using Velvivio.Model.InterventionReport.ItemType.Json;
using Velvivio.Model.LaborPrice;
using Velvivio.Model.ServiceDelivery;
using Velvivio.Model.Travel;
using Velvivio.Model.User;
using Velvivio.Model.UserSummary;
using Velvivio.Model.UserSummary.Raw;
using Velvivio.Model.Validator;
using Velvivio.Model.Validator.Raw;
using Velvivio.Service.LaborPrice;
using Velvivio.Service.ServiceDelivery;
using Velvivio.Service.Settings;
using Velvivio.Service.Travel;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Resource;
using Newtonsoft.Json;
using MoreLinq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static System.DateTime;

namespace Velvivio.Service.InterventionReport
{
    /// <summary>
    /// Keeps no item data of its own; all state lives in the injected cache and on the server.
    /// </summary>
    public class InterventionReportItemService : IInterventionReportItemService
    {
        /// <summary>
        /// Backs every read, and is written only after the matching server request has returned
        /// true.
        /// </summary>
        private readonly IInterventionReportItemCache _interventionReportItemCache;
        /// <summary>
        /// Server requests; each write method passes it a server URI freshly read from settings.
        /// </summary>
        private readonly IInterventionReportItemRequest _interventionReportItemRequest;
        private readonly ISettingsService _settingsService;
        private readonly ILaborPriceService _laborPriceService;
        private readonly IServiceDeliveryService _serviceDeliveryService;
        private readonly ITravelPackageService _travelPackageService;

        public InterventionReportItemService(
            IInterventionReportItemCache interventionReportItemCache,
            IInterventionReportItemRequest interventionReportItemRequest,
            ISettingsService settingsService,
            ILaborPriceService laborPriceService,
            IServiceDeliveryService serviceDeliveryService,
            ITravelPackageService travelPackageService)
        {
            _interventionReportItemRequest = interventionReportItemRequest;
            _interventionReportItemCache = interventionReportItemCache;
            _settingsService = settingsService;
            _laborPriceService = laborPriceService;
            _serviceDeliveryService = serviceDeliveryService;
            _travelPackageService = travelPackageService;
        }

        /// <summary>
        /// Returns the report's cached items sorted by LineNumber, each built by
        /// BuildInterventionReportItem; nothing is fetched from the server here.
        /// </summary>
        public async Task<IList<IInterventionReportItem>> Get(Guid interventionReportId)
        {
            // Raw rows store the report id as a string, so the Guid is converted once and compared
            // as text inside the predicate.
            var sInterventionReportId = interventionReportId.ToString();

            return await _interventionReportItemCache.Select(
                predicateExpr: e => e.InterventionReportId == sInterventionReportId,
                orderExpr: x => x.LineNumber,
                builder: BuildInterventionReportItem)
                    .ConfigureAwait(continueOnCapturedContext: false);
        }

        public async Task<IEither<String, IInterventionReportItem>> GetItem(Guid interventionReportItemId)
        {
            var interventionReportItem = await _interventionReportItemCache.Get(
                id: interventionReportItemId,
                builder: BuildInterventionReportItem).ConfigureAwait(continueOnCapturedContext: false);

            // A missing item is reported as a Left with a localized message instead of throwing.
            if (interventionReportItem == null)
            {
                return Either.Left<String, IInterventionReportItem>(value: AppResources.UnableGetInterventionReportItem);
            }

            return Either.Right<String, IInterventionReportItem>(value: interventionReportItem);
        }

        public async Task<bool> New(IInterventionReportItem item)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(continueOnCapturedContext: false);
            var result = await _interventionReportItemRequest.New(serverUri, item: item).ConfigureAwait(continueOnCapturedContext: false);

            // A failed request leaves the cache untouched, so local reads never show an item the
            // server refused.
            if (result)
            {
                await _interventionReportItemCache.Insert(interventionReportItem: item.ToRaw());
            }

            return result;
        }

        public async Task<bool> Update(IInterventionReportItem item)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(continueOnCapturedContext: false);
            var result = await _interventionReportItemRequest.Update(serverUri, item: item).ConfigureAwait(continueOnCapturedContext: false);

            // On success, the updated item is written through the same cache Insert call that New
            // uses.
            if (result)
            {
                await _interventionReportItemCache.Insert(interventionReportItem: item.ToRaw()).ConfigureAwait(continueOnCapturedContext: false);
            }

            return result;
        }

        /// <summary>
        /// Sends the whole list to the server; on success every item is inserted into the cache
        /// again, so Get then sorts by whatever LineNumber each item carries.
        /// </summary>
        public async Task<bool> Reorder(Guid interventionReportId, IList<IInterventionReportItem> items)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(continueOnCapturedContext: false);
            var result = await _interventionReportItemRequest.Reorder(serverUri, interventionReportId, items).ConfigureAwait(continueOnCapturedContext: false);

            if (result)
            {
                await _interventionReportItemCache.Insert(interventionReportItems: items.Select(i => i.ToRaw())).ConfigureAwait(continueOnCapturedContext: false);
            }

            return result;
        }

        public async Task<bool> Validate(Guid interventionReportId, IList<IInterventionReportItem> items, IValidatorSummary validator)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(continueOnCapturedContext: false);
            var result = await _interventionReportItemRequest.Validate(serverUri, interventionReportId, items, validator).ConfigureAwait(continueOnCapturedContext: false);

            // As in Reorder, all items are written back to the cache only after the server accepts
            // the validation.
            if (result)
            {
                await _interventionReportItemCache.Insert(interventionReportItems: items.Select(i => i.ToRaw())).ConfigureAwait(continueOnCapturedContext: false);
            }

            return result;
        }

        public async Task<bool> Delete(IInterventionReportItem item)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(continueOnCapturedContext: false);
            var result = await _interventionReportItemRequest.Delete(serverUri, item: item).ConfigureAwait(continueOnCapturedContext: false);

            // The item is removed from the cache by Id only, and only after the server confirms
            // the delete.
            if (result)
            {
                await _interventionReportItemCache.Remove(item.Id);
            }

            return result;
        }

        /// <summary>
        /// Adds one labor price item per repairman group, with the summed elapsed time of that
        /// repairman's appointments as its quantity; returns false if any item fails to save.
        /// </summary>
        public async Task<bool> AddDefaultLaborPriceItems(
            Guid interventionReportId,
            IList<IUser> users,
            IEnumerable<IGrouping<Guid, IAppointment>> appointmentsByRepairmen,
            IIntervention intervention,
            IInterventionType interventionType,
            IUserSummary currentUser)
        {
            // if type is NotCalculated, not add labor price
            if (interventionType != null && interventionType.CalculatingTimeSpentType == CalculatingTimeSpentTypeEnum.NotCalculated)
            {
                // Skipping the labor price items counts as success.
                return true;
            }

            var laborPrices = await _laborPriceService.GetAll().ConfigureAwait(continueOnCapturedContext: false);
            // May be null when no labor price is flagged as default; AddDefaultLaborPriceItem then
            // builds an item with no associated labor price.
            var defaultLaborPrice = laborPrices.FirstOrDefault(lb => lb.IsDefault);

            // The non-short-circuit & keeps awaiting later items after a failure, so every group
            // is still attempted while the result stays false.
            var isAllSuccessfull = true;

            foreach (var appointments in appointmentsByRepairmen)
            {
                // If no user matches the group key, user is null: the item then gets null creator
                // and validator and falls back to the default labor price.
                var user = users.FirstOrDefault(u => u.Id == appointments.Key);

                var laborPrice = GetLaborPriceByRepairman(laborPrices, defaultLaborPrice, user);

                var technician = user == null ? null : new UserSummary(user);
                // The validator summary is stamped with the current local time, at the moment the
                // items are generated.
                var validator = user == null ? null : new ValidatorSummary(Now, user);

                // Holds one value per appointment; their sum becomes the item quantity.
                var elapsedTime = new List<float>();

                // With a null intervention type, the raw elapsed time is used. With a type that is
                // neither Real nor Custom, nothing is added, and the later empty
                // check then skips this technician.
                appointments.ForEach(a => 
                {
                    if (interventionType == null)
                    {
                        elapsedTime.Add(a.ElapsedTime);
                        return;
                    }

                    switch (interventionType.CalculatingTimeSpentType)
                    {
                        case CalculatingTimeSpentTypeEnum.Real:
                            elapsedTime.Add(a.ElapsedTime);
                            break;
                        case CalculatingTimeSpentTypeEnum.Custom:
                            // In Custom mode each appointment is rounded separately, and only
                            // then summed, so the result can differ from rounding the total once.
                            var roundedUnitType = interventionType.RoundedUnitType.ToMin();
                            var roundedUnitTypeOffered = interventionType.RoundedUnitTypeOffered.ToMin();
                            // A null MinimumTimeSpent is passed to the rounding as 0.
                            var minimumTimeSpent = interventionType.MinimumTimeSpent ?? 0;
                            elapsedTime.Add(a.ElapsedTime.RoundTimeSpent(
                                roundedValue: roundedUnitType,
                                roundedValueOffered: roundedUnitTypeOffered,
                                minimumTimeSpent: minimumTimeSpent));
                            break;                        
                    }
                });

                // if no data received
                if (!elapsedTime.Any())
                {
                    // Skipping a technician leaves isAllSuccessfull unchanged.
                    continue;
                }

                // Add Labor Price items
                isAllSuccessfull = isAllSuccessfull & await AddDefaultLaborPriceItem(
                    interventionReportId: interventionReportId,
                    defaultLaborPrice: laborPrice,
                    elapsedTime: elapsedTime.Sum(),
                    creator: technician,
                    modifier: currentUser,
                    validator: validator).ConfigureAwait(continueOnCapturedContext: false);
            }

            return isAllSuccessfull;
        }

        /// <summary>
        /// Adds one travel package item per repairman group, with the number of that repairman's
        /// appointments as its quantity; for example, three appointments give quantity 3.
        /// </summary>
        public async Task<bool> AddDefaultTravelPackageItems(
            Guid interventionReportId,
            IList<IUser> users,
            IEnumerable<IGrouping<Guid, IAppointment>> appointmentsByRepairmen,
            IIntervention intervention,
            IInterventionType interventionType,
            IUserSummary currentUser)
        {
            // The intervention type can opt out, and opting out counts as success.
            if (interventionType != null && interventionType.NotAddTravelPackage)
            {
                return true;
            }

            // One package is chosen from the intervention's contact and shared by all groups, so
            // intervention must not be null here.
            var defaultTravelPackage = await _travelPackageService.GetByDistance(intervention.Contact).ConfigureAwait(continueOnCapturedContext: false);

            // If no package is found, no items are added and the method still returns true.
            if (defaultTravelPackage.IsLeft)
            {
                return true;
            }

            var isAllSuccessfull = true;

            foreach (var appointments in appointmentsByRepairmen)
            {
                var repairman = users.FirstOrDefault(u => u.Id == appointments.Key);

                var creator = repairman == null ? null : new UserSummary(repairman);
                var validator = repairman == null ? null : new ValidatorSummary(Now, repairman);

                // The & operator is used as in AddDefaultLaborPriceItems, so every group is
                // attempted even after a failure.
                isAllSuccessfull = isAllSuccessfull & await AddDefaultTravelPackageItem(
                    interventionReportId: interventionReportId,
                    travelPackage: defaultTravelPackage.R!,
                    quantity: appointments.Count(),
                    creator: creator,
                    modifier: currentUser!,
                    validator: validator).ConfigureAwait(continueOnCapturedContext: false);
            }

            return isAllSuccessfull;
        }

        public async Task<bool> AddDefaultServiceDeliveryItem(
            Guid interventionReportId,
            IIntervention intervention,
            IUserSummary currentUser,
            IValidatorSummary validator)
        {
            // Without a linked service delivery, there is nothing to add, and this counts as
            // success.
            if (intervention.ServiceDeliveryId == null)
            {
                return true;
            }

            // check if service delivery is valid to prevent server insert error
            var serviceDelivery = await _serviceDeliveryService.Get(intervention.ServiceDeliveryId.Value)
                .ConfigureAwait(continueOnCapturedContext: false);

            // Unlike a missing travel package, a failed lookup here is reported as false, and no
            // item is sent.
            if (serviceDelivery.IsLeft)
            {
                return false;
            }

            // Get items to get next line number
            var items = await Get(interventionReportId).ConfigureAwait(continueOnCapturedContext: false);
            // For example, a report with 4 cached items gets line number 5.
            var nextLineNumber = items.Count + 1;

            var itemType = new InterventionReportItemType(
                itemType: InterventionReportItemTypeEnum.ServiceDelivery,
                itemTypeAssocId: serviceDelivery.R.ServiceDeliveryId);

            // Quantity is always 1, and the current user is recorded as both creator and modifier.
            var item = new InterventionReportItem(
                id: Guid.NewGuid(),
                interventionReportId: interventionReportId,
                lineNumber: nextLineNumber,
                date: Today,
                type: itemType,
                designation: serviceDelivery.R.Description,
                quantity: 1,
                creator: currentUser,
                modifier: currentUser,
                validator: validator);

            return await New(item).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Chooses the labor price for one repairman: the default when the repairman is unknown,
        /// otherwise the repairman's own lookup, which is given the full list and the default.
        /// </summary>
        private ILaborPrice GetLaborPriceByRepairman(
            IEnumerable<ILaborPrice> laborPrices,
            ILaborPrice defaultLaborPrice,
            IUser repairman)
        {
            if (repairman == null)
            {
                return defaultLaborPrice;
            }

            return repairman.GetDefaultLaborPrice(laborPrices, defaultLaborPrice);
        }

        /// <summary>
        /// Re-reads the cache on each call to get the next line number, which depends on New having
        /// cached the previous item before returning.
        /// </summary>
        private async Task<bool> AddDefaultLaborPriceItem(
            Guid interventionReportId,
            ILaborPrice defaultLaborPrice,
            float elapsedTime,
            IUserSummary creator,
            IUserSummary modifier,
            IValidatorSummary validator)
        {
            // Get items to get next line number
            var items = await Get(interventionReportId).ConfigureAwait(continueOnCapturedContext: false);
            var nextLineNumber = items.Count + 1;

            IInterventionReportItem interventionReportItem;

            // With no labor price at all, the item has no associated id, and its designation comes
            // from the localized per-hour label.
            if (defaultLaborPrice == null)
            {
                var itemType = new InterventionReportItemType(
                    itemType: InterventionReportItemTypeEnum.LaborPrice,
                    itemTypeAssocId: null);

                interventionReportItem = new InterventionReportItem(
                    id: Guid.NewGuid(),
                    interventionReportId: interventionReportId,
                    lineNumber: nextLineNumber,
                    date: Today,
                    type: itemType,
                    designation: AppResources.LaborPriceInHour,
                    quantity: elapsedTime,
                    creator: creator,
                    modifier: modifier,
                    validator: validator);
            }
            else
            {
                // The item links to the chosen labor price and takes its description as the
                // designation.
                var itemType = new InterventionReportItemType(
                    itemType: InterventionReportItemTypeEnum.LaborPrice,
                    itemTypeAssocId: defaultLaborPrice.LaborPriceId);

                interventionReportItem = new InterventionReportItem(
                    id: Guid.NewGuid(),
                    interventionReportId: interventionReportId,
                    lineNumber: nextLineNumber,
                    date: Today,
                    type: itemType,
                    designation: defaultLaborPrice.Description,
                    quantity: elapsedTime,
                    creator: creator,
                    modifier: modifier,
                    validator: validator);
            }

            return await New(item: interventionReportItem).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Builds one travel package line linked to the package, with the package description as
        /// its designation and the caller's count as its quantity.
        /// </summary>
        private async Task<bool> AddDefaultTravelPackageItem(
            Guid interventionReportId,
            ITravelPackage travelPackage,
            int quantity,
            IUserSummary creator,
            IUserSummary modifier,
            IValidatorSummary validator)
        {
            // Get items to get next line number
            var items = await Get(interventionReportId).ConfigureAwait(continueOnCapturedContext: false);
            // Same numbering as in AddDefaultLaborPriceItem: cached count plus one, so calls must
            // not overlap.
            var nextLineNumber = items.Count + 1;

            var itemType = new InterventionReportItemType(
                itemType: InterventionReportItemTypeEnum.TravelPackage,
                itemTypeAssocId: travelPackage.TravelPackageId);

            var interventionReportItem = new InterventionReportItem(
                id: Guid.NewGuid(),
                interventionReportId: interventionReportId,
                lineNumber: nextLineNumber,
                date: Today,
                type: itemType,
                designation: travelPackage.Description,
                quantity: quantity,
                creator: creator,
                modifier: modifier,
                validator: validator);

            return await New(item: interventionReportItem).ConfigureAwait(continueOnCapturedContext: false);
        }

        /// <summary>
        /// Converts a cached raw row into a model item; Guid.Parse throws if a stored id is
        /// malformed.
        /// </summary>
        private IInterventionReportItem BuildInterventionReportItem(
            InterventionReportItemRaw interventionReportItem)
        {
            var id = Guid.Parse(interventionReportItem.Id);
            // An empty or missing associated id becomes null instead of being parsed.
            var interventionReportItemTypeAssocId = !interventionReportItem.ItemTypeAssocId.IsNullOrEmpty() ? (Guid?)Guid.Parse(interventionReportItem.ItemTypeAssocId) : null;
            var date = interventionReportItem.Date.DateTime;
            var itemTypeEnum = InterventionReportItemTypeHelper.ToEnum(interventionReportItem.ItemType);
            var interventionReportId = Guid.Parse(interventionReportItem.InterventionReportId);
            var interventionReportItemType = new InterventionReportItemType(itemTypeEnum, interventionReportItemTypeAssocId);

            // Creator, modifier and validator are stored as JSON text; a null or empty string
            // leaves the matching summary null.
            IUserSummary creator = null;
            if (!string.IsNullOrEmpty(interventionReportItem.Creator))
            {
                creator = new UserSummary(user: JsonConvert.DeserializeObject<UserSummaryRaw>(value: interventionReportItem.Creator));
            }

            IUserSummary modifier = null;
            if (!string.IsNullOrEmpty(interventionReportItem.Modifier))
            {
                modifier = new UserSummary(user: JsonConvert.DeserializeObject<UserSummaryRaw>(value: interventionReportItem.Modifier));
            }

            IValidatorSummary validator = null;
            if (!string.IsNullOrEmpty(interventionReportItem.Validator))
            {
                // The validator summary is deserialized into its own raw type, which differs from
                // the user summary type used above.
                validator = new ValidatorSummary(validator: JsonConvert.DeserializeObject<ValidatorSummaryRaw>(value: interventionReportItem.Validator));
            }

            // The designation passes through TryTrim; all other fields are copied or taken from
            // the values parsed above.
            return new InterventionReportItem(
                id: id,
                interventionReportId: interventionReportId,
                lineNumber: interventionReportItem.LineNumber,
                date: date,
                type: interventionReportItemType,
                designation: interventionReportItem.Designation.TryTrim(),
                quantity: interventionReportItem.Quantity,
                creator: creator,
                modifier: modifier,
                validator: validator);
        }
    }
}
