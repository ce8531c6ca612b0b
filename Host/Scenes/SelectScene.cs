using UnityEngine;

namespace Host
{
	static class SelectScene
	{
		public static void Build()
		{
			Common.Loader();
		}
	}
}
