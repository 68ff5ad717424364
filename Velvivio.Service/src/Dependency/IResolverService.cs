/*
 * A generic resolver that returns an instance of a class type, passing along Autofac
 * NamedParameter values.
 */
using Autofac;

namespace Velvivio.Service.Dependency
{
	public interface IResolverService
	{
		T Get<T>(params NamedParameter[] parameters) where T : class;
	}
}
