using UnityEngine;

namespace Host
{
	static class FooScene
	{
		public static void Build()
		{
			Common.Loader();
		}
	}
}
