/*
 * Builds catalog list items for parts and part categories, and resolves each item's default
 * picture through the catalog pictures service. Both methods follow the same path: load the
 * pictures for the id, take the first one flagged as default, and get its full file path. If that
 * file is missing, they ask the service to save the picture again and count a right result as
 * success. Items without a default picture get an empty path and a false existence flag, and the
 * icon name marks an item as a part or a category.
 */
using System.Linq;
using System.Threading.Tasks;
using Velvivio.Model.Part;
using Velvivio.Model.PartCategory;
using Velvivio.Service.Catalog;
using Velvivio.Toolkit.Extensions;
using Velvivio.Toolkit.Helper;


namespace Velvivio.ViewModel.Catalog
{
    public class CatalogViewModelFactory : ICatalogViewModelFactory
    {
        private readonly ICatalogPicturesService _catalogPicturesService;
        

        public CatalogViewModelFactory(ICatalogPicturesService catalogPicturesService)
        {
            _catalogPicturesService = catalogPicturesService;
        }


        /// <summary>
        /// For a part whose default picture file was deleted, the path is still filled in.
        /// IsDefaultPictureExists becomes true only if the re-save returns a right result, and the
        /// path is kept even when the save fails.
        /// </summary>
        public async Task<CatalogItemViewModel> CreateCatalogItemViewModel(System.Guid id, System.Guid? parentId, string name)
        {
            // Get default part picture
            var pictures = await _catalogPicturesService.GetPartPicturesByPartId(id).RunOnThread();            
            // If part has pictures get the default one
            string picturePath = string.Empty;
            bool isDefaultPictureExists = false;
            if (pictures.Any())
            {
                // When several pictures are flagged as default, the first one in list order wins;
                // with none, the path stays empty.
                var defaultPicture = pictures.FirstOrDefault((p) => p.IsDefault);
                if (defaultPicture != null)
                {
                    picturePath = _catalogPicturesService.GetPartPictureFileInfo(defaultPicture).FullName;

                    // Check if picture exists
                    isDefaultPictureExists = IOHelper.IsFileExists(picturePath);
                    
                    // If picture doesn't exists, force save it again to recreate it
                    if (!isDefaultPictureExists)
                    {
                        // Saving the picture again recreates the missing file, and the existence
                        // flag then depends only on whether the save succeeded.
                        var rightSaveFile = await _catalogPicturesService.SavePartPicture(defaultPicture).RunOnThread();
                        isDefaultPictureExists = rightSaveFile.IsRight;
                    }
                }
            }

            // Create part item
            return new CatalogItemViewModel
            {
                Id = id,
                ParentId = parentId,
                Name = name,
                DefaultPicturePath = picturePath,
                IsDefaultPictureExists = isDefaultPictureExists,
                Icon = "fa-cube"
            };
        }

        /// <summary>
        /// Works like CreateCatalogItemViewModel, but uses the category picture lookup, file path
        /// and save methods, and produces a parent item with a folder icon.
        /// </summary>
        public async Task<CatalogParentItemViewModel> CreatCatalogParentItemViewModel(System.Guid id, System.Guid? parentId, string name)
        {
            // Get default part category picture
            var pictures = await _catalogPicturesService.GetCategoryPicturesByCategoryId(id).RunOnThread();            
            // If part category has pictures get the default one
            string picturePath = string.Empty;
            bool isDefaultPictureExists = false;
            if (pictures.Any())
            {
                var defaultPicture = pictures.FirstOrDefault(p => p.IsDefault);
                if (defaultPicture != null)
                {
                    picturePath = _catalogPicturesService.GetCategoryPictureFileInfo(defaultPicture).FullName;

                    // Check if picture exists
                    isDefaultPictureExists = IOHelper.IsFileExists(picturePath);

                    // If picture doesn't exists, force save it again to recreate it
                    if (!isDefaultPictureExists)
                    {
                        // The existence flag comes from the save result alone; the file is not
                        // checked again after saving.
                        var rightSaveFile = await _catalogPicturesService.SaveCategoryPicture(defaultPicture).RunOnThread();
                        isDefaultPictureExists = rightSaveFile.IsRight;
                    }
                }
            }

            // Create category item
            return new CatalogParentItemViewModel
            {
                Id = id,
                ParentId = parentId,
                Name = name,
                DefaultPicturePath = picturePath,
                IsDefaultPictureExists = isDefaultPictureExists,
                Icon = "fa-folder"
            };
        }
    } 
}
