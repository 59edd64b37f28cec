using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace ZentaRia.Utility
{
	/// <summary>
	/// Compiles an assembly's methods ahead of their first call, so the first use of a screen does
	/// not stall on the JIT.
	/// </summary>
	public static class JitPrecompiler
	{
		private const BindingFlags AllDeclared = BindingFlags.DeclaredOnly | BindingFlags.Public |
			BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

		/// <summary>
		/// Open generic types and methods, abstract methods and methods that cannot be prepared
		/// (e.g. ones whose types are missing) are skipped.
		/// </summary>
		public static void ForceJit(Assembly assembly)
		{
			Type[] types;
			try
			{
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				types = e.Types;
			}
			foreach (Type type in types)
			{
				if (type == null || type.ContainsGenericParameters)
				{
					continue;
				}
				foreach (MethodInfo method in type.GetMethods(AllDeclared))
				{
					if (method.IsAbstract || method.ContainsGenericParameters)
					{
						continue;
					}
					try
					{
						RuntimeHelpers.PrepareMethod(method.MethodHandle);
					}
					catch (Exception)
					{
						// A method that cannot be compiled ahead is compiled on its first call.
					}
				}
			}
		}
	}
}
