/*
 * Labor price reads: one by id, all of them, or a text search that can be cancelled through the
 * supplied CancellationTokenSource.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Velvivio.Model.LaborPrice;
using Velvivio.Toolkit;

namespace Velvivio.Service.LaborPrice
{
  public interface ILaborPriceService
  {
    Task<IEither<string, ILaborPrice>> Get(Guid id);

    Task<IEnumerable<ILaborPrice>> GetAll();

    Task<Tuple<string, IEnumerable<ILaborPrice>>> Search(string search, CancellationTokenSource cancellationTokenSource);
  }
}
