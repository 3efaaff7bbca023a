// Stand-in for the device that runs the app: the phone's main loop, its activities, its disk, its media store, its clipboard, and a
// finger (commands) for a person on stdin or for tests in-process. The screen it prints is in Screen.cs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Provider;
using Android.Views;
using Plugin.Connectivity;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;
using DiagnosticListener = System.Diagnostics.DiagnosticListener;

namespace PhoneDevice
{
    public partial class Phone
    {
        public static Phone Current { get; private set; }

        // The phone's disk (files dir, external files dir): kept across runs.
        public string Dir { get; }
        public Assembly App { get; }
        public Manifest Manifest { get; }
        public bool Running => running;
        public List<string> Crashes { get; } = new List<string>();
        public string Clipboard { get; private set; }
        // "camera" or "album" while the app waits for a photo, else null.
        public string PhotoAsked => photo?.Kind;
        // The app is idle once nothing ran for this long and no HTTP request is in flight.
        public TimeSpan Quiet { get; set; } = TimeSpan.FromMilliseconds(120);
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        internal readonly List<ProgressDialog> Dialogs = new List<ProgressDialog>();
        readonly List<Activity> activities = new List<Activity>();
        readonly List<string> news = new List<string>();
        volatile bool running = true;
        volatile bool working;
        long busy = DateTime.UtcNow.Ticks;
        Thread main;
        PhotoAsk photo;

        class PhotoAsk { public Activity Caller; public int Code; public string Kind; public Android.Net.Uri Output; }

        // The media store: content://media/external/images/media/N is the N-th photo chosen in the album.
        const string MediaUri = "content://media/external/images/media/";
        readonly List<string> media = new List<string>();
        internal string MediaFile(string uri) =>
            uri.StartsWith(MediaUri) && int.TryParse(uri.Substring(MediaUri.Length), out var n) && n >= 1 && n <= media.Count ? media[n - 1] : null;

        Phone(Assembly app, string dir)
        {
            App = app;
            Dir = Path.GetFullPath(dir);
            Manifest = Manifest.Read(Path.GetDirectoryName(app.Location));
        }

        // Turns the phone on and launches the app's MainLauncher activity; returns once the first screen shows.
        public static Phone Start(Assembly app = null, string dir = null)
        {
            Current?.Stop();
            DeviceHost.Clear();
            dir = dir ?? Environment.GetEnvironmentVariable("DAILI_DEVICE_DIR")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".daili-device");
            var phone = Current = new Phone(app ?? Assembly.GetEntryAssembly(), dir);
            Listen();
            phone.main = new Thread(phone.Loop) { IsBackground = true, Name = "main" };
            phone.main.Start();
            phone.OnMain(() =>
            {
                // What an app run before in this process left on the screen goes with it.
                foreach (var popup in PopupNavigation.PopupStack) PopupNavigation.RemovePageAsync(popup, false);
                var launcher = phone.App.GetTypes().FirstOrDefault(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true)
                    ?? throw new InvalidOperationException("no activity with MainLauncher = true in " + phone.App.GetName().Name);
                phone.StartActivity(null, new Intent(null, launcher), -1);
                return 0;
            });
            phone.Print(null);
            return phone;
        }

        // Runs the phone for a person: commands from input, screens to output, until quit, the end of input or the app ends.
        public static void Run(TextReader input, TextWriter output, Assembly app = null, string dir = null)
        {
            if (output == Console.Out) Console.OutputEncoding = Encoding.UTF8;
            var echo = input != Console.In || Console.IsInputRedirected;
            var phone = Start(app ?? Assembly.GetEntryAssembly(), dir);
            output.WriteLine(phone.Text);
            string line;
            while (phone.Running && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (echo) output.WriteLine("> " + line);
                output.WriteLine(phone.Do(line));
            }
            phone.Stop();
        }

        public void Stop()
        {
            running = false;
            if (Thread.CurrentThread != main) main?.Join(1000);
        }

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(DeviceHost.MainContext);
            while (running)
            {
                if (!DeviceHost.WaitForWork(TimeSpan.FromMilliseconds(50))) continue;
                working = true;
                try
                {
                    if (!DeviceHost.RunOne()) DeviceHost.RunDueTimers();
                }
                catch (Exception e)
                {
                    Crash(e);
                }
                working = false;
                Interlocked.Exchange(ref busy, DateTime.UtcNow.Ticks);
            }
        }

        void Crash(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Console.Error.WriteLine("crash: " + e);
            lock (news)
            {
                Crashes.Add(e.ToString());
                news.Add($"crash: {e.GetType().Name}: {e.Message}");
            }
        }

        T OnMain<T>(Func<T> f)
        {
            if (Thread.CurrentThread == main) return f();
            if (!running) throw new InvalidOperationException("the app is closed");
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                DeviceHost.Post(() => { try { result = f(); } catch (Exception e) { error = e; } finally { done.Set(); } });
                if (!done.Wait(Timeout)) throw new TimeoutException("the main thread did not answer");
            }
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        // Waits until the app is idle: the main thread waits for work with nothing queued or due, no HTTP request in flight, no queued
        // thread-pool work, and quiet for a moment. (Busy pool threads are not counted: a test host or an in-process server keeps some.)
        void Settle()
        {
            var end = DateTime.UtcNow + Timeout;
            while (running && DateTime.UtcNow < end)
            {
                var now = DateTime.UtcNow.Ticks;
                if (working || ThreadPool.PendingWorkItemCount > 0 || DeviceHost.Pending > 0 || Volatile.Read(ref http) > 0)
                    Interlocked.Exchange(ref busy, now);
                else if (now - Interlocked.Read(ref busy) > Quiet.Ticks && now - Interlocked.Read(ref httpDone) > Quiet.Ticks)
                    return;
                Thread.Sleep(5);
            }
        }

        // HTTP requests in flight, counted through the HttpClient's diagnostics.
        static int http;
        static long httpDone;
        static bool listening;

        static void Listen()
        {
            if (listening) return;
            listening = true;
            DiagnosticListener.AllListeners.Subscribe(new Observer<DiagnosticListener>(l =>
            {
                if (l.Name != "HttpHandlerDiagnosticListener") return;
                l.Subscribe(new Observer<KeyValuePair<string, object>>(e =>
                {
                    if (e.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref http);
                    else if (e.Key == "System.Net.Http.HttpRequestOut.Stop")
                    {
                        Interlocked.Exchange(ref httpDone, DateTime.UtcNow.Ticks);
                        Interlocked.Decrement(ref http);
                    }
                }), (name, a, b) => name.StartsWith("System.Net.Http.HttpRequestOut"));
            }));
        }

        class Observer<T> : IObserver<T>
        {
            readonly Action<T> next;
            public Observer(Action<T> next) { this.next = next; }
            public void OnNext(T value) => next(value);
            public void OnError(Exception error) { }
            public void OnCompleted() { }
        }

        // What the app asks of the phone.

        internal void Toast(string text)
        {
            lock (news) news.Add("toast: " + text);
        }

        internal void Copy(string text)
        {
            lock (news) { Clipboard = text; news.Add("clipboard: " + text); }
        }

        internal void StartActivity(Context from, Intent intent, int requestCode)
        {
            // Intents naming a class launch on the main loop. Camera and pick intents only record
            // a pending request, which the photo or back command answers later. Any other
            // unhandled intent throws InvalidOperationException, where Android throws
            // ActivityNotFoundException.
            if (intent.Component != null)
                DeviceHost.Post(() => Launch(intent));
            else if (intent.Action == MediaStore.ActionImageCapture || intent.Action == Intent.ActionPick)
            {
                photo = new PhotoAsk { Caller = from as Activity, Code = requestCode, Kind = intent.Action == Intent.ActionPick ? "album" : "camera",
                    Output = intent.Extra(MediaStore.ExtraOutput) as Android.Net.Uri };
            }
            else if (intent.Action == Intent.ActionView && intent.Data != null)
                lock (news) news.Add("opened: " + intent.Data + (intent.Type == null ? "" : " as " + intent.Type));
            else
                throw new InvalidOperationException("No Activity found to handle Intent { act=" + intent.Action + " }");
        }

        // As Android: A.OnPause, B.OnCreate/OnStart/OnResume, A.OnStop (and A goes if it is NoHistory).
        void Launch(Intent intent)
        {
            var top = activities.LastOrDefault();
            var activity = (Activity)Activator.CreateInstance(intent.Component);
            activity.Intent = intent;
            top?.Pause();
            activities.Add(activity);
            activity.Create();
            activity.Start();
            activity.Resume();
            if (top == null) return;
            top.Stop();
            if (top.GetType().GetCustomAttribute<ActivityAttribute>()?.NoHistory == true && !top.IsFinishing)
            {
                top.IsFinishing = true;
                activities.Remove(top);
                top.Destroy();
            }
        }

        internal void Finish(Activity activity)
        {
            if (activity.IsFinishing) return;
            activity.IsFinishing = true;
            DeviceHost.Post(() => Close(activity));
        }

        // As Android: B.OnPause, A.OnStart/OnResume, B.OnStop, B.OnDestroy; no activity left ends the app.
        void Close(Activity activity)
        {
            var index = activities.IndexOf(activity);
            if (index < 0) return;
            var top = index == activities.Count - 1;
            if (top) activity.Pause();
            activities.RemoveAt(index);
            var next = activities.LastOrDefault();
            if (top && next != null)
            {
                next.Start();
                next.Resume();
            }
            if (top) activity.Stop();
            activity.Destroy();
            // Finishing the last activity stops the phone's loop and ends the app, while on
            // Android the process can outlive its last activity.
            if (activities.Count == 0) running = false;
        }

        // The finger.

        public IReadOnlyList<Item> Screen { get; private set; } = new List<Item>();
        public string Text { get; private set; }

        // Runs one command (see Commands) and returns the screen once the app is idle again.
        public string Do(string command)
        {
            var words = command.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return Print(null);
            var verb = words[0].ToLowerInvariant();
            var rest = words.Length > 1 ? words[1].Trim() : "";
            if (!running) return Text = "(app closed)";
            string reply;
            try
            {
                switch (verb)
                {
                    case "screen": reply = null; break;
                    case "quit": Stop(); return Text = "(app closed)";
                    case "wait":
                        if (!double.TryParse(rest.Length == 0 ? "1" : rest, NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds))
                            throw new CommandException("wait SECONDS");
                        Thread.Sleep(TimeSpan.FromSeconds(seconds));
                        reply = null;
                        break;
                    default: reply = OnMain(() => Act(verb, rest)); break;
                }
            }
            catch (CommandException e) { reply = e.Message; }
            catch (TimeoutException e) { reply = e.Message; }
            catch (Exception e) { Crash(e); reply = null; }
            return Print(reply);
        }

        // Taps the first element on the screen whose text contains text (an exact match first).
        public string Tap(string text)
        {
            var item = Find(text) ?? throw new InvalidOperationException($"nothing on the screen says \"{text}\":\n{Text}");
            return Do("tap " + item.Number);
        }

        public Item Find(string text) =>
            Screen.FirstOrDefault(i => i.Text == text) ?? Screen.FirstOrDefault(i => i.Text != null && i.Text.Contains(text));

        string Act(string verb, string rest)
        {
            var args = rest.Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i) => args.Length > i ? args[i] : throw new CommandException($"{verb}: missing argument");
            switch (verb)
            {
                case "tap": return Tap(int.TryParse(rest, NumberStyles.None, CultureInfo.InvariantCulture, out _) ? Item(rest) : Find(rest) ?? throw new CommandException($"nothing on the screen says \"{rest}\""));
                case "type": return TypeText(Item(Arg(0)), args.Length > 1 ? args[1] : "");
                case "return": return Return(Item(Arg(0)));
                case "pick": return Pick(Item(Arg(0)), Arg(1));
                case "refresh": return Refresh(Item(Arg(0)));
                case "end": return End(Item(Arg(0)));
                case "swipe":
                    return args.Length == 1 ? Swipe(null, Arg(0)) : Swipe(Item(Arg(0)), Arg(1));
                case "drag":
                    var d = (args.Length > 1 ? args[1] : "-300").Split(' ', StringSplitOptions.RemoveEmptyEntries)
                        .Select(x => float.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out var f) ? f : throw new CommandException("drag N [DX [DY]]")).ToArray();
                    return Drag(Item(Arg(0)), d[0], d.Length > 1 ? d[1] : 0);
                case "back": return Back();
                case "photo": return Photo(rest.Trim('"'));
                case "home": // Home, then the app's icon again: the top activity stops and starts (resumes)
                    var top = activities.LastOrDefault() ?? throw new CommandException("no activity");
                    // Android calls onRestart before onStart when a stopped activity comes back;
                    // this device has no such step.
                    top.Pause(); top.Stop(); top.Start(); top.Resume();
                    return null;
                case "network":
                    if (rest != "on" && rest != "off") throw new CommandException("network on|off");
                    CrossConnectivity.SetConnected(rest == "on");
                    return null;
                default:
                    throw new CommandException($"unknown command \"{verb}\"; commands: " + Commands);
            }
        }

        public const string Commands = "tap N|TEXT, type N TEXT, return N, pick N ITEM, refresh N, end N, swipe [N] left|right, "
            + "drag N [DX [DY]], back, home, photo PATH, network off|on, wait SECONDS, screen, quit";

        Item Item(string number)
        {
            if (!int.TryParse(number, out var n)) throw new CommandException($"\"{number}\" is not an element number");
            return Screen.FirstOrDefault(i => i.Number == n) ?? throw new CommandException($"no element {n} on the screen");
        }

        string Back()
        {
            // Back goes to the newest alert, then to a pending photo request, then to the top
            // activity. Open ProgressDialogs are passed over, unlike Android, where Back cancels a
            // cancelable dialog first.
            var alert = DeviceHost.Alerts.LastOrDefault();
            if (alert != null) { alert.Dismiss(); return null; }
            if (photo != null) return AnswerPhoto(null);
            var top = activities.LastOrDefault();
            if (top == null) return "no activity";
            var down = new KeyEvent(KeyEventActions.Down, Keycode.Back);
            top.OnKeyDown(Keycode.Back, down);
            top.OnKeyUp(Keycode.Back, new KeyEvent(KeyEventActions.Up, Keycode.Back) { IsTracking = down.IsTracking });
            return null;
        }

        string Photo(string path)
        {
            if (photo == null) throw new CommandException("nothing asks for a photo");
            if (!File.Exists(path)) throw new CommandException("no such file: " + path);
            return AnswerPhoto(Path.GetFullPath(path));
        }

        string AnswerPhoto(string path)
        {
            var ask = photo;
            photo = null;
            Intent data = null;
            if (path != null && ask.Kind == "album")
            {
                // As Android: the album answers with the photo's content:// Uri in the media store, not its file.
                if (!media.Contains(path)) media.Add(path);
                data = new Intent { Data = Android.Net.Uri.Parse(MediaUri + (media.IndexOf(path) + 1)) };
            }
            else if (path != null && ask.Output != null)
                File.Copy(path, ask.Output.Path, true); // the camera writes the photo to the output file, no data Uri
            else if (path != null)
                data = new Intent(); // without an output: no data Uri, only a thumbnail in the extras (which nothing here reads)
            ask.Caller?.ActivityResult(ask.Code, path == null ? Result.Canceled : Result.Ok, data);
            return null;
        }

        class CommandException : Exception
        {
            public CommandException(string message) : base(message) { }
        }
    }

    // The app's manifest, shipped beside it (AndroidManifest.xml): package name and version.
    public class Manifest
    {
        public string Package { get; private set; }
        public string VersionName { get; private set; }

        internal static Manifest Read(string dir)
        {
            var root = XDocument.Load(Path.Combine(dir, "AndroidManifest.xml")).Root;
            XNamespace android = "http://schemas.android.com/apk/res/android";
            return new Manifest
            {
                Package = (string)root.Attribute("package"),
                VersionName = (string)root.Attribute(android + "versionName"),
            };
        }
    }
}
