/*
 * Declares a single request that fetches one page of custom field JSON changed since a given date.
 */
using System;
using System.Threading.Tasks;
using Velvivio.Model;
using Velvivio.Model.CustomField.Json;
using Velvivio.Toolkit;

namespace Velvivio.DataSource.CustomField
{
    public interface ICustomFieldRequest
    {
        Task<IRight<PaginateData<CustomFieldJson>>> Get(Uri serverUri, int page, DateTime fromDate);
    }
}
