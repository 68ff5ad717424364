/*
 * Lists every intervention type asynchronously, with no filter parameter.
 */
using System.Threading.Tasks;
using System.Collections.Generic;
using Velvivio.Model.Intervention.Type;

namespace Velvivio.Service.InterventionType
{
  public interface IInterventionTypeService
  {
    Task<IList<IInterventionType>> Get();
  }
}
