/*
 * Manages a client's equipment, reading from the local cache and writing through the server first.
 * New and Update share InternalAction, which calls the server and then caches the equipment.
 * Duplicate finds a free name of the form "name (n)" among the client's equipment and then saves
 * the copy through New. Delete turns the server's result into a message and, on success, clears
 * the attachments through ICustomerEquipmentAttachmentService before removing the cache row.
 */
using Velvivio.DataSource;
using Velvivio.DataSource.Cache.Customer.Equipment;
using Velvivio.DataSource.Customer.Equipment;
using Velvivio.Model.Customer.Equipment;
using Velvivio.Model.Customer.Raw;
using Velvivio.Resource;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Velvivio.Service.Customer.Equipment
{
    public class CustomerEquipmentService : ICustomerEquipmentService
    {
        private readonly ICustomerEquipmentCache _equipmentCache;
        private readonly ICustomerEquipmentRequest _equipmentRequest;
        private readonly ISettingsService _settingsService;
        private readonly ICustomerEquipmentAttachmentService _equipmentAttachmentService;

        /// <summary>
        /// This matches a name that ends in a space, an opening parenthesis, one digit and a
        /// closing parenthesis. "Pump (2)" matches; "Pump (12)" and "Pump(2)" do not.
        /// </summary>
        private readonly Func<string, Match> _regexFindDuplicateName = name =>
            Regex.Match(name, @" \(\d\)$");

        public CustomerEquipmentService(
            ICustomerEquipmentCache equipmentCache,
            ISettingsService settingsService,
            ICustomerEquipmentRequest equipmentRequest,
            ICustomerEquipmentAttachmentService equipmentAttachmentService)
        {
            _equipmentCache = equipmentCache;
            _settingsService = settingsService;
            _equipmentRequest = equipmentRequest;
            _equipmentAttachmentService = equipmentAttachmentService;
        }

        public async Task<ICustomerEquipmentInfo> Get(Guid equipmentId)
        {
            return await _equipmentCache.Find(equipmentId, BuildEquipmentInfo);
        }

        public async Task<IList<ICustomerEquipmentInfo>> Select(Guid clientId)
        {
            var sClientId = clientId.ToString();
            // Client ids are stored as strings, so the Guid's default string form is compared by
            // exact string equality.
            return await _equipmentCache.Select(e => e.ClientId == sClientId, BuildEquipmentInfo);
        }

        /// <summary>
        /// New and Update write the equipment to the cache once the server accepts it.
        /// </summary>
        public async Task<bool> New(ICustomerEquipmentInfo equipmentInfo) => await InternalAction(equipmentInfo, _equipmentRequest.New);

        public async Task<IRight<ICustomerEquipmentInfo>> Duplicate(ICustomerEquipmentInfo equipmentInfo)
        {
            var cleanupEquipmentName = CleanupDuplicateName(equipmentInfo.Name);

            var equipments = await Select(equipmentInfo.ClientId);
            // Names are counted case-insensitively after cleanup, and one is added to get the
            // first suffix to try. For example, a client whose only equipment is "Pump" gives a
            // count of 1 + 1 = 2, so "Pump (2)" is tried first.
            var count = equipments.Count(e => CleanupDuplicateName(e.Name).Equals(cleanupEquipmentName, StringComparison.InvariantCultureIgnoreCase)) + 1;

            var duplicateEquipmentName = FindDuplicateNameAvailable(equipments, cleanupEquipmentName, count);

            var duplicatedEquipmentInfo = equipmentInfo.Duplicate(duplicateEquipmentName);
            // If the server refuses the copy, Left is returned and nothing is cached.
            if (await New(duplicatedEquipmentInfo))
            {
                return Either.Right(duplicatedEquipmentInfo);
            }
            return Either.Left<ICustomerEquipmentInfo>();
        }

        public async Task<bool> Update(ICustomerEquipmentInfo equipmentInfo) => await InternalAction(equipmentInfo, _equipmentRequest.Update);

        /// <summary>
        /// Attachments are removed locally only once the server confirms the delete, so a refused
        /// delete keeps the equipment with its local attachments.
        /// </summary>
        public async Task<ILeft<string>> Delete(ICustomerEquipmentInfo equipmentInfo)
        {
            var server = await _settingsService.GetServerUri();
            var result = await _equipmentRequest.Delete(server, equipmentInfo);
            switch (result)
            {
                // BusinessRuleFailure (421) means the server refused because the equipment is in use, which
                // gets a specific message.
                case RequestResultEnum.BusinessRuleFailure:
                    return Either.Left(AppResources.CannotDeleteUsedEquipment);
                case RequestResultEnum.Success:
                    // The attachments and the cache row are removed only when the server confirms
                    // the delete.
                    await _equipmentAttachmentService.DeleteAll(equipmentInfo.ClientId, equipmentInfo.Id);
                    await _equipmentCache.Remove(equipmentInfo.Id);
                    return Either.Right<string>();
                default:
                    return Either.Left(AppResources.UnableDeleteEquipment);
            }
        }

        private async Task<bool> InternalAction(ICustomerEquipmentInfo equipmentInfo, Func<Uri, ICustomerEquipmentInfo, Task<bool>> action)
        {
            var server = await _settingsService.GetServerUri();
            // The action is either _equipmentRequest.New or _equipmentRequest.Update; both receive
            // the current server URI.
            var result = await action.Invoke(server, equipmentInfo);
            if (result)
            {
                // New and Update both write through Insert with the raw form of the equipment.
                await _equipmentCache.Insert(equipmentInfo.ToRaw());
            }
            return result;
        }

        private ICustomerEquipmentInfo BuildEquipmentInfo(CustomerEquipmentInfoRaw equipmentInfo)
        {
            // Id and ClientId must be valid Guids, or Guid.Parse throws. The optional ids below
            // become null when empty, null or malformed, because TryParse returns false for those.
            var id = Guid.Parse(equipmentInfo.Id);
            var clientId = Guid.Parse(equipmentInfo.ClientId);
            var markId = Guid.TryParse(equipmentInfo.MarkId, out var guidMarkId)
                ? (Guid?)guidMarkId
                : null;
            var typeId =
                Guid.TryParse(equipmentInfo.TypeId, out var guidTypeId) ? (Guid?)guidTypeId : null;
            var categoryId = Guid.TryParse(equipmentInfo.CategoryId, out var guidCategoryId)
                ? (Guid?)guidCategoryId
                : null;
            var energyId = Guid.TryParse(equipmentInfo.EnergyId, out var guidEnergyId)
                ? (Guid?)guidEnergyId
                : null;
            // The installation date is built from separate year, month and day fields.
            var installationDate = new Toolkit.Types.DecomposedDate(equipmentInfo.InstallationDateYear,
                equipmentInfo.InstallationDateMonth, equipmentInfo.InstallationDateDay);
            return new CustomerEquipmentInfo(id,
                clientId,
                markId,
                typeId,
                categoryId,
                energyId,
                equipmentInfo.Name,
                equipmentInfo.Power,
                equipmentInfo.Reference.TryTrim(),
                equipmentInfo.IsInstalledByAccount,
                equipmentInfo.SupportPhone.TryTrim(),
                equipmentInfo.SupportPhoneCountryCode,
                equipmentInfo.Observation.TryTrim(),
                installationDate,
                equipmentInfo.IsUsed);
        }

        private static string FindDuplicateNameAvailable(IList<ICustomerEquipmentInfo> equipments, string name, int count)
        {
            // The search recurses with a higher count until no equipment holds the name (compared
            // case-insensitively). For example, name "Pump" and count 2 with "Pump (2)" taken
            // gives "Pump (3)". The recursion depth grows with the number of taken names in a row.
            var duplicateName = $"{name} ({count})";
            return equipments.Any(e => e.Name.Equals(duplicateName, StringComparison.InvariantCultureIgnoreCase))
                ? FindDuplicateNameAvailable(equipments, name, ++count)
                : duplicateName;
        }

        private string CleanupDuplicateName(string name)
        {
            var match = _regexFindDuplicateName(name);
            // A name without the " (d)" suffix is returned unchanged.
            if (!match.Success)
            {
                return name;
            }

            // taille is the length left before the suffix. For example, "Pump (2)" has length 8
            // and the match " (2)" has length 4, so taille is 4.
            var taille = name.Length - match.Value.Length;
            // If the whole name is the suffix, such as " (2)", taille is 0 and the name is
            // returned as is.
            if (taille <= 0)
            {
                return name;
            }

            return name.SubString(taille);
        }
    }
}
