using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	/// The "FooCamera" scene, which no script loads: a camera orbiting a target with FooCamera, and
	/// the five sliders that show its wiggle settings.
	static class FooScene
	{
		public static void Build()
		{
			Common.Loader();
			var target = B.Obj("Target", at: new Vector3(0, 0.5f, 0));
			target.Add<MeshRenderer>();
			var canvas = B.Obj("Canvas");
			canvas.Add<Canvas>();
			Slider S(string name) => canvas.Child(name).Add<Slider>();
			var camera = B.Obj("Main Camera", tag: "MainCamera");
			camera.Add<Camera>();
			camera.Add<FooCamera>(f =>
			{
				f.targetTransform = target.transform;
				f.InputWiggleDuration = S("WiggleDuration");
				f.InputWiggleCount = S("WiggleCount");
				f.InputWiggleRangeX = S("WiggleRangeX");
				f.InputWiggleRangeY = S("WiggleRangeY");
				f.InputWiggleRangeZ = S("WiggleRangeZ");
			});
		}
	}
}
