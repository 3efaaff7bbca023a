// Stand-in for Xamarin.Forms: bindable properties, bindable objects and bindings.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Xamarin.Forms
{
	public enum BindingMode { Default, TwoWay, OneWay, OneWayToSource, OneTime }

	public interface IValueConverter
	{
		object Convert(object value, Type targetType, object parameter, CultureInfo culture);
		object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
	}

	public sealed class BindableProperty
	{
		public delegate void BindingPropertyChangedDelegate(BindableObject bindable, object oldValue, object newValue);
		public delegate void BindingPropertyChangedDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
		public delegate void BindingPropertyChangingDelegate(BindableObject bindable, object oldValue, object newValue);
		public delegate void BindingPropertyChangingDelegate<in TPropertyType>(BindableObject bindable, TPropertyType oldValue, TPropertyType newValue);
		public delegate object CoerceValueDelegate(BindableObject bindable, object value);
		public delegate TPropertyType CoerceValueDelegate<TPropertyType>(BindableObject bindable, TPropertyType value);
		public delegate object CreateDefaultValueDelegate(BindableObject bindable);
		public delegate TPropertyType CreateDefaultValueDelegate<in TDeclarer, TPropertyType>(TDeclarer bindable);
		public delegate bool ValidateValueDelegate(BindableObject bindable, object value);
		public delegate bool ValidateValueDelegate<in TPropertyType>(BindableObject bindable, TPropertyType value);

		public static readonly object UnsetValue = new object();

		public string PropertyName { get; }
		public Type ReturnType { get; }
		public Type DeclaringType { get; }
		public object DefaultValue { get; }
		public BindingMode DefaultBindingMode { get; }
		public bool IsReadOnly { get; }
		internal ValidateValueDelegate ValidateValue;
		internal BindingPropertyChangedDelegate PropertyChanged;
		internal BindingPropertyChangingDelegate PropertyChanging;
		internal CoerceValueDelegate CoerceValue;
		internal CreateDefaultValueDelegate DefaultValueCreator;

		BindableProperty(string propertyName, Type returnType, Type declaringType, object defaultValue, BindingMode defaultBindingMode,
			ValidateValueDelegate validateValue, BindingPropertyChangedDelegate propertyChanged, BindingPropertyChangingDelegate propertyChanging,
			CoerceValueDelegate coerceValue, CreateDefaultValueDelegate defaultValueCreator, bool isReadOnly)
		{
			if (propertyName == null) throw new ArgumentNullException(nameof(propertyName));
			// declaringType is not checked in this stub, so a null one is kept, whereas
			// Xamarin.Forms throws ArgumentNullException for a null declaringType as it does for
			// the two checked here.
			if (returnType == null) throw new ArgumentNullException(nameof(returnType));
			if (defaultBindingMode == BindingMode.Default) defaultBindingMode = BindingMode.OneWay;
			// A non-null default that TryConvert cannot turn into returnType is kept unchanged in
			// this stub, whereas Xamarin.Forms throws ArgumentException for a default value that
			// does not match the return type.
			if (defaultValue == null && returnType.IsValueType && Nullable.GetUnderlyingType(returnType) == null)
				defaultValue = Activator.CreateInstance(returnType);
			else if (defaultValue != null && !returnType.IsInstanceOfType(defaultValue) && BindableObject.TryConvert(defaultValue, returnType, out var converted))
				defaultValue = converted;
			PropertyName = propertyName; ReturnType = returnType; DeclaringType = declaringType; DefaultValue = defaultValue;
			DefaultBindingMode = defaultBindingMode; ValidateValue = validateValue; PropertyChanged = propertyChanged;
			PropertyChanging = propertyChanging; CoerceValue = coerceValue; DefaultValueCreator = defaultValueCreator; IsReadOnly = isReadOnly;
		}

		public static BindableProperty Create(string propertyName, Type returnType, Type declaringType, object defaultValue = null,
			BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
			BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
			=> new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);

		public static BindableProperty CreateAttached(string propertyName, Type returnType, Type declaringType, object defaultValue,
			BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
			BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
			=> new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, false);

		public static BindablePropertyKey CreateReadOnly(string propertyName, Type returnType, Type declaringType, object defaultValue,
			BindingMode defaultBindingMode = BindingMode.OneWayToSource, ValidateValueDelegate validateValue = null, BindingPropertyChangedDelegate propertyChanged = null,
			BindingPropertyChangingDelegate propertyChanging = null, CoerceValueDelegate coerceValue = null, CreateDefaultValueDelegate defaultValueCreator = null)
			=> new BindablePropertyKey(new BindableProperty(propertyName, returnType, declaringType, defaultValue, defaultBindingMode, validateValue, propertyChanged, propertyChanging, coerceValue, defaultValueCreator, true));

		[Obsolete("Create<> (generic) is obsolete as of version 2.1.0 and is no longer supported.")]
		public static BindableProperty Create<TDeclarer, TPropertyType>(Expression<Func<TDeclarer, TPropertyType>> getter, TPropertyType defaultValue,
			BindingMode defaultBindingMode = BindingMode.OneWay, ValidateValueDelegate<TPropertyType> validateValue = null,
			BindingPropertyChangedDelegate<TPropertyType> propertyChanged = null, BindingPropertyChangingDelegate<TPropertyType> propertyChanging = null,
			CoerceValueDelegate<TPropertyType> coerceValue = null, CreateDefaultValueDelegate<TDeclarer, TPropertyType> defaultValueCreator = null)
			where TDeclarer : BindableObject
		{
			if (getter == null) throw new ArgumentNullException(nameof(getter));
			var member = getter.Body as MemberExpression;
			if (member == null) throw new ArgumentException("getter must be a MemberExpression", nameof(getter));
			return new BindableProperty(member.Member.Name, typeof(TPropertyType), typeof(TDeclarer), defaultValue, defaultBindingMode,
				validateValue == null ? null : (ValidateValueDelegate)((b, v) => validateValue(b, (TPropertyType)v)),
				propertyChanged == null ? null : (BindingPropertyChangedDelegate)((b, o, n) => propertyChanged(b, (TPropertyType)o, (TPropertyType)n)),
				propertyChanging == null ? null : (BindingPropertyChangingDelegate)((b, o, n) => propertyChanging(b, (TPropertyType)o, (TPropertyType)n)),
				coerceValue == null ? null : (CoerceValueDelegate)((b, v) => coerceValue(b, (TPropertyType)v)),
				defaultValueCreator == null ? null : (CreateDefaultValueDelegate)(b => defaultValueCreator((TDeclarer)b)), false);
		}

		public override string ToString() => PropertyName;
	}

	public sealed class BindablePropertyKey
	{
		internal BindablePropertyKey(BindableProperty property) { BindableProperty = property; }
		public BindableProperty BindableProperty { get; }
	}

	public abstract class BindableObject : INotifyPropertyChanged
	{
		sealed class Slot
		{
			public object Value;
			public bool IsSet;
			public bool IsDefaultCreated;
			public BindingBase Binding;
			public BindingExpression Expression;
		}

		readonly Dictionary<BindableProperty, Slot> _slots = new Dictionary<BindableProperty, Slot>();
		bool _contextInherited;

		public static readonly BindableProperty BindingContextProperty = BindableProperty.Create("BindingContext", typeof(object), typeof(BindableObject), null,
			propertyChanged: (b, o, n) => b.BindingContextValueChanged());

		public event PropertyChangedEventHandler PropertyChanged;
		public event PropertyChangingEventHandler PropertyChanging;
		public event EventHandler BindingContextChanged;

		public object BindingContext
		{
			get { return GetValue(BindingContextProperty); }
			set { SetValue(BindingContextProperty, value); }
		}

		public static void SetInheritedBindingContext(BindableObject bindable, object value)
		{
			if (bindable == null) return;
			if (bindable._slots.TryGetValue(BindingContextProperty, out var slot) && (slot.IsSet && !bindable._contextInherited || slot.Binding != null)) return;
			if (Equals(bindable.BindingContext, value) && bindable._contextInherited) return;
			bindable.SetValueCore(BindingContextProperty, value, false, false);
			bindable._contextInherited = true;
		}

		void BindingContextValueChanged()
		{
			foreach (var kv in _slots.ToList())
				if (kv.Value.Expression != null && kv.Key != BindingContextProperty) kv.Value.Expression.Apply(BindingContext);
			OnBindingContextChanged();
		}

		protected virtual void OnBindingContextChanged() => BindingContextChanged?.Invoke(this, EventArgs.Empty);

		protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
			=> PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

		protected virtual void OnPropertyChanging([CallerMemberName] string propertyName = null)
			=> PropertyChanging?.Invoke(this, new PropertyChangingEventArgs(propertyName));

		public object GetValue(BindableProperty property)
		{
			if (property == null) throw new ArgumentNullException(nameof(property));
			if (_slots.TryGetValue(property, out var slot) && (slot.IsSet || slot.IsDefaultCreated)) return slot.Value;
			if (property.DefaultValueCreator != null)
			{
				if (slot == null) _slots[property] = slot = new Slot();
				slot.Value = property.DefaultValueCreator(this);
				slot.IsDefaultCreated = true;
				return slot.Value;
			}
			return property.DefaultValue;
		}

		public void SetValue(BindableProperty property, object value)
		{
			if (property == null) throw new ArgumentNullException(nameof(property));
			if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
			SetValueCore(property, value, true, false);
			if (property == BindingContextProperty) _contextInherited = false;
		}

		public void SetValue(BindablePropertyKey propertyKey, object value)
		{
			if (propertyKey == null) throw new ArgumentNullException(nameof(propertyKey));
			SetValueCore(propertyKey.BindableProperty, value, true, false);
		}

		public bool IsSet(BindableProperty targetProperty) => _slots.TryGetValue(targetProperty, out var s) && s.IsSet;

		public void ClearValue(BindableProperty property)
		{
			if (property.IsReadOnly) throw new InvalidOperationException($"The BindableProperty \"{property.PropertyName}\" is readonly.");
			ClearValueCore(property);
		}

		public void ClearValue(BindablePropertyKey propertyKey) => ClearValueCore(propertyKey.BindableProperty);

		void ClearValueCore(BindableProperty property)
		{
			if (!_slots.TryGetValue(property, out var slot) || !slot.IsSet) return;
			var old = slot.Value;
			var now = property.DefaultValueCreator != null ? property.DefaultValueCreator(this) : property.DefaultValue;
			property.PropertyChanging?.Invoke(this, old, now);
			OnPropertyChanging(property.PropertyName);
			slot.IsSet = false; slot.Value = now; slot.IsDefaultCreated = property.DefaultValueCreator != null;
			if (!Equals(old, now))
			{
				OnPropertyChanged(property.PropertyName);
				property.PropertyChanged?.Invoke(this, old, now);
			}
		}

		internal void SetValueFromBinding(BindableProperty property, object value) => SetValueCore(property, value, false, true);

		internal void SetValueCore(BindableProperty property, object value, bool clearOneWayBindings, bool fromBinding)
		{
			if (value == BindableProperty.UnsetValue) { ClearValueCore(property); return; }
			if (!TryConvert(value, property.ReturnType, out var converted))
				throw new ArgumentException($"Value of type {value?.GetType()} can not be converted to {property.ReturnType}", nameof(value));
			value = converted;
			if (property.ValidateValue != null && !property.ValidateValue(this, value))
				throw new ArgumentException($"Value was an invalid value for {property.PropertyName}", nameof(value));
			if (property.CoerceValue != null) value = property.CoerceValue(this, value);

			if (!_slots.TryGetValue(property, out var slot)) _slots[property] = slot = new Slot();
			if (clearOneWayBindings && slot.Binding != null)
			{
				var mode = slot.Binding.Mode == BindingMode.Default ? property.DefaultBindingMode : slot.Binding.Mode;
				if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) RemoveBinding(property);
			}

			var old = GetValue(property);
			bool same = Equals(old, value);
			if (same && slot.IsSet)
				return;
			if (!same)
			{
				property.PropertyChanging?.Invoke(this, old, value);
				OnPropertyChanging(property.PropertyName);
			}
			slot.Value = value; slot.IsSet = true; slot.IsDefaultCreated = false;
			if (!same)
			{
				OnPropertyChanged(property.PropertyName);
				property.PropertyChanged?.Invoke(this, old, value);
			}
			if (!fromBinding && slot.Expression != null) slot.Expression.TargetChanged(value);
		}

		public void SetBinding(BindableProperty targetProperty, BindingBase binding)
		{
			if (targetProperty == null) throw new ArgumentNullException(nameof(targetProperty));
			if (binding == null) throw new ArgumentNullException(nameof(binding));
			RemoveBinding(targetProperty);
			if (!_slots.TryGetValue(targetProperty, out var slot)) _slots[targetProperty] = slot = new Slot();
			slot.Binding = binding;
			slot.Expression = binding.CreateExpression(this, targetProperty);
			slot.Expression.Apply(BindingContext);
		}

		public void RemoveBinding(BindableProperty property)
		{
			if (!_slots.TryGetValue(property, out var slot) || slot.Binding == null) return;
			slot.Expression?.Unapply();
			slot.Binding = null; slot.Expression = null;
		}

		/// <summary>The binding set on a property (null if none).</summary>

		/// <summary>Converts a value to a property's type: implicit operators (string to ImageSource ...), enums, IConvertible, ToString.</summary>
		internal static bool TryConvert(object value, Type type, out object result)
		{
			result = value;
			if (value == null) return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
			if (type.IsInstanceOfType(value)) return true;
			var target = Nullable.GetUnderlyingType(type) ?? type;
			var source = value.GetType();
			foreach (var m in target.GetMethods(BindingFlags.Public | BindingFlags.Static).Concat(source.GetMethods(BindingFlags.Public | BindingFlags.Static)))
			{
				if ((m.Name == "op_Implicit" || m.Name == "op_Explicit") && m.ReturnType == target)
				{
					var p = m.GetParameters();
					if (p.Length == 1 && p[0].ParameterType.IsAssignableFrom(source)) { result = m.Invoke(null, new[] { value }); return true; }
				}
			}
			// This stub converts more than Xamarin.Forms does for SetValue: any value becomes its
			// ToString for a string property, strings and numbers become enums, any IConvertible
			// pair goes through ChangeType (the string "3" into an int property, for one), and
			// explicit operators count as well as implicit ones. Xamarin.Forms allows only
			// implicit operators and a fixed set of widening conversions there, so it throws
			// ArgumentException for such values.
			try
			{
				if (target == typeof(string)) { result = value.ToString(); return true; }
				if (target.IsEnum)
				{
					result = value is string s ? Enum.Parse(target, s) : Enum.ToObject(target, value);
					return true;
				}
				if (value is IConvertible && typeof(IConvertible).IsAssignableFrom(target))
				{
					result = System.Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
					return true;
				}
			}
			catch (Exception) { }
			return false;
		}
	}

	public static class BindableObjectExtensions
	{
		public static void SetBinding(this BindableObject self, BindableProperty targetProperty, string path, BindingMode mode = BindingMode.Default,
			IValueConverter converter = null, string stringFormat = null)
			=> self.SetBinding(targetProperty, new Binding(path, mode, converter, null, stringFormat));
	}

	public abstract class BindingBase
	{
		/// <summary>
		/// These setters accept new values at any time in this stub, whereas Xamarin.Forms throws
		/// InvalidOperationException when a binding is changed after it has been applied.
		/// </summary>
		public BindingMode Mode { get; set; }
		public string StringFormat { get; set; }
		public object TargetNullValue { get; set; }
		public object FallbackValue { get; set; }
		internal abstract BindingExpression CreateExpression(BindableObject target, BindableProperty property);
	}

	public sealed class Binding : BindingBase
	{
		public const string SelfPath = ".";
		public Binding() { }

		public Binding(string path, BindingMode mode = BindingMode.Default, IValueConverter converter = null, object converterParameter = null,
			string stringFormat = null, object source = null)
		{
			// A blank or whitespace path is accepted in this stub and binds to the source itself
			// (Parts yields no parts), whereas Xamarin.Forms throws ArgumentException for a blank
			// path.
			if (path == null) throw new ArgumentNullException(nameof(path));
			Path = path; Mode = mode; Converter = converter; ConverterParameter = converterParameter; StringFormat = stringFormat; Source = source;
		}

		public string Path { get; set; }
		public IValueConverter Converter { get; set; }
		public object ConverterParameter { get; set; }
		public object Source { get; set; }

		internal override BindingExpression CreateExpression(BindableObject target, BindableProperty property) => new BindingExpression(this, target, property);
	}

	/// <summary>One binding at work on one target: follows INotifyPropertyChanged along the path.</summary>
	internal sealed class BindingExpression
	{
		readonly Binding _binding;
		readonly BindableObject _target;
		readonly BindableProperty _property;
		readonly List<(INotifyPropertyChanged Source, PropertyChangedEventHandler Handler)> _subscriptions = new List<(INotifyPropertyChanged, PropertyChangedEventHandler)>();
		object _context;
		bool _applying;

		public BindingExpression(Binding binding, BindableObject target, BindableProperty property) { _binding = binding; _target = target; _property = property; }

		BindingMode Mode => _binding.Mode == BindingMode.Default ? _property.DefaultBindingMode : _binding.Mode;

		string[] Parts => string.IsNullOrWhiteSpace(_binding.Path) || _binding.Path.Trim() == "." ? new string[0]
			: _binding.Path.Split('.').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();

		public void Apply(object context)
		{
			_context = context;
			Unapply();
			var source = _binding.Source ?? context;
			var mode = Mode;
			if (mode == BindingMode.OneWayToSource) { TargetChanged(_target.GetValue(_property)); return; }
			bool ok = Resolve(source, mode != BindingMode.OneTime, out var value);
			object result;
			if (!ok) result = _binding.FallbackValue ?? _property.DefaultValue;
			else
			{
				if (_binding.Converter != null)
					value = _binding.Converter.Convert(value, _property.ReturnType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
				if (value == null && _binding.TargetNullValue != null) value = _binding.TargetNullValue;
				if (_binding.StringFormat != null && value != null) value = string.Format(_binding.StringFormat, value);
				result = value;
			}
			if (!BindableObject.TryConvert(result, _property.ReturnType, out var converted)) converted = _property.DefaultValue;
			_applying = true;
			try { _target.SetValueFromBinding(_property, converted); }
			finally { _applying = false; }
		}

		bool Resolve(object source, bool subscribe, out object value)
		{
			value = source;
			foreach (var part in Parts)
			{
				if (value == null) return false;
				if (subscribe && value is INotifyPropertyChanged npc)
				{
					var name = part.Contains('[') ? part.Substring(0, part.IndexOf('[')) : part;
					PropertyChangedEventHandler h = (s, e) =>
					{
						if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name || e.PropertyName == "Item[]" || e.PropertyName == "Item") Apply(_context);
					};
					npc.PropertyChanged += h;
					_subscriptions.Add((npc, h));
				}
				if (!GetMember(value, part, out value)) return false;
			}
			return true;
		}

		static bool GetMember(object obj, string part, out object value)
		{
			value = null;
			string name = part; string index = null;
			int b = part.IndexOf('[');
			if (b >= 0) { name = part.Substring(0, b); index = part.Substring(b + 1).TrimEnd(']').Trim(); }
			if (name.Length > 0)
			{
				var p = obj.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance);
				if (p != null && p.GetIndexParameters().Length == 0) obj = p.GetValue(obj);
				else
				{
					var f = obj.GetType().GetField(name, BindingFlags.Public | BindingFlags.Instance);
					if (f == null) return false;
					obj = f.GetValue(obj);
				}
			}
			if (index != null)
			{
				if (obj == null) return false;
				if (obj is IList list && int.TryParse(index, out var i)) { if (i < 0 || i >= list.Count) return false; obj = list[i]; }
				else if (obj is IDictionary dict) obj = dict[index];
				else
				{
					var ip = obj.GetType().GetProperties().FirstOrDefault(x => x.GetIndexParameters().Length == 1);
					if (ip == null) return false;
					var pt = ip.GetIndexParameters()[0].ParameterType;
					obj = ip.GetValue(obj, new[] { System.Convert.ChangeType(index, pt, CultureInfo.InvariantCulture) });
				}
			}
			value = obj;
			return true;
		}

		/// <summary>Target property changed by someone else than this binding: write back for TwoWay / OneWayToSource.</summary>
		public void TargetChanged(object value)
		{
			if (_applying) return;
			var mode = Mode;
			if (mode != BindingMode.TwoWay && mode != BindingMode.OneWayToSource) return;
			var parts = Parts;
			if (parts.Length == 0) return;
			object obj = _binding.Source ?? _context;
			for (int i = 0; i < parts.Length - 1 && obj != null; i++)
				if (!GetMember(obj, parts[i], out obj)) return;
			if (obj == null) return;
			var last = parts[parts.Length - 1];
			// When the last part carries an index, such as Items[0], GetProperty finds no property
			// by that name, so nothing is written back in this stub, whereas Xamarin.Forms also
			// writes TwoWay values through indexers.
			var p = obj.GetType().GetProperty(last, BindingFlags.Public | BindingFlags.Instance);
			if (p == null || !p.CanWrite) return;
			if (_binding.Converter != null) value = _binding.Converter.ConvertBack(value, p.PropertyType, _binding.ConverterParameter, CultureInfo.CurrentUICulture);
			if (BindableObject.TryConvert(value, p.PropertyType, out var converted)) p.SetValue(obj, converted);
		}

		public void Unapply()
		{
			foreach (var (s, h) in _subscriptions) s.PropertyChanged -= h;
			_subscriptions.Clear();
		}
	}
}
