using Android.Content;
using AndroidX.Work;
using Autofac;
using Velvivio.Service.Background;
using Velvivio.Toolkit.Ioc;
using System;

namespace Velvivio.Droid.Services
{
    /// <summary>
    /// Worker running the periodic background service, once the resolver has been set up
    /// </summary>
    public class PeriodicWorkerDroid : Worker
    {
        public const string ID = "PeriodicWorker";

        public PeriodicWorkerDroid(Context context, WorkerParameters workerParameters) : base(context, workerParameters)
        {
        }

        public override ListenableWorker.Result DoWork()
        {
            try
            {
                // Runs nothing until the resolver has been set up, yet still reports success so
                // the schedule continues.
                if (Resolver.IsSet)
                {
                    var periodicBackground = Resolver.Resolve<IPeriodicBackgroundService>();
                    periodicBackground.Run();
                }

                return Result.InvokeSuccess();
            }
            catch (Exception)
            {
                // Must not affect the app
                return Result.InvokeFailure();
            }
        }
    }
}
