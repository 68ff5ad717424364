/*
 * Resolves instances of a reference type, passing Autofac NamedParameter values as arguments.
 */
using Autofac;

namespace Velvivio.Toolkit.Ioc
{
    public interface IResolver
    {
        T Resolve<T>(params NamedParameter[] parameters) where T : class;
    }
}
