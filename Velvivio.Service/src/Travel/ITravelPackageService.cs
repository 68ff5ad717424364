/*
 * Travel package reads: by id, by distance to a contact, or through a cancellable text search.
 */
using Velvivio.Model.Customer;
using Velvivio.Model.Travel;
using Velvivio.Toolkit;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Velvivio.Service.Travel
{
  public interface ITravelPackageService
  {
    Task<IEither<string, ITravelPackage>> Get(Guid id);

    /// <summary>
    /// Chooses the package from an IContact rather than from an id.
    /// </summary>
    Task<IRight<ITravelPackage>> GetByDistance(IContact contact);

    Task<Tuple<string, IEnumerable<ITravelPackage>>> Search(string search, CancellationTokenSource cancellationTokenSource);
  }
}
