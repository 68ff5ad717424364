/*
 * Display model for one catalog. Identity and labels are fixed at construction, while the child
 * item list can be replaced later and raises a property-changed notification so bound views
 * refresh.
 */
using System;
using System.Collections.Generic;
using Velvivio.Resource;
using Telerik.XamarinForms.Common;

namespace Velvivio.Model.Catalog
{
    public class CatalogModel : NotifyPropertyChangedBase, ICatalog
    {
        private IList<ICatalogItem> _children;

        public CatalogModel(Guid id, string supplierName, string type, string name, string year)
        {
            Id = id;
            SupplierName = supplierName;
            Type = type;
            Name = name;
            Year = year;
        }

        public Guid Id { get; }

        public string SupplierName { get; }

        public string Type { get; }

        public string Name { get; }

        public string Year { get; }

        /// <summary>
        /// Type T and year Y give "T - &lt;localized year label&gt; Y".
        /// </summary>
        public string SubTitle => Type + " - " + AppResources.Year + " " + Year;

        public IList<ICatalogItem> Children
        {
            get => _children;
            set
            {
                // No notification when Equals reports the new list equal to the current one,
                // including both being null; changes made inside the list raise nothing here.
                if (Equals(_children, value))
                {
                    return;
                }

                _children = value;
                OnPropertyChanged();
            }
        }
    }
}
