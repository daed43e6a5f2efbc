// Stand-in for Boo.Lang.Builtins (headless): only array(Type, int), reached by name through Invoke.
using System;

namespace Boo.Lang
{
	public static class Builtins
	{
		public static System.Array array(Type elementType, int length)
		{
			return System.Array.CreateInstance(elementType, length);
		}
	}
}
