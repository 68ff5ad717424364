/*
 * Static, process-wide holder for one IResolver, which must be installed through SetResolver
 * before any Resolve call.
 */
using System;
using Autofac;

namespace Velvivio.Toolkit.Ioc {
    public static class Resolver {
        static IResolver _instance;

        /// <summary>
        /// Getting before a resolver is set throws; setting while one is present throws, so a
        /// second SetResolver fails.
        /// </summary>
        static IResolver Instance {
            get {
                if (!IsSet) {
                    throw new InvalidOperationException("IResolver has not been set. Please set it by calling Resolver.SetResolver(resolver) method.");
                }

                return _instance;
            }

            set {
                if (IsSet) {
                    throw new InvalidOperationException("IResolver can only be set once. If this was intentional you should call Reset method first.");
                }

                _instance = value;
            }
        }

        /// <summary>
        /// Passing null to SetResolver leaves IsSet false, so a real resolver can still be set
        /// afterwards.
        /// </summary>
        public static bool IsSet => _instance != null;

        public static void SetResolver(IResolver resolver) {
            Instance = resolver;
        }

        public static T Resolve<T>(params NamedParameter[] parameters) where T : class {
            return Instance.Resolve<T>(parameters);
        }
    }
}
