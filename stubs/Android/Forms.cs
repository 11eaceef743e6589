// Stand-in for Xamarin.Forms' Android platform start (Forms.Init): installs the platform services
// without a screen: the main loop, timers, a phone's screen, system resources, effects, alerts.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Platform.Android;

namespace Xamarin.Forms
{
    public static class Forms
    {
        private static bool _servicesInstalled;

        /// <summary>
        /// The activity given to <see cref="Init"/>.
        /// </summary>
        public static global::Android.Content.Context Context { get; private set; }

        public static void Init(global::Android.Content.Context activity, global::Android.OS.Bundle bundle)
        {
            Context = activity;
            if (!_servicesInstalled)
            {
                _servicesInstalled = true;
                Device.PlatformServices = new AndroidPlatformServices();
                Device.Info = new PhoneDeviceInfo();
                // This always sets Phone, whereas Xamarin.Forms on Android chooses Phone or Tablet
                // from the screen's smallest width.
                Device.SetIdiom(TargetIdiom.Phone);
                Device.SetFlags(Device.Flags ?? Array.Empty<string>());
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                FormsAppCompatActivity.SubscribeAlerts();
                RegisterEffects();
            }
        }

        /// Registers every [ExportEffect] of the loaded assemblies under their [ResolutionGroupName].
        private static void RegisterEffects()
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic))
            {
                var effects = assembly.GetCustomAttributes<ExportEffectAttribute>().ToArray();
                var group = assembly.GetCustomAttributesData()
                    .FirstOrDefault(a => a.AttributeType == typeof(ResolutionGroupNameAttribute))?
                    .ConstructorArguments[0].Value as string;
                if (effects.Length > 0 && group != null)
                {
                    Registrar.RegisterEffects(group, effects);
                }
            }
        }

        private sealed class AndroidPlatformServices : IPlatformServices
        {
            private static readonly HttpClient _http = new HttpClient();

            public bool IsInvokeRequired => !MainLoop.IsMainThread;

            /// <summary>
            /// This is always light, whereas on Android the theme follows the system's night-mode
            /// setting.
            /// </summary>
            public OSAppTheme RequestedTheme => OSAppTheme.Light;

            public string RuntimePlatform => Device.Android;

            public void BeginInvokeOnMainThread(Action action) => MainLoop.Post(action);

            public Ticker CreateTicker() => new LoopTicker();

            public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

            public string GetHash(string input) => GetMD5Hash(input);

            public string GetMD5Hash(string input)
            {
                using var md5 = MD5.Create();
                return string.Concat(md5.ComputeHash(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));
            }

            /// <summary>
            /// Sizes of a phone's default text appearances, in device-independent units.
            /// </summary>
            public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
            {
                switch (size)
                {
                    case NamedSize.Micro: return 10;
                    case NamedSize.Caption: return 12;
                    case NamedSize.Medium: return 17;
                    case NamedSize.Large: return 22;
                    case NamedSize.Body: return 16;
                    case NamedSize.Subtitle: return 16;
                    case NamedSize.Title: return 24;
                    case NamedSize.Header: return 96;
                    default: return 14;
                }
            }

            public Color GetNamedColor(string name) => Color.Default;

            public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => new SizeRequest(Size.Zero);

            public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => _http.GetStreamAsync(uri, cancellationToken);

            /// <summary>
            /// This throws, whereas the real platform returns the app's isolated storage.
            /// </summary>
            public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on this device.");

            /// <summary>
            /// This only prints the address, whereas Android would open it with a view intent.
            /// </summary>
            public void OpenUriAction(Uri uri) => Console.WriteLine($"OPEN URI: {uri}");

            public void QuitApplication() => (Context as global::Android.App.Activity)?.Finish();

            public void StartTimer(TimeSpan interval, Func<bool> callback) => MainLoop.StartTimer(interval, callback);
        }

        /// Animation frames every 16 ms on the main loop while animations run.
        private sealed class LoopTicker : Ticker
        {
            private int _run;

            /// <summary>
            /// This uses a fixed 16 ms timer, whereas the real Android ticker is driven by the
            /// display's frames.
            /// </summary>
            protected override void EnableTimer()
            {
                var run = ++_run;
                MainLoop.StartTimer(TimeSpan.FromMilliseconds(16), () =>
                {
                    if (run == _run)
                    {
                        SendSignals();
                    }
                    return run == _run;
                });
            }

            protected override void DisableTimer() => _run++;
        }

        private sealed class PhoneDeviceInfo : DeviceInfo
        {
            public PhoneDeviceInfo()
            {
                CurrentOrientation = DeviceOrientation.Portrait;
            }

            /// <summary>
            /// This is a fixed screen, whereas the real device info reads the display's actual size
            /// and density.
            /// </summary>
            public override Size PixelScreenSize => new Size(1080, 2340);

            public override Size ScaledScreenSize => new Size(1080 / ScalingFactor, 2340 / ScalingFactor);

            public override double ScalingFactor => 2.75;
        }
    }

    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        /// <summary>
        /// This is empty, whereas the real provider fills in the Device.Styles text styles.
        /// </summary>
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
