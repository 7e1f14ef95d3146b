/*
 * Drives the start scene in a simulated game. A tap asks for one sign-in. The logo and white cover
 * stay opaque at one second and are clear by 3.5 seconds, with no sound played. After that the
 * start text pulses, and a double tap leads to one sound and one scene change.
 */
using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartScreenBlinksThenATapChangesToTheTitleOnce()
    {
        var game = new Game("0_Start");
        var page = game.Page<pageStart>();
        int nSignIn = GPGSMgr.single.nSignInTries;

        game.Tap();
        Assert.Equal(nSignIn + 1, GPGSMgr.single.nSignInTries);
        game.Wait(1f);
        Assert.Equal(1f, page.imgLogo.color.a, 2);
        Assert.Equal(1f, page.imgWhite.color.a, 2);
        Assert.DoesNotContain(game.log, l => l.StartsWith("sound"));

        game.Wait(2.5f);
        Assert.Equal(0f, page.imgLogo.color.a, 2);
        Assert.Equal(0f, page.imgWhite.color.a, 2);
        Assert.Equal(BData.GetStrings("UI0036"), page.textStart.text);
        float fAlpha = page.textStart.color.a;
        game.Wait(0.5f);
        Assert.NotEqual(fAlpha, page.textStart.color.a);

        game.Tap();
        game.Tap();
        game.Wait(3f);
        // Past the log's first entry, the two taps add exactly one sound and one load of the title
        // scene, so the second tap adds nothing.
        Assert.Equal(new[] { "sound Sound/Menu3D_pageStart", "scene 1_Title" }, game.log.Skip(1).ToArray());
    }
}
