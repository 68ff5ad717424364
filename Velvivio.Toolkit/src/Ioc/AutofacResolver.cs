/*
 * Adapts an Autofac container to IResolver; ResolveOptional returns null for an unregistered type
 * instead of throwing.
 */
using Autofac;

namespace Velvivio.Toolkit.Ioc {
    public class AutofacResolver : IResolver {
        private readonly IContainer _container;

        public AutofacResolver(IContainer container) {
            _container = container;
        }
        public T Resolve<T>(params NamedParameter[] parameters) where T : class {
            return _container.ResolveOptional<T>(parameters);
        }
    }
}
