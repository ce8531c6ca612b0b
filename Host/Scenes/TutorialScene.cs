using UnityEngine;

namespace Host
{
	static class TutorialScene
	{
		public static void Build(int lesson)
		{
			Common.Loader();
		}
	}
}
