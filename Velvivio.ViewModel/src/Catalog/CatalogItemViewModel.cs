/*
 * Plain view-model holding one catalog entry's identity, parent link, name, icon and
 * default-picture data; its auto-properties raise no change notifications.
 */
using System;
using Velvivio.Model.Catalog;
using Velvivio.Toolkit.ViewModel;

namespace Velvivio.ViewModel.Catalog
{
    public class CatalogItemViewModel : ViewModelBase, ICatalogItem
    {
        public Guid Id { get; set; }

        public Guid? ParentId { get; set; }

        public string Name { get; set; }

        public string Icon { get; set; }

        public string DefaultPicturePath { get; set; }

        public bool IsDefaultPictureExists { get; set; }
    }
}
