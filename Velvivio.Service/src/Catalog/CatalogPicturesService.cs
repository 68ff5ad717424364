/*
 * Looks up catalog picture metadata in two local caches, one for category pictures and one for
 * part pictures, and keeps the matching image files on disk. Saving asks the settings service for
 * the server URI, downloads the bytes through the catalog pictures request, creates the target
 * folder when needed and writes {pictureId}.png there. Every file path is built from the same
 * per-catalog folder helpers, so the save, lookup and delete methods agree on where a picture
 * lives. Raw cache records hold ids as strings and are turned into models by the private build
 * methods.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Velvivio.DataSource.Cache.Part;
using Velvivio.DataSource.Cache.PartCategory;
using Velvivio.DataSource.Catalog;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.Part;
using Velvivio.Model.PartCategory;
using Velvivio.Service.Settings;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Environment;
using Velvivio.Toolkit.Helper;

namespace Velvivio.Service.Catalog
{
    public class CatalogPicturesService : ICatalogPicturesService
    {
        private readonly IPartCategoryPictureCache _partCategoryPictureCache;
        private readonly IPartPictureCache _partPictureCache;
        private readonly ISettingsService _settingsService;
        private readonly ICatalogPicturesRequest _catalogPicturesRequest;
        /// <summary>
        /// Its DocumentsFolder is the root of every picture path built below.
        /// </summary>
        private readonly IEnvironment _environment;

        public CatalogPicturesService(IPartCategoryPictureCache partCategoryPictureCache, IPartPictureCache partPictureCache,
            ISettingsService settingsService, ICatalogPicturesRequest catalogPicturesRequest, IEnvironment environment)
        {
            _partCategoryPictureCache = partCategoryPictureCache;
            _partPictureCache = partPictureCache;
            _settingsService = settingsService;
            _catalogPicturesRequest = catalogPicturesRequest;
            _environment = environment;
        }

        /// <summary>
        /// The cache runs BuildPartCategoryPictureInfo on the stored record to produce the model;
        /// the result is nullable for a picture id the cache does not hold.
        /// </summary>
        public async Task<IPartCategoryPictureInfo?> GetCategoryPicture(Guid pictureId)
        {
            return await _partCategoryPictureCache.Find(pictureId, BuildPartCategoryPictureInfo);
        }
        
        /// <summary>
        /// A failed download returns Left with no value and touches no file. On success the result
        /// carries the full path of the written file.
        /// </summary>
        public async Task<IRight<string>> SaveCategoryPicture(IPartCategoryPictureInfo picture)
        {
            var serverUri = await _settingsService.GetServerUri();

            var fileContent = await _catalogPicturesRequest.DownloadCategoryPictureFile(serverUri, picture);
            if (!fileContent.IsRight)
            {
                return Either.Left<string>();
            }
            
            //check destination dir
            var fileInfo = GetCategoryPictureFileInfo(picture);
            // The first picture saved for a category finds no folder yet, so the folder is created
            // before the write.
            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }
            
            //write file content
            await using (var stream = new MemoryStream(fileContent.R))
            {
                IOHelper.WriteFile(fileInfo.FullName, stream);
            }
            
            return Either.Right<string>(fileInfo.FullName);
        }

        /// <summary>
        /// For catalog C, category K and picture P this gives
        /// {DocumentsFolder}/Velvivio/catalogs/C/categories/K/P.png, the file SaveCategoryPicture
        /// writes. It only builds the path and does not check that the file exists.
        /// </summary>
        public FileInfo GetCategoryPictureFileInfo(IPartCategoryPictureInfo picture)
        {
            return new FileInfo(Path.Combine(GetCategoryDirectoryInfo(picture.CatalogId, picture.CategoryId).FullName,
                $"{picture.Id}.png"));
        }

        public async Task<IPartPictureInfo?> GetPartPicture(Guid pictureId)
        {
            return await _partPictureCache.Find(pictureId, BuildPartPictureInfo);
        }

        /// <summary>
        /// Raw records store the part id as a string, so the Guid is converted with ToString, which
        /// gives the lowercase hyphenated form. A record whose id is stored in another form, such
        /// as uppercase, will not match the plain string comparison.
        /// </summary>
        public async Task<IList<IPartPictureInfo>> GetPartPicturesByPartId(Guid partId)
        {
            var sPartId = partId.ToString();
            return await _partPictureCache.Select(p => p.PartId == sPartId, BuildPartPictureInfo);
        }

        public async Task<IList<IPartCategoryPictureInfo>> GetCategoryPicturesByCategoryId(Guid categoryId)
        {
            var sCategoryId = categoryId.ToString();
            return await _partCategoryPictureCache.Select(c => c.CategoryId == sCategoryId, BuildPartCategoryPictureInfo);
        }
        
        /// <summary>
        /// Follows the same download, folder and write steps as SaveCategoryPicture, but uses the
        /// part download and the part folder layout.
        /// </summary>
        public async Task<IRight<string>> SavePartPicture(IPartPictureInfo picture)
        {
            var serverUri = await _settingsService.GetServerUri();

            var fileContent = await _catalogPicturesRequest.DownloadPartPictureFile(serverUri, picture);
            if (!fileContent.IsRight)
            {
                return Either.Left<string>();
            }
            
            //check destination dir
            var fileInfo = GetPartPictureFileInfo(picture);
            if (!IOHelper.IsDirectoryExists(fileInfo.DirectoryName))
            {
                IOHelper.CreateDirectory(fileInfo.DirectoryName);
            }
            
            //write file content
            await using (var stream = new MemoryStream(fileContent.R))
            {
                IOHelper.WriteFile(fileInfo.FullName, stream);
            }
            
            return Either.Right<string>(fileInfo.FullName);
        }
        
        public FileInfo GetPartPictureFileInfo(IPartPictureInfo picture)
        {
            return new FileInfo(Path.Combine(GetPartDirectoryInfo(picture.CatalogId, picture.PartId).FullName,
                $"{picture.Id}.png"));
        }

        /// <summary>
        /// Cache entries are removed by category id alone; the catalog id only serves to locate the
        /// folder that is deleted afterwards.
        /// </summary>
        public async Task DeleteAllCategoryPicture(Guid catalogId, Guid categoryId)
        {
            await _partCategoryPictureCache.RemoveAll(categoryId);

            var directoryInfo = GetCategoryDirectoryInfo(catalogId, categoryId);
            IOHelper.DeleteDirectory(directoryInfo.FullName);
        }

        public async Task DeleteAllPartPicture(Guid catalogId, Guid partId)
        {
            await _partPictureCache.RemoveAll(partId);

            var directoryInfo = GetPartDirectoryInfo(catalogId, partId);
            IOHelper.DeleteDirectory(directoryInfo.FullName);
        }

        private DirectoryInfo GetCategoryDirectoryInfo(Guid catalogId, Guid categoryId)
        {
            // Pictures live under documents/Velvivio/catalogs/{catalog}/categories/{category}, so
            // deleting one category folder removes all its pictures.
            return new DirectoryInfo($"{_environment.DocumentsFolder}/Velvivio/catalogs/{catalogId}/categories/{categoryId}");
        }
        
        /// <summary>
        /// Parts mirror the category layout but sit under a parts folder, so a part and a category
        /// with the same id never share a folder.
        /// </summary>
        private DirectoryInfo GetPartDirectoryInfo(Guid catalogId, Guid partId)
        {
            return new DirectoryInfo($"{_environment.DocumentsFolder}/Velvivio/catalogs/{catalogId}/parts/{partId}");
        }

        /// <summary>
        /// Guid.Parse throws for any id string that is not a valid Guid, so a malformed record
        /// raises an exception while being built rather than producing a model.
        /// </summary>
        private IPartCategoryPictureInfo BuildPartCategoryPictureInfo(PartCategoryPictureInfoRaw picture)
        {
            var id = Guid.Parse(picture.Id);
            var catalogId = Guid.Parse(picture.CatalogId);
            var categoryId = Guid.Parse(picture.CategoryId);
            return new PartCategoryPictureInfo(id, catalogId, categoryId, picture.Name, picture.IsDefault);
        }

        private IPartPictureInfo BuildPartPictureInfo(PartPictureInfoRaw picture)
        {
            var id = Guid.Parse(picture.Id);
            var catalogId = Guid.Parse(picture.CatalogId);
            var partId = Guid.Parse(picture.PartId);
            return new PartPictureInfo(id, catalogId, partId, picture.Name, picture.IsDefault);
        }
    }
}
