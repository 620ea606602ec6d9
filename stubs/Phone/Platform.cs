// Stand-in for the phone's platform part of Xamarin.Forms (what MainActivity or AppDelegate sets
// up): one UI thread with its main loop, the animation ticker, and the platform services.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Phone
{
    /// <summary>
    /// The UI thread's main loop. Await continuations and BeginInvokeOnMainThread come back to it,
    /// and async void handlers report to it while they run.
    /// </summary>
    class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();
        int running;

        public Thread Thread { get; } = Thread.CurrentThread;
        public PhoneTicker Ticker { get; } = new PhoneTicker();

        public override void Post(SendOrPostCallback d, object state) => queue.Add(() => d(state));

        public override void OperationStarted() => Interlocked.Increment(ref running);

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref running);
            queue.Add(() => { });
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>
        /// Runs the UI thread's work until it is idle: nothing queued, no async handler still
        /// running and no animation running.
        /// </summary>
        public void RunUntilIdle()
        {
            while (true)
            {
                if (queue.TryTake(out var work))
                {
                    work();
                    continue;
                }
                if (!Ticker.Running && Volatile.Read(ref running) == 0)
                    return;
                if (queue.TryTake(out work, Ticker.Running ? 16 : 50))
                    work();
                if (Ticker.Running)
                    Ticker.Tick();
            }
        }
    }

    /// <summary>
    /// Drives Xamarin.Forms animations from the main loop, at the real time elapsed.
    /// </summary>
    class PhoneTicker : Ticker
    {
        public bool Running { get; private set; }

        protected override void EnableTimer() => Running = true;

        protected override void DisableTimer() => Running = false;

        public void Tick() => SendSignals(-1);
    }

    class PlatformServices : IPlatformServices
    {
        readonly MainLoop loop;

        public PlatformServices(MainLoop loop)
        {
            this.loop = loop;
        }

        public bool IsInvokeRequired => Thread.CurrentThread != loop.Thread;

        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => loop.Post(_ => action(), null);

        public Ticker CreateTicker() => loop.Ticker;

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => throw new NotSupportedException();

        public string GetMD5Hash(string input) => throw new NotSupportedException();

        public Color GetNamedColor(string name) => Color.Default;

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes)
        {
            switch (size)
            {
                case NamedSize.Micro: return 10;
                case NamedSize.Small: return 12;
                case NamedSize.Large: return 22;
                default: return 16;
            }
        }

        /// <summary>
        /// What the phone's native controls ask for: text 8 wide a character and 20 high a line,
        /// input boxes and buttons 40 high.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double width = double.IsInfinity(widthConstraint) ? Screen.Width : widthConstraint;
            switch (view)
            {
                case Label label:
                    double textWidth = (label.Text ?? "").Length * 8;
                    return new SizeRequest(new Size(Math.Min(textWidth, width), 20 * Math.Max(1, Math.Ceiling(textWidth / width))));
                case Button button:
                    return new SizeRequest(new Size((button.Text ?? "").Length * 8 + 32, 40));
                case Image image:
                    return new SizeRequest(image.Source == null ? Size.Zero : new Size(100, 100));
                default:
                    return new SizeRequest(new Size(width, 40));
            }
        }

        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();

        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();

        public void OpenUriAction(Uri uri) => throw new NotSupportedException();

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => loop.Post(__ => { if (!callback()) timer.Dispose(); }, null), null, interval, interval);
        }

        public void QuitApplication() => Environment.Exit(0);
    }

    class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Screen.Width, Screen.Height);

        public override Size ScaledScreenSize => PixelScreenSize;

        public override double ScalingFactor => 1;
    }

    class SystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
