/*
 * Tests of three kinds of small component, each built on a bare GameObject. The gradient is
 * applied to a hand-built VertexHelper and read back vertex by vertex. The scissor test reads the
 * camera rect and projection entries, and the last test drives time and a scene load through
 * EngineHost.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The small components the scenes use.
/// </summary>
public class ComponentTests : Fresh
{
	[Fact]
	public void FontGradientShadesFromTheBottomColourToTheTopColour()
	{
		FontGradient gradient = new GameObject("label").AddComponent<FontGradient>();
		gradient.bottomColor = new Color32(0, 0, 0, 255);
		gradient.topColor = new Color32(200, 100, 0, 255);
		VertexHelper helper = new VertexHelper();
		foreach (float y in new[] { 0f, 5f, 20f }) helper.AddVert(new UIVertex { position = new Vector3(0, y, 0) });

		gradient.ModifyMesh(helper);

		UIVertex[] v = new UIVertex[3];
		for (int i = 0; i < 3; i++) helper.PopulateUIVertex(ref v[i], i);
		Assert.Equal(new Color32(0, 0, 0, 255), v[0].color);
		// Heights run from 0 to 20, so the vertex at 5 is a quarter of the way up: 200 × 0.25 = 50
		// and 100 × 0.25 = 25.
		Assert.Equal(new Color32(50, 25, 0, 255), v[1].color);
		Assert.Equal(new Color32(200, 100, 0, 255), v[2].color);
	}

	[Fact]
	public void ScissorClipsTheViewportAndCropsTheProjection()
	{
		Camera camera = new GameObject("camera").AddComponent<Camera>();
		float full = camera.projectionMatrix[0, 0];

		Scissor.SetScissorRect(camera, new Rect(-0.25f, 0, 0.75f, 1));

		// The requested x range −0.25 to 0.5 is clipped to the screen, leaving 0 to 0.5.
		Assert.Equal(new Rect(0, 0, 0.5f, 1), camera.rect);
		// The kept view is half the screen wide, so the x scale doubles relative to the full
		// projection.
		Assert.Equal(2 * full, camera.projectionMatrix[0, 0], 4);
		Assert.Equal(1f, camera.projectionMatrix[0, 3], 4);
	}

	[Fact]
	public void EffectsLeaveAfterTheirTimeAndKeptObjectsSurviveASceneLoad()
	{
		GameObject fading = new GameObject("fading");
		SelfDestroy fade = fading.AddComponent<SelfDestroy>();
		fade.lifetime = 1;
		fade.OnlyDeactivate = true;
		fading.SetActive(false);
		fading.SetActive(true);
		GameObject gone = new GameObject("gone");
		gone.AddComponent<SelfDestroy>().lifetime = 1;
		GameObject dialog = new GameObject("dialog");
		Animator anim = dialog.AddComponent<Animator>();
		dialog.AddComponent<ObjectDisabler>();
		dialog.AddComponent<AnimatorDisabler>();
		// The "exit" animation event calls DisableObject, which is what deactivates the dialog
		// once the trigger fires below.
		EngineHost.AddAnimationEvent(anim, "exit", "DisableObject");
		GameObject kept = new GameObject("kept");
		kept.AddComponent<KeepAliveScript>();
		GameObject left = new GameObject("left");

		EngineHost.Run(0.9f);
		Assert.True(fading.activeSelf);
		// Together the two runs pass the one-second lifetime, at 1.1 seconds.
		EngineHost.Run(0.2f);
		Assert.False(fading.activeSelf);
		Assert.True(gone == null);

		dialog.GetComponent<AnimatorDisabler>().DisableAnimator();
		Assert.False(anim.enabled);
		anim.enabled = true;
		anim.SetTrigger("exit");
		Assert.False(dialog.activeSelf);

		EngineHost.RegisterScene(1, () => { });
		Application.LoadLevelAsync(1);
		// The load takes effect at the end of a frame, so one step is enough before the checks.
		EngineHost.Step(0.02f);
		Assert.True(kept != null);
		Assert.True(left == null);
	}
}
