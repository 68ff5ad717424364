/*
 * Resolves a type from the shared Autofac-based Resolver and turns any exception during resolution
 * into a null result instead of letting it propagate.
 */
using Autofac;
using Velvivio.Toolkit.Ioc;
using System;

namespace Velvivio.Service.Dependency
{
    public class ResolverServiceWrapper : IResolverService
    {
        public T? Get<T>(params NamedParameter[] parameters) where T : class
        {
            try {
                return Resolver.Resolve<T>(parameters);
            } catch (Exception) {
                return default;
            }
        }
    }
}
