/*
 * Runs the drawing.json example for set times and checks what the current scene shows: shaders
 * switched in each effect slot, masks fading, a narrow scene's place and the fade over it. The
 * example changes effects and masks on its own timeline, so each check reads them back after a
 * wait. The last test calls G.BreakText directly with the default font of a bare game.
 */
using System.Collections.Generic;
using Xunit;

public class DrawingTests
{
	[Fact]
	public void ShadersSwitchInEverySlotSingleAndChainedAndComeBack()
	{
		List<string> alerts = TestGame.Alerts(TestGame.Run(TestGame.Example("drawing.json"), "wait 0.2"));
		Assert.Equal(new[] { "far layers have only A and B", "masks go from A to D" }, alerts);
		Scene wide = G.m_game.GetScene();
		Assert.Equal("chain", wide.m_curPostEffect.m_uid);
		Assert.Equal("grayFilter", wide.m_curBackEffect.m_uid);
		Assert.Equal("chain", wide.m_curMaskEffects[2].m_uid);
		Assert.Equal("gray", wide.m_curFarEffects[0].m_uid);
		Assert.Equal("sepia", wide.m_curFarEffects[1].m_uid);		// as loaded
		EffectItem_ColorFilter sepia = (EffectItem_ColorFilter)G.m_game.FindEffect("sepia").m_items[0];
		// The sepia filter's row must load as exactly the float 1 - 2/255.
		Assert.Equal(1f - 2f / 255f, sepia.m_row);

		TestGame.Host.Wait(1.4f);
		Assert.Equal("sepia", wide.m_curPostEffect.m_uid);			// the scene's own post effect again
		Assert.Null(wide.m_curMaskEffects[2]);
		Assert.Equal(G.m_game.m_rcView, G.m_device.m_rcQuad);		// every temporary quad was ended
	}

	[Fact]
	public void MasksFadeInAndOutThroughTheirSpritesAlpha()
	{
		TestGame.Run(TestGame.Example("drawing.json"), "wait 0.5");
		Scene wide = G.m_game.GetScene();
		// The mask's alpha is compared to 0.5 within one decimal place, while its fade is still
		// under way.
		Assert.Equal(0.5f, wide.m_masks[1].m_sprites[0].m_material.color.a, 1);
		Assert.True(wide.m_masks[0].IsVisible());					// still fading out
		Assert.True(wide.m_masks[3].IsVisible());
		Assert.False(wide.m_masks[2].IsVisible());

		TestGame.Host.Wait(0.2f);
		Assert.False(wide.m_masks[0].IsVisible());
		TestGame.Host.Wait(0.4f);
		Assert.Equal(1f, wide.m_masks[1].m_sprites[0].m_material.color.a);
		// The fade direction is back at 0 once the alpha has reached 1.
		Assert.Equal(0f, wide.m_fadeMaskDirs[1]);

		Script show = TestGame.Script(TestGame.Ins("showSceneMask", "A"));	// no fade after the fade-out
		// Ins leaves every scene list empty, so showSceneMask is given the scene by name here.
		show.m_instructions[0].m_paramScenes = new[] { "wide" };
		show.Run();
		TestGame.Host.Frame();
		Assert.Equal(1f, wide.m_masks[0].m_sprites[0].m_material.color.a);
	}

	[Fact]
	public void ANarrowSceneIsCentredAndTheFadeDrawnOverIt()
	{
		List<string> alerts = TestGame.Alerts(TestGame.Run(TestGame.Example("drawing.json"), "wait 2.6"));
		Assert.Equal("the narrow scene drew its layers", alerts[alerts.Count - 1]);
		Scene narrow = G.m_game.GetScene();
		// A 400-pixel-wide scene on the 640-pixel view is centred: (640 - 400) / 2 = 120 from the
		// left, with the full height of 480.
		Assert.Equal(new Rectangle(120, 0, 400, 480), narrow.m_rc);
		Assert.False(narrow.m_hasScrolling);
		Assert.Equal(2, G.m_game.m_fade);
		Assert.Equal(1f, G.m_game.GetFadeAlpha());
		Assert.Equal(-1f, narrow.m_fadeMaskDirs[0]);
	}

	[Fact]
	public void BreakTextWrapsAtSpacesWithinTheWidthAndAtNewLines()
	{
		TestGame.New();
		List<string> lines = new List<string>();
		List<int> breaks = new List<int>();
		List<Rectangle> rcs = new List<Rectangle>();
		List<Point> offsets = new List<Point>();
		// 8 pixels a character: 80 pixels hold 10
		G.BreakText(lines, breaks, rcs, offsets, "A tower far away\nhigher than all", G.m_font, 80);
		// "A tower far" would be 11 characters, 88 pixels, so the first line breaks at the space;
		// the newline forces the third line to begin.
		Assert.Equal(new[] { "A tower", "far away", "higher", "than all" }, lines);
		// Each break is the index in the text where a line starts: "A tower " is 8 characters,
		// "far away\n" ends before 17, and "higher " ends before 24. The second line's 8
		// characters make it 64 pixels wide, and the fourth line lies 3 × 16 = 48 pixels down.
		Assert.Equal(new[] { 0, 8, 17, 24 }, breaks);
		Assert.Equal(64, rcs[1].width);
		Assert.Equal(48, offsets[3].y);

		lines.Clear();
		// A word wider than 80 pixels is cut after 10 characters, and the rest goes on the next
		// line.
		G.BreakText(lines, breaks, rcs, offsets, "Unbreakablewordhere", G.m_font, 80);
		Assert.Equal(new[] { "Unbreakabl", "ewordhere" }, lines);
	}
}
