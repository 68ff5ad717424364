using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using AndroidX.Work;
using Plugin.LocalNotification;
using Velvivio.Core;
using Velvivio.Droid.Services;
using System;
using Xamarin.Forms;

// The shared effects resolve as "Velvivio.<name>".
[assembly: ResolutionGroupName("Velvivio")]
// Shows the TabBadge values the shared pages set on their tabs.
[assembly: ExportRenderer(typeof(TabbedPage), typeof(Plugin.Badge.Droid.BadgedTabbedPageRenderer))]

namespace Velvivio.Droid
{
    [Activity(Label = "Velvivio", Icon = "@mipmap/icon", Theme = "@style/MainTheme", MainLauncher = true, LaunchMode = LaunchMode.SingleTop,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.UiMode | ConfigChanges.ScreenLayout | ConfigChanges.SmallestScreenSize)]
    public class MainActivity : global::Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            Xamarin.Essentials.Platform.Init(this, savedInstanceState);
            global::Xamarin.Forms.Forms.Init(this, savedInstanceState);
            Rg.Plugins.Popup.Popup.Init(this);
            FFImageLoading.Forms.Platform.CachedImageRenderer.Init(true);
            Plugin.Iconize.Iconize.With(new Plugin.Iconize.Fonts.FontAwesomeModule());
            FormsPlugin.Iconize.Droid.IconControls.Init();
            LocalNotificationCenter.CreateNotificationChannel();

            // The services use Platform.CurrentActivity or the application context, so none needs
            // arguments; KeyboardServiceDroid hooks this activity's window when created.
            LoadApplication(new VelvivioApp(
                new UserNotificationDroid(),
                new ApplicationBadgeDroid(),
                new PrintService(),
                new MailService(),
                new LauncherServiceDroid(),
                new KeyboardServiceDroid(),
                new EnvironmentDroid(),
                new Services.Connectivity(),
                new ExceptionCheckerDroid(),
                new ApplicationStoreManagerDroid()));

            // A tap on a notification that started the app reaches the handler the app subscribed.
            LocalNotificationCenter.NotifyNotificationTapped(Intent);

            // 15 minutes is the shortest interval WorkManager allows; Keep leaves a scheduled run
            // in place across launches.
            var request = PeriodicWorkRequest.Builder.From<PeriodicWorkerDroid>(TimeSpan.FromMinutes(15)).Build();
            WorkManager.GetInstance(this).EnqueueUniquePeriodicWork(PeriodicWorkerDroid.ID, ExistingPeriodicWorkPolicy.Keep, request);
        }

        protected override void OnNewIntent(Intent intent)
        {
            LocalNotificationCenter.NotifyNotificationTapped(intent);
            base.OnNewIntent(intent);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
