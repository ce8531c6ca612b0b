using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// The character-select scene of SelectCharacterScript: six characters one unit apart on x, the
	/// camera that slides over them, and the two arrow buttons (an Image with an "Image" child).
	static class SelectScene
	{
		public static void Build()
		{
			Common.Loader();
			B.Obj("Main Camera", tag: "MainCamera", at: new Vector3(0f, 1f, -3f)).Add<Camera>();
			var canvas = B.Obj("Canvas");
			canvas.Add<Canvas>();
			GameObject Arrow(string name)
			{
				var a = canvas.Child(name);
				a.Add<Button>();
				a.Add<Image>();
				a.Child("Image").Add<Image>();
				return a;
			}
			B.Obj("SelectCharacter").Add<SelectCharacterScript>(s =>
			{
				s.list_Character = Enumerable.Range(0, 6).Select(i => B.Obj("Chara_" + i, at: new Vector3(i, 0f, 0f))).ToList();
				s.rightButton = Arrow("RightButton").OnClick(B.Call(s, "Move", 1));
				s.leftButton = Arrow("LeftButton").OnClick(B.Call(s, "Move", -1));
				canvas.Child("SelectButton").OnClick(B.Call(s, "OnSelectButton"));
			});
		}
	}
}
