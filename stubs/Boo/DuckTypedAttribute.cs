// Stand-in for Boo.Lang.DuckTypedAttribute (headless): a marker attribute, nothing reads it.
using System;

namespace Boo.Lang
{
	public class DuckTypedAttribute : Attribute
	{
	}
}
