/*
 * Picture handling for part categories and parts, with a parallel set of calls for each. Each set
 * can fetch by picture id, list by owner id, save, and resolve a local FileInfo. Saving wraps a
 * string in IRight. Deletion removes all pictures of one part or category within a catalog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Velvivio.Model.PartCategory;
using Velvivio.Model.Part;
using Velvivio.Toolkit;

namespace Velvivio.Service.Catalog
{
	public interface ICatalogPicturesService
	{
		Task<IPartCategoryPictureInfo> GetCategoryPicture(Guid pictureId);
		Task<IList<IPartCategoryPictureInfo>> GetCategoryPicturesByCategoryId(Guid categoryId);
		Task<IRight<string>> SaveCategoryPicture(IPartCategoryPictureInfo picture);
		FileInfo GetCategoryPictureFileInfo(IPartCategoryPictureInfo picture);

		Task<IPartPictureInfo> GetPartPicture(Guid pictureId);
		Task<IList<IPartPictureInfo>> GetPartPicturesByPartId(Guid partId);
		Task<IRight<string>> SavePartPicture(IPartPictureInfo picture);
		FileInfo GetPartPictureFileInfo(IPartPictureInfo picture);

		Task DeleteAllPartPicture(Guid catalogId, Guid partId);
		Task DeleteAllCategoryPicture(Guid catalogId, Guid categoryId);
	}
}
