/*
 * Checks a fill tween on a bare Image by stepping Engine.Frame by hand, and turns off xUnit's
 * parallel runs for the whole assembly, because these tests share static game state.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineTests
{
	[Fact]
	public void TweenImageFillDrivesTheFillOverFramesAndFinishes()
	{
		GameObject go = new GameObject("Fill", typeof(Image));
		Image image = go.GetComponent<Image>();
		bool finished = false;
		TweenImageFill tween = TweenImageFill.Begin(go, 1f, 0.25f);
		tween.SetOnFinished(() => finished = true);

		// The first check falls partway through the tween and the second after it has ended.
		for (int i = 0; i < 30; i++) Engine.Frame();
		Assert.InRange(image.fillAmount, 0.6f, 0.65f);
		Assert.False(finished);

		for (int i = 0; i < 40; i++) Engine.Frame();
		Assert.Equal(0.25f, image.fillAmount, 3);
		Assert.True(finished);
		Assert.False(tween.enabled);
		Object.Destroy(go);
	}
}
