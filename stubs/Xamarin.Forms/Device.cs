// Stand-in for Xamarin.Forms: Device, DependencyService, MessagingCenter and the export attributes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
	[Obsolete] public enum TargetPlatform { Other, iOS, Android, WinPhone, Windows }

	public static class Device
	{
		public const string iOS = "iOS";
		public const string Android = "Android";
		public const string UWP = "UWP";
		public const string macOS = "macOS";
		public const string GTK = "GTK";
		public const string Tizen = "Tizen";
		public const string WPF = "WPF";

		/// <summary>Set by the platform (Forms.Init sets "Android").</summary>
		public static string RuntimePlatform => DeviceHost.RuntimePlatform;

		[Obsolete("TargetPlatform is obsolete as of version 2.3.4. Please use RuntimePlatform instead.")]
		public static TargetPlatform OS => RuntimePlatform == iOS ? TargetPlatform.iOS : RuntimePlatform == Android ? TargetPlatform.Android : TargetPlatform.Other;


		/// <summary>Queues the action on the device's main loop.</summary>
		public static void BeginInvokeOnMainThread(Action action) => DeviceHost.Post(action);

		/// <summary>Runs the callback on the main loop every interval while it returns true (real time).</summary>
		public static void StartTimer(TimeSpan interval, Func<bool> callback) => DeviceHost.StartTimer(interval, callback);

		public static void OpenUri(Uri uri) => DeviceHost.OpenUri(uri);

		public static double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => GetNamedSize(size, targetElementType);

		/// <summary>
		/// The sizes are fixed here: Micro 10, Small 14, Medium 17, Large 22, and 14 for any other
		/// value such as Default. The same numbers come back for every platform and element type,
		/// and the overload above ignores useOldSizes. Xamarin.Forms asks the platform for these
		/// sizes instead.
		/// </summary>
		public static double GetNamedSize(NamedSize size, Type targetElementType)
		{
			switch (size)
			{
				case NamedSize.Micro: return 10;
				case NamedSize.Small: return 14;
				case NamedSize.Medium: return 17;
				case NamedSize.Large: return 22;
				default: return 14;
			}
		}

		public static double GetNamedSize(NamedSize size, Element targetElement) => GetNamedSize(size, targetElement?.GetType());

		[Obsolete("OnPlatform is obsolete as of version 2.3.4. Please use 'switch (Device.RuntimePlatform)' instead.")]
		public static T OnPlatform<T>(T iOS, T Android, T WinPhone)
			=> RuntimePlatform == Device.iOS ? iOS : RuntimePlatform == Device.Android ? Android : WinPhone;

		[Obsolete("OnPlatform is obsolete as of version 2.3.4. Please use 'switch (Device.RuntimePlatform)' instead.")]
		public static void OnPlatform(Action iOS = null, Action Android = null, Action WinPhone = null, Action Default = null)
		{
			var a = RuntimePlatform == Device.iOS ? iOS : RuntimePlatform == Device.Android ? Android : WinPhone;
			(a ?? Default)?.Invoke();
		}
	}

	public enum DependencyFetchTarget { GlobalInstance, NewInstance }

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public class DependencyAttribute : Attribute
	{
		public DependencyAttribute(Type implementorType) { Implementor = implementorType; }
		internal Type Implementor { get; }
	}

	public static class DependencyService
	{
		static readonly object _lock = new object();
		static readonly List<Type> _types = new List<Type>();
		static readonly Dictionary<Type, Type> _implementations = new Dictionary<Type, Type>();
		static readonly Dictionary<Type, object> _globals = new Dictionary<Type, object>();
		static readonly HashSet<Assembly> _scanned = new HashSet<Assembly>();

		/// <summary>The implementation of T registered with Register or [assembly: Dependency] (loaded assemblies are scanned); null if none.</summary>
		public static T Get<T>(DependencyFetchTarget fetchTarget = DependencyFetchTarget.GlobalInstance) where T : class
		{
			lock (_lock)
			{
				var impl = Find(typeof(T));
				if (impl == null) { Scan(); impl = Find(typeof(T)); }
				if (impl == null) return null;
				if (fetchTarget == DependencyFetchTarget.NewInstance) return (T)Activator.CreateInstance(impl, true);
				if (!_globals.TryGetValue(typeof(T), out var instance))
					_globals[typeof(T)] = instance = Activator.CreateInstance(impl, true);
				return (T)instance;
			}
		}

		public static void Register<T>() where T : class
		{
			lock (_lock) if (!_types.Contains(typeof(T))) _types.Add(typeof(T));
		}

		public static void Register<T, TImpl>() where T : class where TImpl : class, T
		{
			lock (_lock) { _implementations[typeof(T)] = typeof(TImpl); _globals.Remove(typeof(T)); }
		}

		static Type Find(Type target)
		{
			if (_implementations.TryGetValue(target, out var impl)) return impl;
			impl = _types.FirstOrDefault(t => target.IsAssignableFrom(t));
			if (impl != null) _implementations[target] = impl;
			return impl;
		}

		static void Scan()
		{
			foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
			{
				if (!_scanned.Add(a) || a.IsDynamic) continue;
				var name = a.GetName().Name ?? "";
				if (name.StartsWith("System.") || name.StartsWith("Microsoft.") || name == "mscorlib" || name == "netstandard") continue;
				IEnumerable<DependencyAttribute> attrs;
				try { attrs = a.GetCustomAttributes<DependencyAttribute>().ToList(); } catch (Exception) { continue; }
				foreach (var d in attrs) if (d.Implementor != null && !_types.Contains(d.Implementor)) _types.Add(d.Implementor);
			}
		}
	}

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
	public abstract class HandlerAttribute : Attribute
	{
		protected HandlerAttribute(Type handler, Type target) { HandlerType = handler; TargetType = target; }
		internal Type HandlerType { get; }
		internal Type TargetType { get; }
	}

	/// <summary>[assembly: ExportRenderer(typeof(Element), typeof(Renderer))]; Internals.Registrar.Registered.GetHandlerType finds it.</summary>
	public sealed class ExportRendererAttribute : HandlerAttribute
	{
		public ExportRendererAttribute(Type handler, Type target) : base(target, handler) { }
	}

}
