/*
 * Manages invoice line items by pairing a server request layer with a local cache. Reads come from
 * the cache, and each write goes to the server first, touching the cache only when the server call
 * returns true. On top of that it generates default lines for an invoice: one labor line per
 * repairman from summed appointment times, one travel line per repairman counted by appointments,
 * and one service delivery line. Each of these takes the next line number from the cached item
 * count. VAT for generated lines is picked by GetVatByInterventionType, and cached raw rows are
 * turned back into items by BuildInvoiceItem.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Invoice;
using Velvivio.DataSource.Invoice;
using Velvivio.Model.Appointment;
using Velvivio.Model.Intervention;
using Velvivio.Model.Intervention.Type;
using Velvivio.Model.Invoice.Item;
using Velvivio.Model.Invoice.Item.Raw;
using Velvivio.Model.Invoice.ItemType;
using Velvivio.Model.LaborPrice;
using Velvivio.Model.Settings;
using Velvivio.Model.User;
using Velvivio.Model.Validator;
using Velvivio.Resource;
using Velvivio.Service.LaborPrice;
using Velvivio.Service.ServiceDelivery;
using Velvivio.Service.Settings;
using Velvivio.Service.Travel;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using Velvivio.Model.ServiceDelivery;
using Velvivio.Model.Travel;
using Velvivio.Model.UserSummary;
using Velvivio.Model.UserSummary.Raw;
using Velvivio.Model.Validator.Raw;
using MoreLinq;
using Newtonsoft.Json;

namespace Velvivio.Service.Invoice
{
    /// <summary>
    /// Every write method asks the settings service for the server URI on each call rather than
    /// holding it in a field.
    /// </summary>
    public class InvoiceItemService : IInvoiceItemService
    {
        /// <summary>
        /// Local store of raw item rows; Get and GetItem read only from here, and writes refresh it
        /// only after the server accepts them.
        /// </summary>
        private readonly IInvoiceItemCache _invoiceItemCache;
        /// <summary>
        /// Server side of each write; its boolean result decides whether the cache is updated.
        /// </summary>
        private readonly IInvoiceItemRequest _invoiceItemRequest;
        private readonly ISettingsService _settingsService;
        private readonly ILaborPriceService _laborPriceService;
        private readonly IServiceDeliveryService _serviceDeliveryService;
        private readonly ITravelPackageService _travelPackageService;
        
        public InvoiceItemService(IInvoiceItemCache invoiceItemCache, IInvoiceItemRequest invoiceItemRequest, ISettingsService settingsService, 
            ILaborPriceService laborPriceService, IServiceDeliveryService serviceDeliveryService, ITravelPackageService travelPackageService)
        {
            _invoiceItemCache = invoiceItemCache;
            _invoiceItemRequest = invoiceItemRequest;
            _settingsService = settingsService;
            _laborPriceService = laborPriceService;
            _serviceDeliveryService = serviceDeliveryService;
            _travelPackageService = travelPackageService;
        }

        /// <summary>
        /// Filters the cache by the invoice id's string form, hands LineNumber to the cache's
        /// Select as a key selector, and converts each matching raw row through BuildInvoiceItem.
        /// </summary>
        public async Task<IList<IInvoiceItem>> Get(Guid invoiceId)
        {
            // Raw rows hold InvoiceId as a string, so the match depends on the stored text having
            // the same format as Guid.ToString() produces.
            var sInvoiceId = invoiceId.ToString();

            return await _invoiceItemCache.Select(e => e.InvoiceId == sInvoiceId, x => x.LineNumber, BuildInvoiceItem).ConfigureAwait(false);
        }

        /// <summary>
        /// A cache miss arrives as null and is turned into a Left carrying only the localized
        /// message, so callers cannot tell why the item was missing.
        /// </summary>
        public async Task<IEither<string, IInvoiceItem>> GetItem(Guid invoiceItemId)
        {
            var item = await _invoiceItemCache.Get(invoiceItemId, BuildInvoiceItem).ConfigureAwait(false);
            if (item == null)
            { 
                return Either.Left<string, IInvoiceItem>(AppResources.UnableGetInvoiceItem);
            }
            return Either.Right<string, IInvoiceItem>(item);
        }

        /// <summary>
        /// Server first, cache second: when the server call returns false the item is not inserted
        /// into the cache here, and exceptions from either call propagate to the caller.
        /// </summary>
        public async Task<bool> New(IInvoiceItem item)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            var result = await _invoiceItemRequest.New(serverUri, item).ConfigureAwait(false);
            if (result)
            {
                await _invoiceItemCache.Insert(item.ToRaw()).ConfigureAwait(false);
            }
            return result;
        }

        /// <summary>
        /// Writes the changed item to the cache through the same Insert call New uses, again only
        /// after the server reports success.
        /// </summary>
        public async Task<bool> Update(IInvoiceItem item)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            var result = await _invoiceItemRequest.Update(serverUri, item).ConfigureAwait(false);
            if (result)
            {
                await _invoiceItemCache.Insert(item.ToRaw()).ConfigureAwait(false);
            }
            return result;
        }

        /// <summary>
        /// On success the whole list is written back to the cache as passed, so the line numbers
        /// the caller set on the items are what later reads see.
        /// </summary>
        public async Task<bool> Reorder(Guid invoiceId, IList<IInvoiceItem> items)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            var result = await _invoiceItemRequest.Reorder(serverUri, invoiceId, items).ConfigureAwait(false);
            if (result)
            {
                await _invoiceItemCache.Insert(items.Select(i =>
                {
                    return i.ToRaw();
                }).ToList()).ConfigureAwait(false);
            }
            return result;
        }
        
        /// <summary>
        /// The validator argument goes only to the server request; the cache receives the items
        /// exactly as passed.
        /// </summary>
        public async Task<bool> Validate(Guid invoiceId, IList<IInvoiceItem> items, IValidatorSummary validator)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            var result = await _invoiceItemRequest.Validate(serverUri, invoiceId, items, validator).ConfigureAwait(false);
            if (result)
            {
                await _invoiceItemCache.Insert(items.Select(i =>
                {
                    return i.ToRaw();
                }).ToList()).ConfigureAwait(false);
            }
            return result;
        }

        /// <summary>
        /// Removes the cached row by id only when the server delete succeeded.
        /// </summary>
        public async Task<bool> Delete(IInvoiceItem item)
        {
            var serverUri = await _settingsService.GetServerUri().ConfigureAwait(false);

            var result = await _invoiceItemRequest.Delete(serverUri, item).ConfigureAwait(false);
            if (result)
            {
                await _invoiceItemCache.Remove(item.Id);
            }

            return result;
        }
        
        public async Task<bool> AddDefaultLaborPriceItems(Guid invoiceId, IList<IUser> users, IEnumerable<IGrouping<Guid, IAppointment>> appointmentsByRepairmen, 
            IIntervention intervention, IInterventionType interventionType, IUserSummary currentUser)
        {
            // A type configured as NotCalculated produces no labor lines and still counts as
            // success.
            if (interventionType != null && interventionType.CalculatingTimeSpentType == CalculatingTimeSpentTypeEnum.NotCalculated)
            { 
                return true;
            }

            var laborPrices = await _laborPriceService.GetAll().ConfigureAwait(false);
            // Null when no labor price is flagged as default, which then reaches
            // AddDefaultLaborPriceItem as a price-less line.
            var defaultLaborPrice = laborPrices.FirstOrDefault(lb => lb.IsDefault);

            // Combined with &= so one failed line makes the result false while the loop still
            // tries every remaining repairman.
            var success = true;
            foreach (var appointments in appointmentsByRepairmen)
            {
                // A group whose key matches no user gives a null repairman, which means the
                // default labor price and null creator and validator.
                var repairman = users.FirstOrDefault(u => u.Id == appointments.Key);

                var laborPrice = GetLaborPriceByRepairman(laborPrices, defaultLaborPrice, repairman);
                var repairmanSummary = repairman == null ? null : new UserSummary(repairman);
                // Stamped with the local clock at the moment each repairman's group is processed.
                var validator = repairman == null ? null : new ValidatorSummary(DateTime.Now, repairman);

                var elapsedTime = new List<float>();
                appointments.ForEach(a =>
                {
                    // Without an intervention type, each appointment contributes its raw elapsed
                    // time.
                    if (interventionType == null) 
                    {
                        elapsedTime.Add(a.ElapsedTime);
                    }
                    else
                    { 
                        // Real adds the raw time and Custom adds a rounded time; any other value
                        // adds nothing for that appointment.
                        switch (interventionType.CalculatingTimeSpentType)
                        { 
                            case CalculatingTimeSpentTypeEnum.Real:
                                elapsedTime.Add(a.ElapsedTime);
                                break;
                            case CalculatingTimeSpentTypeEnum.Custom:
                                var rounded = RoundedUnitTypeHelper.ToMin(interventionType.RoundedUnitType);
                                var roundedOffered = RoundedUnitTypeHelper.ToMin(interventionType.RoundedUnitTypeOffered);
                                // A missing minimum becomes zero before rounding.
                                var roundedMinimum = interventionType.MinimumTimeSpent.GetValueOrDefault();

                                elapsedTime.Add(a.ElapsedTime.RoundTimeSpent(rounded, roundedOffered, roundedMinimum)); 
                                break;
                        }
                    }
                });

                // A repairman whose appointments contributed no times gets no line at all.
                if (elapsedTime.Any())
                {
                    // The quantity is the sum of the collected times, e.g. 1.5 and 0.75 give 2.25;
                    // the repairman becomes creator and the current user modifier.
                    success &= await AddDefaultLaborPriceItem(invoiceId, laborPrice, elapsedTime.Sum(), interventionType, repairmanSummary, currentUser, validator).ConfigureAwait(false);
                }
            }

            return success;
        }

        public async Task<bool> AddDefaultTravelPackageItems(Guid invoiceId, IList<IUser> users, IEnumerable<IGrouping<Guid, IAppointment>> appointmentsByRepairmen, 
            IIntervention intervention, IInterventionType interventionType, IUserSummary currentUser)
        {
            // A type that opts out of travel packages produces no lines and reports success.
            if (interventionType != null && interventionType.NotAddTravelPackage)
            { 
                return true;
            }

            // Having no package for the contact's distance is treated as nothing to add, so it
            // returns true, unlike a missing service delivery, which returns false.
            var defaultTravelPackage = await _travelPackageService.GetByDistance(intervention.Contact).ConfigureAwait(false);
            if (defaultTravelPackage.IsLeft)
            { 
                return true;
            }

            var success = true;
            foreach (var appointments in appointmentsByRepairmen)
            {
                var repairman = users.FirstOrDefault(u => u.Id == appointments.Key);

                var repairmanSummary = repairman == null ? null : new UserSummary(repairman);
                var validator = repairman == null ? null : new ValidatorSummary(DateTime.Now, repairman);
                // The quantity is the number of appointments in the group, so three visits by one
                // repairman give a travel line with quantity 3.
                success &= await AddDefaultTravelPackageItem(invoiceId, defaultTravelPackage.R, interventionType, appointments.Count(), repairmanSummary, currentUser, validator).ConfigureAwait(false);
            }

            return success;
        }

        public async Task<bool> AddDefaultServiceDeliveryItem(Guid invoiceId, IIntervention intervention, IInterventionType interventionType, 
            IUserSummary currentUser, IValidatorSummary validator)
        {
            // An intervention without a service delivery needs no line, which counts as success.
            if (!intervention.ServiceDeliveryId.HasValue)
            { 
                return true;
            }

            var serviceDelivery = await _serviceDeliveryService.Get(intervention.ServiceDeliveryId.Value).ConfigureAwait(false);
            if (serviceDelivery.IsLeft)
            { 
                return false;
            }

            // If the invoice currently has four cached items, the new line is numbered 5.
            var lineNumber = (await Get(invoiceId).ConfigureAwait(false)).Count + 1;
            var type = new InvoiceItemType(InvoiceItemTypeEnum.ServiceDelivery, serviceDelivery.R.ServiceDeliveryId);
            var vat = GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.ServiceDelivery, serviceDelivery.R.Vat);
            
            // Quantity is fixed at 1, and the current user is both creator and modifier.
            var serviceDeliveryItem = new InvoiceItem(Guid.NewGuid(), invoiceId, lineNumber, type,
                serviceDelivery.R.Description, 1, serviceDelivery.R.Price, vat, currentUser, currentUser, validator);

            return await New(serviceDeliveryItem).ConfigureAwait(false);
        }

        /// <summary>
        /// Falls back to the default price for an unknown repairman; otherwise the choice is
        /// delegated to the user's GetDefaultLaborPrice, given the full list and the default.
        /// </summary>
        private ILaborPrice GetLaborPriceByRepairman(IEnumerable<ILaborPrice> laborPrices, ILaborPrice defaultLaborPrice, IUser repairman)
        {
            if (repairman == null)
            { 
                return defaultLaborPrice;
            }

            return repairman.GetDefaultLaborPrice(laborPrices, defaultLaborPrice);
        }

        private async Task<bool> AddDefaultLaborPriceItem(Guid invoiceId, ILaborPrice laborPrice, float elapsedTime, IInterventionType interventionType,
            IUserSummary creator, IUserSummary modifier, IValidatorSummary validator)
        {
            // Reads the cache on every call; because New inserts a line into the cache after
            // server success, each call in the labor loop counts the lines added before it, while
            // a failed New leaves its number free for the next line.
            var items = await Get(invoiceId).ConfigureAwait(false);
            var lineNumber = items.Count + 1;

            IInvoiceItem item;
            // Without a labor price the line gets a unit price of 0 and the localized hourly
            // description.
            if (laborPrice == null)
            { 
                var type = new InvoiceItemType(InvoiceItemTypeEnum.LaborPrice, null);
                var description = AppResources.LaborPriceInHour;
                var defaultTaxRate = 0f;
                
                var generalSettings = await _settingsService.GetGeneral().ConfigureAwait(false);
                if (generalSettings.IsRight && generalSettings.R.TaxRates.Any())
                { 
                    // Uses the highest configured rate, e.g. rates 5.5, 10 and 20 give 20; a
                    // settings failure or an empty list leaves 0.
                    defaultTaxRate = generalSettings.R.TaxRates.Max();
                }

                var vat = GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.LaborPrice, defaultTaxRate);

                item = new InvoiceItem(Guid.NewGuid(), invoiceId, lineNumber, type, description, elapsedTime, 0, vat, creator, modifier, validator);
            }
            else
            { 
                var type = new InvoiceItemType(InvoiceItemTypeEnum.LaborPrice, laborPrice.LaborPriceId);
                var vat = GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.LaborPrice, laborPrice.Vat);

                // A known labor price supplies its id, description, unit price and VAT, with the
                // VAT still subject to the intervention type.
                item = new InvoiceItem(Guid.NewGuid(), invoiceId, lineNumber, type, laborPrice.Description, elapsedTime, laborPrice.Price,
                    vat, creator, modifier, validator);
            }

            return await New(item).ConfigureAwait(false);
        }

        private async Task<bool> AddDefaultTravelPackageItem(Guid invoiceId, ITravelPackage travelPackage, IInterventionType interventionType, int quantity,
            IUserSummary creator, IUserSummary modifier, IValidatorSummary validator)
        {
            // Numbered after the current cached count, the same way as the other generated lines.
            var lineNumber = (await Get(invoiceId).ConfigureAwait(false)).Count + 1;
            var type = new InvoiceItemType(InvoiceItemTypeEnum.TravelPackage, travelPackage.TravelPackageId);
            var vat = GetVatByInterventionType(interventionType, InvoiceItemTypeEnum.TravelPackage, travelPackage.Vat);

            var item = new InvoiceItem(Guid.NewGuid(), invoiceId, lineNumber, type, travelPackage.Description,
                quantity, travelPackage.Price, vat, creator, modifier, validator);

            return await New(item).ConfigureAwait(false);
        }
        
        /// <summary>
        /// Rebuilds a domain item from a cached raw row; Guid.Parse throws on any malformed id, so
        /// a bad row makes the whole read fail.
        /// </summary>
        private IInvoiceItem BuildInvoiceItem(InvoiceItemRaw invoiceItem)
        {
            // A null or empty association id means the line is not tied to a catalog entry.
            Guid? itemTypeAssocId = !invoiceItem.ItemTypeAssocId.IsNullOrEmpty() ? Guid.Parse(invoiceItem.ItemTypeAssocId) : null as Guid?;
            
            var id = Guid.Parse(invoiceItem.Id);
            var invoiceId = Guid.Parse(invoiceItem.InvoiceId);
            var type = new InvoiceItemType(InvoiceItemTypeHelper.ToEnum(invoiceItem.ItemType), itemTypeAssocId);

            UserSummary creator = null;
            // Creator, modifier and validator are stored as JSON text, and an empty or null string
            // leaves that field null.
            if (!string.IsNullOrEmpty(invoiceItem.Creator))
            {
                creator = new UserSummary(JsonConvert.DeserializeObject<UserSummaryRaw>(invoiceItem.Creator));
            }
            UserSummary modifier = null;
            if (!string.IsNullOrEmpty(invoiceItem.Modifier))
            {
                modifier = new UserSummary(JsonConvert.DeserializeObject<UserSummaryRaw>(invoiceItem.Modifier));
            }
            ValidatorSummary validator = null;
            if (!string.IsNullOrEmpty(invoiceItem.Validator))
            {
                validator = new ValidatorSummary(JsonConvert.DeserializeObject<ValidatorSummaryRaw>(invoiceItem.Validator));
            }
            
            // The designation is passed through TryTrim before being placed on the item.
            return new InvoiceItem(id, invoiceId, invoiceItem.LineNumber, type, invoiceItem.Designation.TryTrim(), 
                invoiceItem.Quantity, invoiceItem.UnitPrice, invoiceItem.TaxRate, creator, modifier, validator);
        }

        /// <summary>
        /// Public and static, so other callers can apply the same VAT rule; the given default is
        /// returned whenever the type's configuration cannot supply a rate.
        /// </summary>
        public static float GetVatByInterventionType(IInterventionType interventionType, InvoiceItemTypeEnum itemType, float defaultVat)
        {
            if (interventionType == null)
            {
                return defaultVat;
            }

            // According to configuration of an intervention type

            switch (interventionType.VatRateType)
            {
                // Any rate type other than the two handled below also falls back to the default.
                default:                    // Default
                    return defaultVat;

                case VatRateTypeEnum.SingleRate: // Fixed
                    // Fixed vat means that interventionType.Vat is a list with one item
                    if (interventionType.Vat != null && interventionType.Vat.Count == 1)
                    { 
                        // Exactly one entry is required; a list of zero or several entries falls
                        // back to the default.
                        return interventionType.Vat.ElementAt(0);
                    }
                    return defaultVat;

                case VatRateTypeEnum.MultipleRate: // PerItem
                    // This means that interventionType.Vat has one rate per item type:
                    // article, service delivery, travel package, labor price and discount

                    if (interventionType.Vat != null && interventionType.Vat.Count == 5)
                    {
                        // Indexes follow a fixed order, e.g. Vat of 20, 10, 10, 20, 0 gives 10 for
                        // a travel package and 0 for a discount.
                        switch (itemType)
                        {
                            // Item types outside the five mapped ones get the default rate.
                            default:
                                return defaultVat;

                            case InvoiceItemTypeEnum.Part:
                                return interventionType.Vat.ElementAt(0);

                            case InvoiceItemTypeEnum.ServiceDelivery:
                                return interventionType.Vat.ElementAt(1);

                            case InvoiceItemTypeEnum.TravelPackage:
                                return interventionType.Vat.ElementAt(2);

                            case InvoiceItemTypeEnum.LaborPrice:
                                return interventionType.Vat.ElementAt(3);

                            case InvoiceItemTypeEnum.Discount:
                                return interventionType.Vat.ElementAt(4);
                        }
                    }
                    // Reached when the list is null or does not hold exactly five rates.
                    return defaultVat;
            }
        }
    }
}
