/*
 * Declares the server requests for catalog pictures: paged metadata lists of category and part
 * pictures changed since a date, plus a file download for one picture.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.Catalog.Raw;
using Velvivio.Model.Part;
using Velvivio.Model.PartCategory;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.Catalog
{
    public interface ICatalogPicturesRequest
    {
        Task<IRight<PaginateData<PartCategoryPictureInfoRaw>>> GetCategoryPictures(
            Uri serverUri, int page, DateTime fromDate);

        /// <summary>
        /// Returns the picture file content as a byte array.
        /// </summary>
        Task<IRight<byte[]>> DownloadCategoryPictureFile(Uri serverUri, IPartCategoryPictureInfo picture);

        Task<IRight<PaginateData<PartPictureInfoRaw>>> GetPartPictures(
            Uri serverUri, int page, DateTime fromDate);

        Task<IRight<byte[]>> DownloadPartPictureFile(Uri serverUri, IPartPictureInfo picture);
    }
}
