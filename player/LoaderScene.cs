// The Loader scene built in code: the loading dots, blur overlay and dust under one Loader root.
using UnityEngine;

public static class LoaderScene {
	public static void Build() {
		int layer = LayerMask.NameToLayer("LoaderOverlay");
		GameObject root = Kitchen.Obj("Loader");
		root.layer = layer;
		Loader loader = root.AddComponent<Loader>();

		GameObject camObj = Kitchen.Obj("LoaderCamera", root, new Vector3(0, 0, -10));
		camObj.AddComponent<Camera>().cullingMask = 1 << layer;

		loader.loaderSteps = new SpriteRenderer[5];
		for (int i = 0; i < loader.loaderSteps.Length; i++) {
			GameObject dot = Kitchen.Obj("Step_" + i, root, new Vector3(-1f + i * 0.5f, -3.5f, 0));
			dot.layer = layer;
			loader.loaderSteps[i] = dot.AddComponent<SpriteRenderer>();
		}
		GameObject blur = Kitchen.Obj("BlurOverlay", root, new Vector3(0, 0, 1));
		blur.layer = layer;
		loader.blurOverlay = blur.AddComponent<SpriteRenderer>();
		loader.blurOverlay.color = new Color(1, 1, 1, 0);

		// One bright dot that runs along the row, the others dim.
		loader.stepAnim = new AnimationCurve(new Keyframe(0, 1), new Keyframe(0.4f, 0.2f), new Keyframe(1, 0.2f));
		loader.blurSpeed = 4;
		loader.useDust = true;
		loader.dust = new GameObject[3];
		for (int i = 0; i < loader.dust.Length; i++) {
			GameObject d = Kitchen.Obj("Dust_" + i, root, new Vector3(-3f + i * 3f, 2f, 0));
			d.layer = layer;
			d.AddComponent<SpriteRenderer>();
			d.SetActive(false);
			loader.dust[i] = d;
		}
	}
}
