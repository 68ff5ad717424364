/*
 * Pair of asynchronous hooks, a pre-init returning a bool and a post-init, created only through
 * three static factories. Any hook that is omitted or passed as null becomes a no-op. The pre-init
 * then completes with true and the post-init completes at once, so callers can invoke both hooks
 * without null checks.
 */
using System;
using System.Threading.Tasks;


namespace Velvivio.Model.View
{
    public class CustomInitialization
    {
        public Func<Task<bool>> PreInit { get; }
        public Func<Task> PostInit { get; }

        private CustomInitialization(Func<Task<bool>> preInit, Func<Task> postInit)
        {
            PreInit = preInit ?? (() => Task.FromResult(true));
            PostInit = postInit ?? (() => Task.CompletedTask);
        }

        private CustomInitialization(Func<Task<bool>> preInit) : this(preInit, null) {}

        private CustomInitialization(Func<Task> postInit) : this(null, postInit) {}

        public static CustomInitialization Create(Func<Task<bool>> preInit, Func<Task> postInit) => new CustomInitialization(preInit, postInit);
        public static CustomInitialization CreatePreInit(Func<Task<bool>> preInit) => new CustomInitialization(preInit);
        public static CustomInitialization CreatePostInit(Func<Task> postInit) => new CustomInitialization(postInit);
    }
}
