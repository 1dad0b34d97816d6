/*
 * Turns CustomAttributeData back into a live attribute object. Constructor arguments are converted
 * and passed to the recorded constructor, then each named argument is written to the matching
 * property or field. Named arguments whose member is neither a property nor a field are skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Quaneren.Common.UI.About
{
	public static class AttributeExtensions
	{
		public static Attribute CreateAttribute(this CustomAttributeData data)
		{
			var constructorArguments = data.ConstructorArguments.GetConstructorValues().ToArray();
			var attribute = data.Constructor.Invoke(constructorArguments) as Attribute;

			if (data.NamedArguments != null)
			{
				foreach (var namedArg in data.NamedArguments)
				{
					var propInfo = namedArg.MemberInfo as PropertyInfo;
					var val = GetArgumentValue(namedArg.TypedValue);

					if (propInfo != null)
					{
						propInfo.SetValue(attribute, val, null);
					}
					else
					{
						var fieldInfo = namedArg.MemberInfo as System.Reflection.FieldInfo;
						if (fieldInfo != null)
							fieldInfo.SetValue(attribute, val);
					}
				}
			}

			return attribute;
		}

		private static IEnumerable<object> GetConstructorValues(this IEnumerable<CustomAttributeTypedArgument> arguments)
		{
			return arguments.Select(argument => GetArgumentValue(argument));
		}

		private static object GetArgumentValue(this CustomAttributeTypedArgument argument)
		{
			// Enum arguments are stored as their underlying values, so Enum.ToObject converts them
			// back. Array arguments arrive as a read-only collection of typed arguments and are
			// copied into a new array of the argument type's element type, so a two-item string[]
			// argument becomes a string[2].
			var val = argument.ArgumentType.IsEnum ? Enum.ToObject(argument.ArgumentType, argument.Value) : argument.Value;

			if (val is System.Collections.ObjectModel.ReadOnlyCollection<CustomAttributeTypedArgument> readOnlyCollection)
				return readOnlyCollection.ConvertCustomAttributeTypedArgumentArray(argument.ArgumentType.GetElementType());
			return val;
		}

		private static Array ConvertCustomAttributeTypedArgumentArray(this IEnumerable<CustomAttributeTypedArgument> arguments, Type elementType)
		{
			var theArray = arguments.Select(x => x.Value).ToArray();
			var newArray = Array.CreateInstance(elementType, theArray.Length);
			Array.Copy(theArray, newArray, newArray.Length);
			return newArray;
		}
	}
}
