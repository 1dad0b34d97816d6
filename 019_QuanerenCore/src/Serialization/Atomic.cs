/*
 * Reads typed values and whole objects from XML elements, logging parse failures to an
 * AtomicErrorRecord and falling back to a caller-supplied default instead of throwing.
 * BuildObject<T> creates an instance through its public parameterless constructor, lets each
 * AtomicElement field of the type fill it, then records instance references and resolve targets in
 * two static tables keyed by the root element. When the element being built has no parent, those
 * tables are used to inject matched instances into AtomicResolve properties and are then cleared,
 * and afterwards an OnDeserialized method is called. ResolveBuilder picks a builder for a
 * polymorphic child through KnownType, AtomicKnownBuilders and AtomicBuilderMethod attributes.
 */
#region

using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;

using Quaneren.Core.Geometry;
using Quaneren.Core.Mathematics;

using JetBrains.Annotations;


using PositiveDouble = Quaneren.Core.Mathematics.PositiveDouble;
using NonnegativeDouble = Quaneren.Core.Mathematics.NonnegativeDouble;

#endregion

namespace Quaneren.Core.Serialization
{
	public static class AtomicReader
	{
		/// <summary>
		/// Shared by every build in the process and keyed by root element, so builds of different
		/// documents keep separate entries; an entry lives from the root's build start until
		/// TryInjectReferences removes it.
		/// </summary>
		private static readonly AtomicReferenceTable ReferenceTable = new AtomicReferenceTable();
		/// <summary>
		/// Holds, per root element, the properties on built instances that still wait for an
		/// injected value; filled by RegisterProperties and read by TryInjectReferences.
		/// </summary>
		private static readonly AtomicInjectedPropertyTable PropertyTable = new AtomicInjectedPropertyTable();

		/// <summary>
		/// Chooses a builder by version: the exact key if present, otherwise the highest key. With
		/// builders for 1, 2 and 3, version 2 uses builder 2, while version 5 or 0 both use builder
		/// 3 and add a message to the record. An empty dictionary makes Max throw.
		/// </summary>
		public static T BuildObject<T>(
			[NotNull] AtomicObjectBuilderDictionary<T> builders, 
			[NotNull] XElement element, 
			int version, 
			[NotNull] AtomicErrorRecord record)
		{
			var exactMatch = builders.ContainsKey(version);
			var foundVersion = exactMatch ? version : builders.Keys.Max();
			if (!exactMatch)
			{
				record.Add("The specified version \"{0}\" is not supported. Using the latest version \"{1}\".", new object[] { version, foundVersion });
			}

			return builders[foundVersion](element, record);
		}

		/// <summary>
		/// Only a parentless element gets table entries; nested elements register under the entry
		/// their root's build created, so that entry must already exist when they are built.
		/// </summary>
		private static void TryAddElementToTables([NotNull] XElement element)
		{
			if (element.Parent != null)
			{
				return;
			}

			// A failed TryAdd means an entry for this root element is already present, that is,
			// the same element is being built again before its earlier build cleaned up.
			if (!ReferenceTable.TryAdd(element, null))
			{
				throw new InvalidOperationException("Building the same element twice in parallel is not supported.");
			}

			if (!PropertyTable.TryAdd(element, null))
			{
				throw new InvalidOperationException("Building the same element twice in parallel is not supported.");
			}

			// The null placeholders from TryAdd claim the key first; the real dictionaries replace
			// them here.
			ReferenceTable[element] = new AtomicReferenceDictionary();
			PropertyTable[element] = new AtomicInjectedPropertyDictionary();
		}

		private static void RegisterReferencesOnObject([NotNull] XElement element, [NotNull] object instance)
		{
			// Only types marked with AtomicInstanceAttribute register as a whole-object reference,
			// and FindInstance returns them for a resolve request of a matching type without a Guid.
			if (Attribute.GetCustomAttributes(instance.GetType(), typeof(AtomicInstanceAttribute), true).ToList().Count == 0)
			{
				return;
			}

			// The per-instance list is created lazily, so an instance gets one dictionary entry
			// however many references it adds.
			if (!ReferenceTable[element].ContainsKey(instance))
			{
				ReferenceTable[element].Add(instance, new System.Collections.Generic.List<AtomicReference>());
			}

			// The class reference stands for the instance itself, not for one of its properties.
			ReferenceTable[element][instance].Add(AtomicReference.ClassReference);
		}

		/// <summary>
		/// Each public property carrying AtomicInstanceAttribute becomes a reference; FindInstance
		/// later calls that property's getter on the instance to obtain the injected value.
		/// </summary>
		private static void RegisterReferencesWithinObject([NotNull] XElement element, [NotNull] object instance)
		{
			var properties = instance.GetType().GetProperties();
			foreach (var property in properties)
			{
				var attributes = Attribute.GetCustomAttributes(property, typeof(AtomicInstanceAttribute), true).ToList();
				if (attributes.Count == 0)
				{
					continue;
				}

				if (!ReferenceTable[element].ContainsKey(instance))
				{
					ReferenceTable[element].Add(instance, new System.Collections.Generic.List<AtomicReference>());
				}

				// Only the first matching attribute on the property is kept.
				ReferenceTable[element][instance].Add(new AtomicReference(property, (AtomicInstanceAttribute)attributes[0]));
			}
		}

		/// <summary>
		/// Both registrations go to the entry of the root element, so references found anywhere in
		/// the tree are visible to the root's injection step.
		/// </summary>
		private static void RegisterReferences([NotNull] XElement element, [NotNull] object instance)
		{
			var rootElement = element.GetRootElement();
			RegisterReferencesOnObject(rootElement, instance);
			RegisterReferencesWithinObject(rootElement, instance);
		}

		/// <summary>
		/// Each public property marked with AtomicResolveAttribute is queued as an injection target
		/// on this instance; AtomicResolveAttribute allows one per property, so a property is
		/// queued at most once per call.
		/// </summary>
		private static void RegisterProperties([NotNull] XElement element, [NotNull] object instance)
		{
			var properties = instance.GetType().GetProperties();

			var rootElement = element.GetRootElement();
			foreach (var property in properties)
			{
				var attributes = Attribute.GetCustomAttributes(property, typeof(AtomicResolveAttribute), true).ToList();
				if (attributes.Count == 0)
				{
					continue;
				}

				if (!PropertyTable[rootElement].ContainsKey(instance))
				{
					PropertyTable[rootElement].Add(instance, new System.Collections.Generic.List<AtomicInjectedProperty>());
				}

				PropertyTable[rootElement][instance].Add(new AtomicInjectedProperty(property, (AtomicResolveAttribute)attributes[0]));
			}
		}

		[CanBeNull]
		private static object FindInstance([NotNull] XElement element, [NotNull] AtomicResolveAttribute attribute, [NotNull] Type propertyType)
		{
			// Returns the first match in dictionary order. A class reference matches a request
			// whose type (or, without one, the property's type) the instance is assignable to and
			// which asks for no Guid. When the reference has a non-empty Guid, both the type and
			// the Guid must match; otherwise the type alone decides.
			foreach (var insts in ReferenceTable[element])
			{
				foreach (var reference in insts.Value)
				{
					if (reference.IsClassReference)
					{
						if (attribute.Guid == Guid.Empty && (attribute.Type ?? propertyType).IsInstanceOfType(insts.Key))
						{
							return insts.Key;
						}

						continue;
					}

					// A property reference is compared with PropertyType == attribute.Type, so a
					// request whose Type is null never matches one; only class references can
					// satisfy such a request.
					if (reference.Attribute.Guid != Guid.Empty)
					{
						if (reference.PropertyInfo.PropertyType == attribute.Type && reference.Attribute.Guid == attribute.Guid)
						{
							return reference.PropertyInfo.GetGetMethod().Invoke(insts.Key, null);
						}
					}
					else
					{
						// With no Guid on the reference, the request's Guid is not checked: a
						// request for type Foo with any Guid matches an unmarked Foo property.
						if (reference.PropertyInfo.PropertyType == attribute.Type)
						{
							return reference.PropertyInfo.GetGetMethod().Invoke(insts.Key, null);
						}
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Removing both entries lets the same root element be built again later, since
		/// TryAddElementToTables refuses a key that is still present.
		/// </summary>
		private static void CleanupTables([NotNull] XElement element)
		{
			if (ReferenceTable.TryRemove(element, out var referenceList))
			{
				referenceList.Clear();
			}

			if (PropertyTable.TryRemove(element, out var propertyList))
			{
				propertyList.Clear();
			}
		}

		/// <summary>
		/// Runs only for the root element, after its own fields were filled, so every registration
		/// made under that root up to this point is available to FindInstance.
		/// </summary>
		private static void TryInjectReferences([NotNull] XElement element, [NotNull] AtomicErrorRecord errorRecord)
		{
			if (element.Parent != null)
			{
				return;
			}

			var injectionTable = PropertyTable[element];

			foreach (var kvp in injectionTable)
			{
				foreach (var injectedProperty in kvp.Value)
				{
					var instance = FindInstance(element, injectedProperty.Attribute, injectedProperty.PropertyInfo.PropertyType);
					// A missing match is logged and the target property keeps whatever value it
					// had after the fields were read.
					if (instance == null)
					{
						errorRecord.Add("Instance of an object was not found but was expected by: ", new object[] { injectedProperty.PropertyInfo.ToString() });
					}
					else
					{
						// GetSetMethod without arguments returns only a public setter.
						var setter = injectedProperty.PropertyInfo.GetSetMethod();
						var obj = kvp.Key;
						setter.Invoke(obj, new[] { instance });
					}
				}
			}

			// Cleanup follows injection, so the tables for this root are gone once the root's
			// build returns.
			CleanupTables(element);
		}

		/// <summary>
		/// Calls only the first method, in reflection order, that carries OnDeserializedAttribute,
		/// and passes it no arguments; later marked methods are not called.
		/// </summary>
		private static void OnObjectDeserialized([NotNull] object instance)
		{
			var methods = instance
				.GetType()
				.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

			foreach (var method in methods)
			{
				if (Attribute.GetCustomAttributes(method, typeof(OnDeserializedAttribute), true).Length > 0)
				{
					method.Invoke(instance, new object[0]);
					return;
				}
			}
		}

		[NotNull]
		public static T BuildObject<T>([NotNull] XElement element, int version, [NotNull] AtomicErrorRecord record, [CanBeNull] System.Collections.Generic.Dictionary<AtomicElement, int> overrideMap = null)
		{
			var type = typeof(T);

			// GetConstructor with Type.EmptyTypes finds only a public parameterless constructor.
			var defaultConstructor = type.GetConstructor(Type.EmptyTypes);

			if (defaultConstructor == null)
			{
				throw new InvalidOperationException("Type \"" + type.Name + "\" does not have a default constructor.");
			}

			var instance = (T)defaultConstructor.Invoke(null);

			TryAddElementToTables(element);

			// The fields are read with GetValue(null), so each must be static and hold an
			// AtomicElement describing one XML value.
			var fields = AtomicReflectionUtilities.GetAtomicElementFields(type);

			foreach (var fieldInfo in fields)
			{
				if (!(fieldInfo.GetValue(null) is AtomicElement atomicElement))
				{
					throw new InvalidCastException("Field is not a xml property element type.");
				}

				// The override map sets the version per element: with version 3 and a map holding
				// element X with 1, X is read as version 1 and every other element as 3.
				var targetVersion = overrideMap != null && overrideMap.ContainsKey(atomicElement) ? overrideMap[atomicElement] : version;
				atomicElement.SetValue(element, instance, targetVersion, record);
			}

			RegisterReferences(element, instance);
			RegisterProperties(element, instance);
			TryInjectReferences(element, record);
			OnObjectDeserialized(instance);

			return instance;
		}

		[NotNull]
		public static T ResolveBuilder<T>([NotNull] XElement element, int version, [NotNull] Func<T> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			var type = typeof(T);

			var childToParse = element.Elements().FirstOrDefault();
			// With no child element, default(T) is returned without calling defaultValueFunction
			// and without a record entry.
			if (childToParse == null)
			{
				return default;
			}

			// Only the first child element is compared; for a KnownType of Circle, a first child
			// named "Circle" matches and a first child named "circle" does not.
			var knownTypeAttribute = type.GetCustomAttributes<KnownTypeAttribute>().FirstOrDefault(a =>
				a.Type != null && element.HasElements && (XName)a.Type.Name == element.Elements().First().Name);

			if (knownTypeAttribute == null)
			{
				record.Add("Can not find known type for type: {0}, Name = {1}", new object[] { type.FullName, element.Name });
				return defaultValueFunction();
			}

			if (!(knownTypeAttribute.Type.GetCustomAttribute(typeof(AtomicKnownBuildersAttribute)) is AtomicKnownBuildersAttribute knownBuildersAttribute))
			{
				record.Add("Can not find resolver for type: {0}, Name = {1}", new object[] { type.FullName, element.Name });
				return defaultValueFunction();
			}

			if (!(knownBuildersAttribute.BuildObjectType.GetCustomAttribute(typeof(AtomicBuilderMethodAttribute)) is AtomicBuilderMethodAttribute methodNameAttribute))
			{
				record.Add("Can not find resolver method for type: {0}, Name = {1}", new object[] { type.FullName, element.Name });
				return defaultValueFunction();
			}

			var builderMethodInfo = knownBuildersAttribute.BuildObjectType.GetMethod(methodNameAttribute.MethodName, BindingFlags.Public | BindingFlags.Static);
			if (builderMethodInfo == null)
			{
				record.Add("Failed to get resolver method for type: {0}, Name = {1}", new object[] { type.FullName, element.Name });
				return defaultValueFunction();
			}

			// The builder method must take exactly these four arguments in this order (child
			// element, version, default function, record); Invoke throws otherwise.
			return (T)builderMethodInfo.Invoke(null, new object[] { childToParse, version, defaultValueFunction, record });
		}

		private static float ParseFloat([NotNull] string value, float defaultValue, [NotNull] AtomicErrorRecord record, string format)
		{
			// "∞" and "-∞" are checked first because the invariant culture's infinity symbols are
			// "Infinity" and "-Infinity", so float.TryParse with that culture does not accept the
			// single symbol.
			switch (value)
			{
				case "-∞":
					return float.NegativeInfinity;
				case "∞":
					return float.PositiveInfinity;
			}

			if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result))
			{
				return result;
			}

			// The format receives the raw value as {0} and the fallback as {1}.
			record.Add(format, new object[] { value, defaultValue });

			return defaultValue;
		}

		private static double ParseDouble([NotNull] string value, double defaultValue, [NotNull] AtomicErrorRecord record, string format)
		{
			// The same infinity handling as ParseFloat; other text goes to
			// DoubleExtensions.TryParse with the invariant number format.
			switch (value)
			{
				case "-∞":
					return double.NegativeInfinity;
				case "∞":
					return double.PositiveInfinity;
			}

			if (DoubleExtensions.TryParse(value, System.Globalization.NumberFormatInfo.InvariantInfo, out var result))
			{
				return result;
			}

			record.Add(format, new object[] { value, defaultValue });

			return defaultValue;
		}

		public static Color ReadAsMediaColor(string value, [NotNull] Func<Color> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			try
			{
				// Accepts color names and hexadecimal forms such as "#FF0000"; a null result is
				// turned into an exception so that it takes the same default path as a parse
				// failure.
				var result = ColorConverter.ConvertFromString(value);
				if (result == null)
				{
					throw new Exception();
				}

				return (Color)result;
			}
			catch
			{
				var defaultValue = defaultValueFunction();
				record.Add("Failed parsing value as media color. Value: \"{0}\", Default value: \"{1}\"", new object[] { value, defaultValue });
				return defaultValue;
			}
		}

		public static bool ReadAsBoolean(string value, [NotNull] Func<bool> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// bool.TryParse accepts "true" and "false" in any letter case, with surrounding white
			// space; "1" or "yes" fall back to the default.
			if (bool.TryParse(value, out var result))
			{
				return result;
			}

			var defaultValue = defaultValueFunction();
			record.Add("Failed parsing value as boolean. Value: \"{0}\", Default value: \"{1}\"", new object[] { value, defaultValue });

			return defaultValue;
		}

		public static string ReadAsString(string value, [NotNull] Func<string> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// We will not return the default value if the specified string to parse is empty.
			// An empty string is kept because a valid string could have been removed from QC.
			// For example, the measurement GUID.
			// It is best if the user is notified that they corrupted their measurement file.
			// But at the same time, we do not want to crash the whole program in this situation.
			// We can handle error messages elegantly.

			return value;
		}

		public static int ReadAsInteger(string value, [NotNull] Func<int> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// NumberStyles.Integer allows surrounding white space and a leading sign, so " -12 "
			// yields -12, while "12.0" or "1e3" fall back to the default.
			if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result))
			{
				return result;
			}

			var defaultValue = defaultValueFunction();
			record.Add("Failed parsing value as integer. Value: \"{0}\", Default value: \"{1}\"", new object[] { value, defaultValue });

			return defaultValue;
		}

		public static uint ReadAsUInt(string value, [NotNull] Func<uint> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// https://stackoverflow.com/a/4345092 suggests that leading and trailing spaces are allowed but not the plus sign
			if (uint.TryParse(value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite, CultureInfo.InvariantCulture, out var result))
			{
				return result;
			}

			var defaultValue = defaultValueFunction();
			record.Add("Failed parsing value as unsigned integer. Value: \"{0}\", Default value: \"{1}\"", new object[] { value, defaultValue });

			return defaultValue;
		}

		public static float ReadAsFloat(string value, [NotNull] Func<float> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// The default is computed before parsing, so defaultValueFunction runs even when the
			// text parses.
			var defaultValue = defaultValueFunction();
			return ParseFloat(value, defaultValue, record, "Failed parsing value as float. Value: \"{0}\", Default value: \"{1}\"");
		}

		public static double ReadAsDouble(string value, [NotNull] Func<double> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			var defaultValue = defaultValueFunction();
			return ParseDouble(value, defaultValue, record, "Failed parsing value as double. Value: \"{0}\", Default value: \"{1}\"");
		}

		public static PositiveDouble ReadAsPositiveDouble(string value, [NotNull] Func<PositiveDouble> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// according to https://docs.microsoft.com/en-us/dotnet/standard/base-types/parsing-and-formatting-with-the-x2-and-xf-format-specifiers "Parses"
			// the default NumberStyles for Double:
			//    The NumberStyles.Float combination of flags specifies that the s value must take the form of a floating-point value or, optionally, a
			//    hexadecimal value in which it can be preceded by white space, a sign symbol, the radix prefix, and trailing white space.
			try
			{
				// These flags omit a sign and hexadecimal digits, so "-2.5" and "+2.5" fail
				// TryParse and reach the default, while " 1e3 " parses to 1000 before the
				// constructor checks it.
				if (double.TryParse(value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var result))
				{
					// this constructor will raise an exception if the value is not as expected
					return new PositiveDouble(result);
				}
			}
			catch (Exception)
			{
			}

			// Reached both when parsing fails and when the constructor throws, since the catch
			// swallows that exception.
			var defaultValue = defaultValueFunction();
			record.Add("Failed parsing value as positive double. Value: \"{0}\", Default value: \"{1}\"", new object[] { value, defaultValue });

			return defaultValue;
		}

		public static NonnegativeDouble ReadAsNonnegativeDouble(string value, [NotNull] Func<NonnegativeDouble> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// according to https://docs.microsoft.com/en-us/dotnet/standard/base-types/parsing-and-formatting-with-the-x2-and-xf-format-specifiers "Parses"
			// the default NumberStyles for Double:
			//    The NumberStyles.Float combination of flags specifies that the s value must take the form of a floating-point value or, optionally, a
			//    hexadecimal value in which it can be preceded by white space, a sign symbol, the radix prefix, and trailing white space.
			try
			{
				// Same flags as ReadAsPositiveDouble: a sign is rejected, so "-0.5" reaches the
				// default without the constructor being called.
				if (double.TryParse(value, NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent, CultureInfo.InvariantCulture, out var result))
				{
					// this constructor will raise an exception if the value is not as expected
					return new NonnegativeDouble(result, 1e-5);
				}
			}
			catch (Exception)
			{
			}

			var defaultValue = defaultValueFunction();
			record.Add("Failed parsing value as non-negative double. Value: \"{0}\", Default value: \"{1}\"", new object[] { value, defaultValue });

			return defaultValue;
		}

		public static T ReadAsEnum<T>(string value, [NotNull] Func<T> defaultValueFunction, [NotNull] AtomicErrorRecord record)
			where T : struct
		{
			// Matching is case-sensitive; Enum.TryParse also accepts numeric text, so "3" yields
			// (T)3 even when no member has that value.
			if (Enum.TryParse(value, false, out T result))
			{
				return result;
			}

			var defaultValue = defaultValueFunction();
			record.Add("Failed parsing value as enum. Value: \"{0}\", Default value: \"{1}\"", new object[] { value, defaultValue });

			return defaultValue;
		}

		public static Point ReadAsPoint(string value, [NotNull] Func<Point> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// A comma is tried first: "1.5,2" gives X 1.5 and Y 2. "1;2" gives one part, so the
			// semicolon split is used. "1,5;2" splits on the comma into "1" and "5;2", so Y fails
			// to parse and takes the default's Y. "1,2,3" fails both splits and returns the
			// default.
			var xy = value.Split(',');

			// If we couldn't split the string, then we need to see if the separator is the semicolon character.

			const char SEPERATOR_TILDE = ';';
			if (xy.Length != 2)
			{
				xy = value.Split(SEPERATOR_TILDE);

				// 2 means there are 2 elements after the split.
				if (xy.Length != 2)
				{
					record.Add("Failed splitting string pair for Point type. Value: \"{0}\"", new object[] { value });
					return defaultValueFunction();
				}
			}
			// if we were able to split the coordinates apart, we will try to parse them. 

			var defaultValue = defaultValueFunction();

			// Each coordinate falls back independently, so one bad coordinate keeps the other
			// parsed value.
			var newX = ParseDouble(xy[0], defaultValue.X, record, "Failed parsing x value as double. Value: \"{0}\", Default value: \"{1}\"");
			var newY = ParseDouble(xy[1], defaultValue.Y, record, "Failed parsing y value as double. Value: \"{0}\", Default value: \"{1}\"");

			return new Point(newX, newY);
		}

		public static Point2d ReadAsPoint2d(string value, [NotNull] Func<Point2d> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// Same splitting rules as ReadAsPoint: comma first, semicolon when the comma does not
			// yield exactly two parts.
			var xy = value.Split(',');

			// If we couldn't split the string, then we need to see if the separator is the semicolon character.

			const char SEPERATOR_TILDE = ';';
			if (xy.Length != 2)
			{
				xy = value.Split(SEPERATOR_TILDE);

				// 2 means there are 2 elements after the split.
				if (xy.Length != 2)
				{
					record.Add("Failed splitting string pair for Point2d type. Value: \"{0}\"", new object[] { value });
					return defaultValueFunction();
				}
			}
			// if we were able to split the coordinates apart, we will try to parse them. 

			var defaultValue = defaultValueFunction();

			var newX = ParseDouble(xy[0], defaultValue.X, record, "Failed parsing x value as double. Value: \"{0}\", Default value: \"{1}\"");
			var newY = ParseDouble(xy[1], defaultValue.Y, record, "Failed parsing y value as double. Value: \"{0}\", Default value: \"{1}\"");

			return new Point2d(newX, newY);
		}

		public static Size ReadAsSize(string value, [NotNull] Func<Size> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// Same splitting as ReadAsPoint: "800,600" or "800;600" give width 800 and height 600,
			// and three or more parts return the default.
			var wh = value.Split(',');
			// If we couldn't split the string, then we need to see if the separator is the semicolon character.
			const char SEPERATOR_TILDE = ';';
			if (wh.Length != 2)
			{
				wh = value.Split(SEPERATOR_TILDE);
				// 2 means there are 2 elements after the split.
				if (wh.Length != 2)
				{
					record.Add("Failed splitting string pair for Size type. Value: \"{0}\"", new object[] { value });
					return defaultValueFunction();
				}
			}
			// if we were able to split the width and height apart, we will try to parse them. 
			var defaultValue = defaultValueFunction();

			// Width and height fall back independently to the default's width and height.
			var newWidth = ParseDouble(wh[0], defaultValue.Width, record, "Failed parsing width value as double. Value: \"{0}\", Default value: \"{1}\"");
			var newHeight = ParseDouble(wh[1], defaultValue.Height, record, "Failed parsing height value as double. Value: \"{0}\", Default value: \"{1}\"");

			return new Size(newWidth, newHeight);
		}

		public static DateTime ReadAsDateTime(string value, [NotNull] Func<DateTime> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// DateTime.TryParse without a culture argument uses the current culture, so the
			// accepted text depends on the machine's regional settings.
			if (DateTime.TryParse(value, out var result))
			{
				return result;
			}

			var defaultValue = defaultValueFunction();
			record.Add("Failed parsing value as date-time. Value: \"{0}\", Default value: \"{1}\"", new object[] { value, defaultValue });

			return defaultValue;
		}

		public static Guid ReadAsGuid(string value, [NotNull] Func<Guid> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// Guid.TryParse accepts the usual formats, with or without hyphens, braces or
			// parentheses.
			if (Guid.TryParse(value, out var result))
			{
				return result;
			}

			var defaultValue = defaultValueFunction();
			record.Add("Failed parsing value as guid. Value: \"{0}\", Default value: \"{1}\"", new object[] { value, defaultValue });

			return defaultValue;
		}

		[NotNull]
		public static System.Collections.Generic.Dictionary<string, string> ReadAsDictionary(string value, [NotNull] Func<System.Collections.Generic.Dictionary<string, string>> defaultValueFunction, [NotNull] AtomicErrorRecord record)
		{
			// Items are separated by a newline and key from value by a comma: "a,1\nb, 2" yields
			// a→"1" and b→"2".
			const char ITEM_SEPARATOR = '\n';
			const char KEY_SEPARATOR = ',';

			// Null, empty or white-space-only text returns the default; any other text yields a
			// new dictionary even when no line qualifies.
			if (string.IsNullOrWhiteSpace(value))
			{
				return defaultValueFunction();
			}

			var lst = value.Split(ITEM_SEPARATOR);
			if (lst.Length == 0)
			{
				return defaultValueFunction();
			}

			var dict = new System.Collections.Generic.Dictionary<string, string>();
			foreach (var s in lst)
			{
				var keyValue = s.Split(KEY_SEPARATOR);
				// Lines without exactly one comma, such as "c,1,2" or "d", are skipped. The key is
				// kept as written and only the value is trimmed, which also drops a carriage
				// return left by "\r\n" line ends.
				if (keyValue.Length == 2)
				{
					// A repeated key makes Dictionary.Add throw ArgumentException.
					dict.Add(keyValue[0], keyValue[1].Trim());
				}
			}

			return dict;
		}
	}

	/// <summary>
	/// Marks a target type with the class that holds its builder method; ResolveBuilder reads
	/// BuildObjectType to find that class.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class AtomicKnownBuildersAttribute : Attribute
	{
		/// <summary>
		/// Both types are required; a null argument throws ArgumentNullException.
		/// </summary>
		public AtomicKnownBuildersAttribute([NotNull] Type buildObjectType, [NotNull] Type buildElementType)
		{
			if (buildObjectType == null)
			{
				throw new ArgumentNullException(nameof(buildObjectType));
			}

			if (buildElementType == null)
			{
				throw new ArgumentNullException(nameof(buildElementType));
			}

			BuildObjectType = buildObjectType;
			BuildElementType = buildElementType;
		}

		public Type BuildObjectType { get; set; }

		public Type BuildElementType { get; set; }
	}

	/// <summary>
	/// Marks a property as a target for injection; its Type and Guid form the request that
	/// FindInstance matches against registered references.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	[AttributeUsage(AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
	public class AtomicResolveAttribute : Attribute
	{
		/// <summary>
		/// A constructor that omits an argument leaves _type null or _guid Guid.Empty; FindInstance
		/// treats an empty Guid as no Guid and a null type as the property's own type for class
		/// references.
		/// </summary>
		private readonly Type _type;
		private readonly Guid _guid;

		public AtomicResolveAttribute()
		{
		}

		public AtomicResolveAttribute(Type type)
		{
			_type = type;
		}

		public AtomicResolveAttribute(Guid guid)
		{
			_guid = guid;
		}

		public AtomicResolveAttribute(Type type, Guid guid)
		{
			_type = type;
			_guid = guid;
		}

		public Type Type
		{
			get { return _type; }
		}

		public Guid Guid
		{
			get { return _guid; }
		}
	}

	/// <summary>
	/// Names the public static method on a builder class that ResolveBuilder invokes; since
	/// Inherited is false, a derived builder class needs its own attribute.
	/// </summary>
	[System.Reflection.Obfuscation(Exclude = true)]
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class AtomicBuilderMethodAttribute : Attribute
	{
		public AtomicBuilderMethodAttribute(string methodName)
		{
			MethodName = methodName;
		}

		public string MethodName { get; private set; }
	}
}
