// Stand-in for UnityScript.Lang.Extensions (headless): the `length` of strings and arrays that RuntimeServices.GetProperty finds by name.
namespace UnityScript.Lang
{
	public static class Extensions
	{
		public static int get_length(string s) => s.Length;
		public static int get_length(System.Array a) => a.Length;
	}
}
