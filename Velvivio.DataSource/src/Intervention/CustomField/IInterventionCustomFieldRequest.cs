using System;
using System.Threading.Tasks;
using Velvivio.Model.Intervention.CustomField;

namespace Velvivio.DataSource.Intervention.CustomField
{
    /// <summary>
    /// Request about intervention custom field
    /// </summary>
    public interface IInterventionCustomFieldRequest
    {
        /// <summary>
        /// Update the given intervention custom field
        /// </summary>
        /// <param name="serverUri">The server uri</param>
        /// <param name="customField">The custom field to update</param>
        /// <returns>True if update done with success</returns>
        Task<bool> Update(Uri serverUri, IInterventionCustomField customField);
    }
}
