/*
 * Supplies a fixed list of countries, each with a localized name, a two-letter region code and an
 * international dialing code. It also looks a country up by region code, with "fr" and dialing
 * code 33 as the fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Velvivio.Resource;

namespace Velvivio.Model.Country
{
    public static class CountryHelper
    {
        /// <summary>
        /// Region returned when a lookup finds nothing; the list uses the same constant for its
        /// "fr" entry, so the fallback and the listed entry carry the same region.
        /// </summary>
        public const string DefaultRegion = "fr";

        /// <summary>
        /// Compares regions ignoring case, so "FR" or "Fr" find the "fr" entry. Null, empty or
        /// unknown codes match nothing and get a newly built "fr" entry with code 33. Since
        /// Countries builds its list on every read, each lookup creates all the entries again.
        /// </summary>
        public static CountryModel GetByRegionOrDefault(string region) =>
            Countries.FirstOrDefault(c => string.Equals(c.Region, region, StringComparison.InvariantCultureIgnoreCase))
            ?? new CountryModel(CountryResources.fr, DefaultRegion, 33);

        /// <summary>
        /// Returns a new list on each read, so callers may sort or change it without affecting
        /// others. Dialing codes are not unique: "va" and "it" both use 39. Look countries up by
        /// region, not by code.
        /// </summary>
        public static List<CountryModel> Countries =>
            new List<CountryModel>
            {
                new CountryModel(CountryResources.al, "al", 355),
                new CountryModel(CountryResources.ad, "ad", 376),
                new CountryModel(CountryResources.at, "at", 43),
                new CountryModel(CountryResources.by, "by", 375),
                new CountryModel(CountryResources.be, "be", 32),
                new CountryModel(CountryResources.ba, "ba", 387),
                new CountryModel(CountryResources.bg, "bg", 359),
                new CountryModel(CountryResources.hr, "hr", 385),
                new CountryModel(CountryResources.cz, "cz", 420),
                new CountryModel(CountryResources.dk, "dk", 45),
                new CountryModel(CountryResources.ee, "ee", 372),
                new CountryModel(CountryResources.fo, "fo", 298),
                new CountryModel(CountryResources.fi, "fi", 358),
                new CountryModel(CountryResources.fr, DefaultRegion, 33),
                new CountryModel(CountryResources.de, "de", 49),
                new CountryModel(CountryResources.gi, "gi", 350),
                new CountryModel(CountryResources.gr, "gr", 30),
                new CountryModel(CountryResources.va, "va", 39),
                new CountryModel(CountryResources.hu, "hu", 36),
                new CountryModel(CountryResources._is, "is", 354),
                new CountryModel(CountryResources.ie, "ie", 353),
                new CountryModel(CountryResources.it, "it", 39),
                new CountryModel(CountryResources.lv, "lv", 371),
                new CountryModel(CountryResources.li, "li", 423),
                new CountryModel(CountryResources.lt, "lt", 370),
                new CountryModel(CountryResources.lu, "lu", 352),
                new CountryModel(CountryResources.mk, "mk", 389),
                new CountryModel(CountryResources.mt, "mt", 356),
                new CountryModel(CountryResources.md, "md", 373),
                new CountryModel(CountryResources.mc, "mc", 377),
                new CountryModel(CountryResources.me, "me", 382),
                new CountryModel(CountryResources.nc, "nc", 687),
                new CountryModel(CountryResources.nl, "nl", 31),
                new CountryModel(CountryResources.no, "no", 47),
                new CountryModel(CountryResources.pl, "pl", 48),
                new CountryModel(CountryResources.pt, "pt", 351),
                new CountryModel(CountryResources.ro, "ro", 40),
                new CountryModel(CountryResources.ru, "ru", 7),
                new CountryModel(CountryResources.sm, "sm", 378),
                new CountryModel(CountryResources.rs, "rs", 381),
                new CountryModel(CountryResources.sk, "sk", 421),
                new CountryModel(CountryResources.si, "si", 386),
                new CountryModel(CountryResources.es, "es", 34),
                new CountryModel(CountryResources.se, "se", 46),
                new CountryModel(CountryResources.ch, "ch", 41),
                new CountryModel(CountryResources.ua, "ua", 380),
                new CountryModel(CountryResources.gb, "gb", 44),
            };
    }
}
