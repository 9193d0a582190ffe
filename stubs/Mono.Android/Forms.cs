// Stand-in for Xamarin.Forms' Android platform: sets Forms up headless, with no renderer, on a
// main thread whose queued work can be run until every handler has finished.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        /// <summary>
        /// Unlike Xamarin.Forms, which keeps the activity as the app's Android context, this
        /// ignores both arguments, so a call with nulls works here.
        /// </summary>
        public static void Init(Android.App.Activity activity, Android.OS.Bundle bundle)
        {
            SynchronizationContext.SetSynchronizationContext(Platform.Android.MainThread.Instance);
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
        }

        sealed class PhoneInfo : DeviceInfo
        {
            public override Size PixelScreenSize => new Size(1080, 1920);

            public override Size ScaledScreenSize => new Size(360, 640);

            public override double ScalingFactor => 3;
        }

        sealed class SystemResources : ISystemResourcesProvider
        {
            public IResourceDictionary GetSystemResources() => new ResourceDictionary();
        }

        sealed class PhoneTicker : Ticker
        {
            /// <summary>
            /// Neither hook starts anything, so animations driven by this ticker never get frames,
            /// unlike the Android ticker, which runs on the display's frames.
            /// </summary>
            protected override void EnableTimer()
            {
            }

            protected override void DisableTimer()
            {
            }
        }

        sealed class PlatformServices : IPlatformServices
        {
            public bool IsInvokeRequired => SynchronizationContext.Current != Platform.Android.MainThread.Instance;

            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => Platform.Android.MainThread.Instance.Post(_ => action(), null);

            public Ticker CreateTicker() => new PhoneTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));

            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
            {
                NamedSize.Micro => 10, NamedSize.Small => 14, NamedSize.Large => 22, _ => 18,
            };

            public Color GetNamedColor(string name) => Color.Default;

            public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) =>
                await new HttpClient().GetStreamAsync(uri, cancellationToken);

            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

            /// <summary>
            /// Only prints the URI; Android would start an activity to open it.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine("[Open] " + uri);

            public void StartTimer(TimeSpan interval, Func<bool> callback)
            {
                Timer timer = null;
                timer = new Timer(_ => BeginInvokeOnMainThread(() =>
                {
                    if (!callback())
                        timer.Dispose();
                }), null, interval, interval);
            }

            public void QuitApplication()
            {
            }

            /// <summary>
            /// Every native view measures 100 by 20 whatever the constraints; Android measures the
            /// real native control instead.
            /// </summary>
            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) =>
                new SizeRequest(new Size(100, 20));
        }
    }
}

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The main thread's queue. It counts the async handlers that have started and not finished,
    /// so the phone can run it until the app is idle again.
    /// </summary>
    public sealed class MainThread : SynchronizationContext
    {
        public static readonly MainThread Instance = new MainThread();

        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        int running;

        public override void Post(SendOrPostCallback callback, object state)
        {
            lock (queue)
            {
                queue.Enqueue((callback, state));
                Monitor.Pulse(queue);
            }
        }

        public override void Send(SendOrPostCallback callback, object state) => callback(state);

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref running);
            lock (queue)
                Monitor.Pulse(queue);
        }

        public void RunUntilIdle()
        {
            while (true)
            {
                (SendOrPostCallback callback, object state) work;
                lock (queue)
                {
                    while (queue.Count == 0)
                    {
                        if (Volatile.Read(ref running) == 0)
                            return;
                        Monitor.Wait(queue);
                    }
                    work = queue.Dequeue();
                }
                work.callback(work.state);
            }
        }
    }

    public class FormsAppCompatActivity : global::Android.App.Activity
    {
        /// <summary>
        /// Shows the app's main page as a renderer would: the Shell's content page is created,
        /// every page is enabled for the platform, and each alert is shown and answered.
        /// </summary>
        protected void LoadApplication(Application application)
        {
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                Console.WriteLine($"[Alert] {alert.Title}: {alert.Message} [{alert.Accept ?? alert.Cancel}]");
                alert.SetResult(alert.Accept != null);
            });
            application.DescendantAdded += (sender, e) =>
            {
                if (e.Element is VisualElement element)
                    element.IsPlatformEnabled = true;
            };
            application.MainPage.IsPlatformEnabled = true;
            if (application.MainPage is Shell shell)
                ((IShellContentController)shell.CurrentItem.CurrentItem.CurrentItem).GetOrCreateContent().IsPlatformEnabled = true;
            application.SendStart();
        }
    }
}
