// Stand-in for Xamarin.Forms: Xamarin.Forms.Internals (the device's hooks: main-thread queue, timers, alerts; Preserve; Registrar; name scopes).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Internals
{
	/// <summary>The device's hooks inside Xamarin.Forms: main-thread queue, timers, alerts, opened URIs, platform name.</summary>
	public static class DeviceHost
	{
		static readonly object _lock = new object();
		static readonly Queue<Action> _queue = new Queue<Action>();
		static readonly List<Timer> _timers = new List<Timer>();
		static readonly List<AlertRequest> _alerts = new List<AlertRequest>();
		static readonly List<Uri> _opened = new List<Uri>();
		static readonly AutoResetEvent _work = new AutoResetEvent(false);

		class Timer { public DateTime Due; public TimeSpan Interval; public Func<bool> Callback; }

		public static string RuntimePlatform { get; set; }
		public static SynchronizationContext MainContext { get; } = new MainSynchronizationContext();

		/// <summary>Raised when alerts change or an URI is opened.</summary>
		public static event Action Changed;

		public static void Post(Action action)
		{
			if (action == null) throw new ArgumentNullException(nameof(action));
			lock (_lock) _queue.Enqueue(action);
			_work.Set();
		}

		/// <summary>Runs one queued action on the calling (main) thread; false if none was queued.</summary>
		public static bool RunOne()
		{
			Action action;
			lock (_lock)
			{
				if (_queue.Count == 0) return false;
				action = _queue.Dequeue();
			}
			action();
			return true;
		}

		/// <summary>Queued actions plus timers due now.</summary>
		public static int Pending
		{
			get
			{
				var now = DateTime.UtcNow;
				lock (_lock) return _queue.Count + _timers.Count(t => t.Due <= now);
			}
		}


		/// <summary>Time until the next timer is due (zero if one is due now), null without timers.</summary>
		public static TimeSpan? NextTimerDue
		{
			get
			{
				lock (_lock)
				{
					if (_timers.Count == 0) return null;
					var d = _timers.Min(t => t.Due) - DateTime.UtcNow;
					return d < TimeSpan.Zero ? TimeSpan.Zero : d;
				}
			}
		}

		/// <summary>Blocks until an action is queued, a timer is due, or the timeout passes; true if there is work.</summary>
		public static bool WaitForWork(TimeSpan timeout)
		{
			var end = DateTime.UtcNow + timeout;
			while (true)
			{
				if (Pending > 0) return true;
				var left = end - DateTime.UtcNow;
				if (left <= TimeSpan.Zero) return false;
				var next = NextTimerDue;
				if (next.HasValue && next.Value < left) left = next.Value + TimeSpan.FromMilliseconds(1);
				_work.WaitOne(left);
			}
		}

		internal static void StartTimer(TimeSpan interval, Func<bool> callback)
		{
			if (callback == null) throw new ArgumentNullException(nameof(callback));
			lock (_lock) _timers.Add(new Timer { Due = DateTime.UtcNow + interval, Interval = interval, Callback = callback });
			_work.Set();
		}

		/// <summary>Runs the timers that are due (on the calling, main, thread); a timer whose callback returns true runs again after its interval.</summary>
		public static void RunDueTimers()
		{
			List<Timer> due;
			var now = DateTime.UtcNow;
			lock (_lock)
			{
				due = _timers.Where(t => t.Due <= now).OrderBy(t => t.Due).ToList();
				foreach (var t in due) _timers.Remove(t);
			}
			foreach (var t in due)
			{
				if (t.Callback())
				{
					t.Due = DateTime.UtcNow + t.Interval;
					lock (_lock) _timers.Add(t);
				}
			}
		}

		/// <summary>Forgets what an app run before in this process left: queued actions, timers and alerts (unanswered, as its process is gone).</summary>
		public static void Clear()
		{
			lock (_lock) { _queue.Clear(); _timers.Clear(); _alerts.Clear(); }
		}

		/// <summary>Open alerts and action sheets, oldest first; the top one is the last.</summary>
		public static IReadOnlyList<AlertRequest> Alerts { get { lock (_lock) return _alerts.ToList(); } }

		internal static void AddAlert(AlertRequest request)
		{
			lock (_lock) _alerts.Add(request);
			Changed?.Invoke();
		}

		internal static void RemoveAlert(AlertRequest request)
		{
			bool removed;
			lock (_lock) removed = _alerts.Remove(request);
			if (removed) Changed?.Invoke();
		}

		/// <summary>Device.OpenUri: calls this handler when set, else records the URI in OpenedUris.</summary>
		public static Action<Uri> OpenUriHandler { get; set; }



		internal static void OpenUri(Uri uri)
		{
			if (OpenUriHandler != null) { OpenUriHandler(uri); return; }
			lock (_lock) _opened.Add(uri);
			Changed?.Invoke();
		}

		sealed class MainSynchronizationContext : SynchronizationContext
		{
			public override void Post(SendOrPostCallback d, object state) => DeviceHost.Post(() => d(state));

			public override void Send(SendOrPostCallback d, object state)
			{
				if (Current == this) { d(state); return; }
				using (var done = new ManualResetEventSlim())
				{
					Exception error = null;
					DeviceHost.Post(() => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } });
					done.Wait();
					if (error != null) throw new TargetInvocationException(error);
				}
			}

			public override SynchronizationContext CreateCopy() => this;
		}
	}

	/// <summary>An alert (Page.DisplayAlert) or action sheet (Page.DisplayActionSheet) waiting for the device's answer.</summary>
	public class AlertRequest
	{
		public Page Sender;
		public string Title, Message;
		/// <summary>Alert: [accept?, cancel] (accept first). Sheet: [cancel?, destruction?, ...buttons].</summary>
		public IReadOnlyList<string> Buttons;
		public bool IsActionSheet;
		public string Accept, Cancel, Destruction;
		readonly TaskCompletionSource<bool> _alert;
		readonly TaskCompletionSource<string> _sheet;

		internal AlertRequest(Page sender, string title, string message, string accept, string cancel)
		{
			Sender = sender; Title = title; Message = message; Accept = accept; Cancel = cancel;
			var b = new List<string>();
			if (accept != null) b.Add(accept);
			if (cancel != null) b.Add(cancel);
			Buttons = b;
			_alert = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
		}

		internal AlertRequest(Page sender, string title, string cancel, string destruction, string[] buttons)
		{
			Sender = sender; Title = title; Cancel = cancel; Destruction = destruction; IsActionSheet = true;
			var b = new List<string>();
			if (cancel != null) b.Add(cancel);
			if (destruction != null) b.Add(destruction);
			if (buttons != null) b.AddRange(buttons.Where(x => x != null));
			Buttons = b;
			_sheet = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
		}

		internal Task<bool> AlertTask => _alert.Task;
		internal Task<string> SheetTask => _sheet.Task;

		/// <summary>Presses a button: an alert completes with true for accept; a sheet completes with the button's text. Removes it from DeviceHost.Alerts.</summary>
		public void Answer(int buttonIndex)
		{
			if (buttonIndex < 0 || buttonIndex >= Buttons.Count) throw new ArgumentOutOfRangeException(nameof(buttonIndex));
			DeviceHost.RemoveAlert(this);
			if (IsActionSheet) _sheet.TrySetResult(Buttons[buttonIndex]);
			else _alert.TrySetResult(Accept != null && buttonIndex == 0);
		}

		/// <summary>Dismisses it without a button (Android Back): an alert completes with false, a sheet with the cancel text (null without one).</summary>
		public void Dismiss()
		{
			DeviceHost.RemoveAlert(this);
			if (IsActionSheet) _sheet.TrySetResult(Cancel);
			else _alert.TrySetResult(false);
		}
	}

	[AttributeUsage(AttributeTargets.All)]
	public sealed class PreserveAttribute : Attribute
	{
		public bool AllMembers;
		public bool Conditional;
		public PreserveAttribute() { }
		public PreserveAttribute(bool allMembers, bool conditional) { AllMembers = allMembers; Conditional = conditional; }
	}


	/// <summary>Finds renderers exported with [assembly: ExportRenderer(typeof(View), typeof(Renderer))].</summary>
	public static class Registrar
	{
		public static HandlerRegistry Registered { get; } = new HandlerRegistry();
	}

	public class HandlerRegistry
	{
		readonly Dictionary<Type, Type> _handlers = new Dictionary<Type, Type>();
		readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();

		public void Register(Type viewType, Type handlerType) { lock (_handlers) _handlers[viewType] = handlerType; }

		/// <summary>The handler registered for the type or its nearest base type; null if none.</summary>
		public Type GetHandlerType(Type viewType)
		{
			lock (_handlers)
			{
				Scan();
				for (var t = viewType; t != null; t = t.BaseType)
					if (_handlers.TryGetValue(t, out var h)) return h;
				return null;
			}
		}

		void Scan()
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!_scanned.Add(a) || a.IsDynamic) continue;
				IEnumerable<HandlerAttribute> attrs;
				try { attrs = a.GetCustomAttributes<HandlerAttribute>().ToList(); } catch { continue; }
				foreach (var h in attrs) _handlers[h.TargetType] = h.HandlerType;
			}
		}
	}

	public interface INameScope
	{
		object FindByName(string name);
		void RegisterName(string name, object scopedElement);
		void UnregisterName(string name);
	}

	public class NameScope : INameScope
	{
		public static readonly BindableProperty NameScopeProperty = BindableProperty.CreateAttached("NameScope", typeof(INameScope), typeof(NameScope), null);
		readonly Dictionary<string, object> _names = new Dictionary<string, object>();

		public object FindByName(string name) => _names.TryGetValue(name, out var o) ? o : null;

		public void RegisterName(string name, object scopedElement)
		{
			if (_names.ContainsKey(name)) throw new ArgumentException("An element with the same key already exists in NameScope", nameof(name));
			_names[name] = scopedElement;
		}

		public void UnregisterName(string name) => _names.Remove(name);

		public static INameScope GetNameScope(BindableObject bindable) => (INameScope)bindable.GetValue(NameScopeProperty);
		public static void SetNameScope(BindableObject bindable, INameScope value) => bindable.SetValue(NameScopeProperty, value);
	}
}
