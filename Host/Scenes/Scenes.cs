using UnityEngine;

namespace Host
{
	/// The scenes the code loads, in build order: Title is index 0 and Main index 1.
	static class Scenes
	{
		public static void Register()
		{
			Engine.RegisterScene("Title", TitleScene.Build);
			Engine.RegisterScene("Main", MainScene.Build);
			Engine.RegisterScene("SelectCharacter", SelectScene.Build);
			for (int i = 0; i < 8; i++)
			{
				int lesson = i;
				Engine.RegisterScene("Tutorial_" + i, () => TutorialScene.Build(lesson));
			}
			Engine.RegisterScene("FooCamera", FooScene.Build);
		}
	}
}
