// Stand-in for Boo.Lang.Hash (headless): a Hashtable; a missing key reads as null.
using System.Collections;

namespace Boo.Lang
{
	public class Hash : Hashtable
	{
	}
}
