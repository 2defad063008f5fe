namespace Obdebex.Tests;

public class PlayersTests
{
    [Fact]
    public void TappingAStandingOpensThePlayersRounds()
    {
        using var phone = new Phone();
        Assert.Equal(new[]
        {
            "[TCG]  VG",
            "== José García [ES] ==",
            "1. 1 | Brock Harrison [UK] | W | 1",
            "2. 2 | Ash Ketchum [US] | W | 1",
        }, phone.Do("tap 2", "tap 1"));
    }

    [Fact]
    public void TappingARoundOpensTheOpponentsRoundsInTheDivisionShown()
    {
        using var phone = new Phone();
        // Skip(1) drops the first screen line, the tab bar, so only the page title and its list
        // are compared.
        Assert.Equal(new[] { "== Ash Ketchum [US] ==", "1. 1 | Misty Waterflower [US] | W | 2", "2. 2 | José García [ES] | L | 1" },
            phone.Do("tap 2", "tap 1", "tap 2").Skip(1));
        Assert.Equal(new[] { "== Calem Xavier [FR] ==", "1. 1 | Serena Yvonne [FR] | L | 1" },
            phone.Do("back", "back", "click S", "tap 1", "tap 1").Skip(1));
    }

    [Fact]
    public void BackAndRefreshReloadThePage()
    {
        using var phone = new Phone();
        phone.Do("tap 2", "click S", "search serena");
        // Refreshing the player's page must leave the same title and rounds on screen.
        Assert.Equal(new[] { "== Serena Yvonne [FR] ==", "1. 1 | Calem Xavier [FR] | W | 1" }, phone.Do("tap 1", "refresh").Skip(1));
        var standings = phone.Do("back");
        Assert.Equal("== Lille Regional Championship ==", standings[1]);
        Assert.Equal("2. 2 | Calem Xavier | 0-1-0 | 0pts | https://flagcdn.com/h60/fr.png | 0.00% | 100.00%", standings.Last());
        phone.Do("search serena");
        Assert.Equal(6, phone.Do("refresh").Length);
        Assert.Equal("== TCG Tournaments ==", phone.Do("back")[1]);
    }
}
