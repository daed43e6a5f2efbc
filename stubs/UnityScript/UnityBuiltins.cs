// Stand-in for UnityScript.Lang.UnityBuiltins (headless): parseInt for an int argument (chosen at run time by `dynamic`).
namespace UnityScript.Lang
{
	public static class UnityBuiltins
	{
		public static int parseInt(int value) => value;
	}
}
