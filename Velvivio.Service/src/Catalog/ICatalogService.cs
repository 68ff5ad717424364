/*
 * Catalog reads: all catalogs as a list, or one by id as either a string or the ICatalog.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Velvivio.Model.Catalog;
using Velvivio.Toolkit;

namespace Velvivio.Service.Catalog
{
	public interface ICatalogService
	{
		Task<IList<ICatalog>> GetAll();
		Task<IEither<string, ICatalog>> Get(Guid catalogId);
	}
}
