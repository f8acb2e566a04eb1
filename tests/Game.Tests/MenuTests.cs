/*
 * Runs over the menu scene built by MenuSceneFixture, using its Open, Find, Press, Tap, Selected
 * and Logged helpers. ClickHandler is called directly with action keys such as "overlay_…",
 * "switch_…" and "back", just as buttons would send them.
 */
using TMPro;
using TorvaLix;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// The menu scene's overlays, quit, rumble and selector buttons, descriptions, refresh rate and
/// particles.
/// </summary>
public class MenuTests : MenuSceneFixture
{
    [Fact]
    public void OverlaysStackOverTheMenuAndTheLastPopGivesSelectionBack()
    {
        Open("shop");
        var canvas = Find<CanvasGroup>("Canvas");
        var help = Find<MenuOverlay>("shophelp");
        var promo = Find<MenuOverlay>("demopromo");
        // Opening an overlay turns off interaction with the menu canvas and moves the selection
        // onto a child of the overlay.
        Press(Find<MenuButton>("Help"));
        Assert.True(help.gameObject.activeSelf);
        Assert.False(canvas.interactable);
        Assert.Equal(help.transform, Selected.transform.parent);

        // A second overlay stacks on the first. The lower overlay stays visible but stops being
        // interactable.
        MenuButton.ClickHandler("overlay_demopromo");
        Assert.True(promo.gameObject.activeSelf);
        Assert.True(help.gameObject.activeSelf);
        Assert.False(help.GetComponent<CanvasGroup>().interactable);
        Assert.Equal(promo.transform, Selected.transform.parent);

        // An unknown overlay key is only logged, and the stack keeps its top.
        MenuButton.ClickHandler("overlay_nothing");
        Assert.Equal(1, Logged("Overlay with key nothing does not exist!"));
        Assert.Equal(promo, OverlayController.CurrentOverlay);

        // The overlays' back buttons close them, top first.
        Tap("Submit");
        Assert.False(promo.gameObject.activeSelf);
        Assert.True(help.GetComponent<CanvasGroup>().interactable);
        Assert.Equal(help.transform, Selected.transform.parent);
        Tap("Submit");
        Assert.False(help.gameObject.activeSelf);
        Assert.True(canvas.interactable);
        // When the last overlay closes, selection goes back to the shop's "Characters" button and
        // the menu key is unchanged.
        Assert.Equal("Characters", Selected.name);
        Assert.Equal("shop", MenuController.CurrentKey);

        // Popping an empty stack logs a message instead of failing.
        OverlayController.PopOverlay();
        Assert.Equal(1, Logged("No overlay to pop"));
    }

    [Fact]
    public void QuitFadesInOnTheMainMenuNearTheEndOfTheTransitionAndQuits()
    {
        var quit = Find<CanvasGroup>("Quit");
        Host.Run(20);
        Assert.Equal(1, quit.alpha);
        Open("shop");
        Assert.Equal(0, quit.alpha);
        Assert.False(quit.interactable);

        // After "back", the quit group stays hidden for 10 frames, is part-faded at 20 and is
        // fully shown at 30, so it appears only near the end of the transition.
        MenuButton.ClickHandler("back");
        Host.Run(10);
        Assert.Equal(0, quit.alpha);
        Host.Run(10);
        Assert.InRange(quit.alpha, 0.01f, 0.99f);
        Host.Run(10);
        Assert.Equal(1, quit.alpha);
        Press(quit);
        Assert.Equal(1, Logged("Application.Quit"));
        Assert.True(Host.HasQuit);
    }

    [Fact]
    public void RumbleButtonRumblesTheGamepadForAMoment()
    {
        Open("settings");
        // Rumble starts at once with both motors at 0.25, and the stop is logged only after about
        // 10 frames.
        Press(Find<MenuButton>("Rumble"));
        Assert.Equal(1, Logged("Gamepad rumbles (low 0.25, high 0.25)"));
        Assert.Equal(0, Logged("Gamepad rumble stops"));
        Host.Run(10);
        Assert.Equal(1, Logged("Gamepad rumble stops"));
    }

    [Fact]
    public void SelectorLeftAndRightPressItsButtonsOnlyOutsideTransitions()
    {
        MenuButton.ClickHandler("switch_shop");
        Host.Step();
        // This tap arrives one frame into the switch to the shop, while the transition is still
        // running, so it is ignored and the key stays "shop".
        Tap("Navigate", Vector2.right);
        Host.Run(40);
        Assert.Equal("shop", MenuController.CurrentKey);

        Tap("Navigate", Vector2.right);
        Host.Run(40);
        Assert.Equal("shoplevels", MenuController.CurrentKey);
        Tap("Navigate", Vector3.left);
        Host.Run(40);
        Assert.Equal("shop", MenuController.CurrentKey);

        // Down moves the selection off the selector into the figure buttons.
        Tap("Navigate", Vector3.down);
        Assert.Equal("character_knight", Selected.name);
    }

    [Fact]
    public void DescriptionsGiveTheirKeysAndThePixelFontOneSaysWhenTheSmoothFontIsForced()
    {
        Open("settings");
        var pixelFont = Find<PixelFontDescription>("PixelFont");
        Assert.Equal("settings_pixelfont_description_enabled", pixelFont.DescriptionKey);
        Assert.Equal("Go back to the main menu.", Find<SelectableDescription>("Back").Description);
        var respawns = Find<TMP_Text>("Respawns");
        Assert.Equal("pixel", respawns.font.name);

        // A zoom of one and a half screen pixels per art pixel is not whole.
        Camera.main.GetComponent<PixelPerfectCamera>().editorZoomRatio = 1.5f;
        Host.Step();
        // A non-whole zoom makes the description key gain "_unavailable" and switches the Respawns
        // text to the smooth font. ForceSmoothFont returns true when given only that camera.
        Assert.Equal("settings_pixelfont_description_enabled_unavailable", pixelFont.DescriptionKey);
        Assert.Equal("smooth", respawns.font.name);
        Assert.True(FontSwitcher.ForceSmoothFont(null, Camera.main.GetComponent<PixelPerfectCamera>(), false));
    }

    [Fact]
    public void RefreshRateLabelShowsTheScreensRate()
    {
        var label = Find<TMP_Text>("RefreshRate");
        Assert.Equal("Refresh rate: 60 Hz", label.text);
        // 60000/1001 is about 59.94006, shown as "59.94", while a whole 60 is shown without
        // decimals.
        Screen.refreshRate = new RefreshRate { numerator = 60000, denominator = 1001 };
        Host.Step();
        Assert.Equal("Refresh rate: 59.94 Hz", label.text);
    }

    [Fact]
    public void MenuParticlesRunOnlyWhileTheirMenuIsShown()
    {
        var snow = Find<LevelParticles>("Snow");
        Assert.True(snow.gameObject.activeSelf);
        // The snow object is hidden within a frame of leaving the main menu and comes back within
        // a frame of returning.
        MenuButton.ClickHandler("switch_settings");
        Host.Step();
        Assert.False(snow.gameObject.activeSelf);
        MenuButton.ClickHandler("back");
        Host.Step();
        Assert.True(snow.gameObject.activeSelf);
    }
}
