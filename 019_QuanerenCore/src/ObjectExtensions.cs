/*
 * Compares two objects by reference, since == on object ignores overloads.
 */
using System;
using Quaneren.Core.Entities;

namespace Quaneren.Core
{
	public static class ObjectExtensions
	{
		public static Boolean References(this Object obj1, Object obj2)
		{
			return obj1 == obj2;
		}
	}
}
