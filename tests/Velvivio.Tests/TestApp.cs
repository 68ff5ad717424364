using System;
using System.Net.Http;
using Autofac;
using Velvivio.Toolkit;
using Velvivio.Toolkit.Ioc;

namespace Velvivio.Tests
{
    /// <summary>
    /// Joins the parts the tests drive, once per test run, as the app's start does.
    /// </summary>
    public static class TestApp
    {
        private static readonly object Lock = new object();

        public static void Start()
        {
            lock (Lock)
            {
                if (Resolver.IsSet)
                    return;

                var builder = new ContainerBuilder();
                builder.RegisterInstance(new CommunicationChecker()).As<IExceptionChecker>();
                Resolver.SetResolver(new AutofacResolver(builder.Build()));
            }
        }

        private sealed class CommunicationChecker : IExceptionChecker
        {
            public bool IsCommunicationException(Exception exception) => exception is HttpRequestException;
        }
    }
}
