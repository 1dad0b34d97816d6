/*
 * Filters entity sequences by concrete entity type, finds types derived from a base type in given
 * assemblies, and locates an element's position in a sequence. The filters and the type search are
 * deferred LINQ queries, evaluated only when the result is enumerated.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Quaneren.Core.Entities;

namespace Quaneren.Core
{
	public static class EnumerableExtensions
	{
		public static IEnumerable<Entity> GetLinearEntities(this IEnumerable<Entity> entities)
		{
			return entities.Where(e => e is LineEntity || e is PolyEntity || e is RectangleEntity);
		}

		public static IEnumerable<Entity> GetRadialEntities(this IEnumerable<Entity> entities)
		{
			return entities.Where(e => e is ArcEntity || e is CircleEntity || e is EllipseEntity);
		}

		public static IEnumerable<Entity> GetControlPointEntities(this IEnumerable<Entity> entities)
		{
			return entities.Where(e => e is BezierEntity || e is BezierGroupEntity || e is SplineEntity);
		}

        /// <summary>
        /// Returns all classes deriving from the provided base class.
        /// </summary>
        /// <param name="baseType">The type from which to derive.</param>
        /// <param name="assemblies">The collection of assemblies to parse.</param>
        /// <returns>The derived types.</returns>
		public static IEnumerable<System.Type> GetDerivedTypes(this System.Type baseType, IEnumerable<Assembly> assemblies)
		{
			// Null arguments throw NullReferenceException before the query is built.
			if (baseType == null || assemblies == null)
			{
				Debugger.Break();
				throw new System.NullReferenceException("A parameter was null.");
			}

			// IsSubclassOf excludes baseType itself; each assembly's GetTypes runs only when the
			// result is enumerated.
			return from assembly in assemblies
				from type in assembly.GetTypes()
				where type.IsSubclassOf(baseType)
				select type;
		}

		public static int IndexOf<T>(this IEnumerable<T> enumerable, T element, IEqualityComparer<T> comparer = null)
		{
			int index = 0;

			comparer = comparer ?? EqualityComparer<T>.Default;

			foreach (var item in enumerable)
			{
				// Returns the zero-based position of the first match, e.g. 1 for b in a, b, b; an
				// empty or matchless sequence yields -1.
				if (comparer.Equals(item, element))
				{
					return index;
				}

				index++;
			}

			return -1;
		}
	}
}
