// Stand-in for Boo.Lang.Runtime.ICoercible (headless): a value that converts itself in RuntimeServices.Coerce.
using System;

namespace Boo.Lang.Runtime
{
	public interface ICoercible
	{
		object Coerce(Type to);
	}
}
