// Stand-in for Mono.Android's Java.Lang bindings: only what the app calls.
using System;

namespace Java.Lang
{
	public class Object
	{
	}

	public class Class : Object
	{
		public string Name { get; private set; }

		public static Class FromType(Type type)
		{
			return new Class { Name = type.AssemblyQualifiedName };
		}
	}
}
