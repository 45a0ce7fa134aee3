// Stand-in for the Boo and UnityScript runtime libraries that code converted from UnityScript
// calls (game/destroyThisTimed.cs): only the three helpers it uses.
using System;
using System.Collections;

namespace Boo.Lang.Runtime
{
	public static class RuntimeServices
	{
		// value as toType: itself when it already is one, else converted.
		public static object Coerce (object value, Type toType)
		{
			if (value == null || toType.IsInstanceOfType (value))
				return value;
			return Convert.ChangeType (value, toType);
		}
	}
}

namespace UnityScript.Lang
{
	public static class UnityRuntimeServices
	{
		// The enumerator of a UnityScript for-in loop over source.
		public static IEnumerator GetEnumerator (object source)
		{
			return ((IEnumerable)source).GetEnumerator ();
		}

		// Writes the loop variable back to the current element. Objects (the AnimationStates the
		// game loops over) were changed in place; copies of value types cannot be written back here.
		public static void Update (IEnumerator enumerator, object newValue)
		{
			if (newValue != null && newValue.GetType ().IsValueType)
				throw new NotSupportedException ("UnityRuntimeServices.Update: value-type elements are not written back");
		}
	}
}
