/*
 * Translate fills a placeholder with its argument, gives a plain entry as it stands, and returns
 * an unknown key unchanged whatever the arguments.
 */
using Xunit;

public class GlobalAutoLoadTests
{
    [Fact]
    public void Translate_FillsPlaceholdersAndGivesBackMissingKeys()
    {
        Assert.Equal("Respawns: 7", GlobalAutoLoad.Translate("death_count", 7));
        Assert.Equal("Perfect!", GlobalAutoLoad.Translate("perfect_cleared_short"));
        Assert.Equal("no_such_key", GlobalAutoLoad.Translate("no_such_key", 7));
    }
}
