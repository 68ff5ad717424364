/*
 * Serves part searches and lookups from a local part cache and turns cached raw records into part
 * models. Search normalizes the search text and the manufacturer (trimmed, diacritics removed,
 * lowercased). It then picks one of four filters depending on which of the two is empty. Every
 * branch restricts results to the catalog, orders by Designation, pages with skipCount and
 * takeCount, and maps rows with BuildPart. Get wraps a missing part in an Either holding a
 * localized error, while the GetBy overloads pass caller predicates straight to the cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Diacritics.Extensions;
using Velvivio.DataSource.Cache.Part;
using Velvivio.Model.Part;
using Velvivio.Model.Part.Raw;
using Velvivio.Resource;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Extensions;

namespace Velvivio.Service.Part
{
    public class PartService : IPartService
    {
        private readonly IPartCache _partCache;
        /// <summary>
        /// Used together with the next regex by BuildPart to put designations on one line.
        /// </summary>
        private readonly Regex       _regCleanupNewLines     = new Regex("\\r|\\n");
        /// <summary>
        /// Matches runs of two or more spaces, which are collapsed to one. Tabs and other
        /// whitespace are left as they are.
        /// </summary>
        private readonly Regex       _regCleanupMultiplesSpaces = new Regex(" {2,}");

        public PartService(IPartCache partCache)
        {
            _partCache = partCache;
        }

        /// <summary>
        /// Each branch hands the raw search argument, not its cleaned form, to the cache as the
        /// first Select argument; the filtering itself uses the cleaned strings.
        /// </summary>
        public async Task<Tuple<string, int, IEnumerable<IPart>>> Search(Guid catalogId, string search, string manufacturer, int skipCount, int takeCount, CancellationTokenSource cancellationTokenSource)
        {
            // PartRaw stores CatalogId as text, so the comparison is plain string equality against
            // Guid's default lowercase hyphenated form. Stored ids in another format will not
            // match.
            var sCatalogId     = catalogId.ToString();
            // Example: " Élec " becomes "elec". The cleaned columns are compared with
            // case-sensitive Equals, Contains and StartsWith, so they must hold text normalized
            // the same way.
            var manufacturerCleaned   = manufacturer.TryTrim().RemoveDiacritics().ToLower();
            var searchCleaned   = search.TryTrim().RemoveDiacritics().ToLower();
            if (searchCleaned.IsNullOrEmpty() && manufacturerCleaned.IsNullOrEmpty())
            {
                // Neither filter is given, so every part of the catalog is returned, page by page.
                Expression<Func<PartRaw, bool>> predicateExpr = p => p.CatalogId == sCatalogId;

                return await _partCache.Select(search, predicateExpr, x => x.Designation, skipCount, takeCount, BuildPart, cancellationTokenSource)
                                       .ConfigureAwait(false);
            }

            if (searchCleaned.IsNullOrEmpty() && !manufacturerCleaned.IsNullOrEmpty())
            {
                // Manufacturer only: requires an exact match on the cleaned manufacturer, with no
                // partial matching.
                Expression<Func<PartRaw, bool>> predicateExpr = p => p.CatalogId == sCatalogId &&
                                                                     p.ManufacturerCleaned != null &&
                                                                     p.ManufacturerCleaned.Equals(manufacturerCleaned);

                return await _partCache.Select(search, predicateExpr, x => x.Designation, skipCount, takeCount, BuildPart, cancellationTokenSource)
                                       .ConfigureAwait(false);
            }

            // Reached only with non-empty search text, since the two earlier branches cover an
            // empty one.
            if (manufacturerCleaned.IsNullOrEmpty())
            {
                // Search text only: a part matches when its designation, technical designation,
                // reference or manufacturer reference contains the text, or when its bar code or
                // external id starts with it. For "12", a bar code "1234" matches but "0012" does
                // not, while a reference "A-12-B" does.
                Expression<Func<PartRaw, bool>> predicateExpr = p => p.CatalogId == sCatalogId &&
                                                                     ((p.DesignationCleaned != null &&
                                                                       p.DesignationCleaned.Contains(searchCleaned)) ||
                                                                      (p.TechnicalDesignationCleaned != null &&
                                                                       p.TechnicalDesignationCleaned.Contains(searchCleaned)) ||
                                                                      (p.ReferenceCleaned != null &&
                                                                       p.ReferenceCleaned.Contains(searchCleaned)) ||
                                                                      (p.ManufacturerReferenceCleaned != null &&
                                                                       p.ManufacturerReferenceCleaned.Contains(searchCleaned)) ||
                                                                      (p.BarCodeCleaned != null &&
                                                                       p.BarCodeCleaned.StartsWith(searchCleaned)) ||
                                                                      (p.ExternalIdCleaned != null &&
                                                                       p.ExternalIdCleaned.StartsWith(searchCleaned)));

                return await _partCache.Select(search, predicateExpr, x => x.Designation, skipCount, takeCount, BuildPart, cancellationTokenSource)
                                       .ConfigureAwait(false);
            }
            else
            {
                // Both are given: the manufacturer must match exactly, and the search text must
                // match one of the same six columns as in the previous branch.
                Expression<Func<PartRaw, bool>> predicateExpr = p => p.CatalogId == sCatalogId &&
                                                                     (p.ManufacturerCleaned != null &&
                                                                      p.ManufacturerCleaned.Equals(manufacturerCleaned)) &&
                                                                     ((p.DesignationCleaned != null &&
                                                                       p.DesignationCleaned.Contains(searchCleaned)) ||
                                                                      (p.TechnicalDesignationCleaned != null &&
                                                                       p.TechnicalDesignationCleaned.Contains(searchCleaned)) ||
                                                                      (p.ReferenceCleaned != null &&
                                                                       p.ReferenceCleaned.Contains(searchCleaned)) ||
                                                                      (p.ManufacturerReferenceCleaned != null &&
                                                                       p.ManufacturerReferenceCleaned.Contains(searchCleaned)) ||
                                                                      (p.BarCodeCleaned != null &&
                                                                       p.BarCodeCleaned.StartsWith(searchCleaned)) ||
                                                                      (p.ExternalIdCleaned != null &&
                                                                       p.ExternalIdCleaned.StartsWith(searchCleaned)));

                return await _partCache.Select(search, predicateExpr, x => x.Designation, skipCount, takeCount, BuildPart, cancellationTokenSource)
                                       .ConfigureAwait(false);
            }
        }

        public async Task<IList<string>> GetManufacturers()
        {
            return await _partCache.GetManufacturers()
                                   .ConfigureAwait(false);
        }

        public async Task<IEither<string, IPart>> Get(Guid partId)
        {
            var iPart = await _partCache.Get(partId, BuildPart)
                                        .ConfigureAwait(false);
            // A null from the cache becomes a Left carrying the localized UnableGetPart message,
            // so callers never receive a null part.
            return iPart == null ? Either.Left<string, IPart>(AppResources.UnableGetPart) : Either.Right<string, IPart>(iPart);
        }

        public async Task<IList<IPart>> GetBy(Expression<Func<PartRaw, bool>> predicateExpr)
        {
            return await _partCache.GetBy(predicateExpr, BuildPart)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike Search, this lets the caller choose the predicate, ordering and paging; results
        /// are still mapped through BuildPart.
        /// </summary>
        public async Task<IList<IPart>> GetBy<TKey>(Expression<Func<PartRaw, bool>> predicateExpr, Expression<Func<PartRaw, TKey>> orderExpr, int skipCount, int takeCount)
        {
            return await _partCache.GetBy(predicateExpr, orderExpr, skipCount, takeCount, BuildPart)
                                   .ConfigureAwait(false);
        }

        /// <summary>
        /// Id and CatalogId go through Guid.Parse and throw on a malformed value. The category slot
        /// is filled by TryParse of CategoryId, so it is null when the part sits in no category.
        /// </summary>
        private IPart BuildPart(PartRaw part)
        {
            var id         = Guid.Parse(part.Id);
            var catalogId  = Guid.Parse(part.CatalogId);
            var isParsed   = Guid.TryParse(part.CategoryId, out Guid parsedCategoryId);
            var buyingPrice   = part.BuyingPrice.ConvertToFloat();
            var publicPrice   = part.PublicPrice.ConvertToFloat();
            var ecoTax        = part.EcoTax.ConvertToFloat();
            // Example: "Pompe\r\n  à  eau" first has each \r and \n turned into a space, giving
            // "Pompe    à  eau". The run of spaces is then collapsed, giving "Pompe à eau", and
            // the result is trimmed.
            var designation   = part.Designation.TryReplace(_regCleanupNewLines, " ").TryReplace(_regCleanupMultiplesSpaces, " ").TryTrim();
            // ExternalId is passed through as stored, without the trim applied to the other text
            // fields.
            return new PartModel(id, catalogId, isParsed ? parsedCategoryId : (Guid?) null, part.BarCode.TryTrim(),
                                 part.Reference.TryTrim(), part.ManufacturerReference.TryTrim(), part.Manufacturer.TryTrim(), designation,
                                 part.TechnicalDesignation.TryTrim(), buyingPrice, publicPrice, ecoTax, part.Notes.TryTrim(),
                                 part.ExternalId);
        }
    }
}
