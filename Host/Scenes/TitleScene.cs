using UnityEngine;

namespace Host
{
	static class TitleScene
	{
		public static void Build()
		{
			Common.Loader();
		}
	}
}
