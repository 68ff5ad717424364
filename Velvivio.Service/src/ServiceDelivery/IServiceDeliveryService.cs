/*
 * Service delivery reads: one by id, or a cancellable text search that returns a string paired
 * with the matches.
 */
using Velvivio.Model.ServiceDelivery;
using Velvivio.Toolkit;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Velvivio.Service.ServiceDelivery {
  public interface IServiceDeliveryService {
    Task<IEither<string, IServiceDelivery>> Get(Guid id);

    Task<Tuple<string, IEnumerable<IServiceDelivery>>> Search(String search, CancellationTokenSource cancellationTokenSource);
  }
}
