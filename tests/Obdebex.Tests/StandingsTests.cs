/*
 * Drives a simulated phone through the standings screen and checks the lines it renders. Each
 * screen opens with four header lines: the tab bar, the tournament title, the M S J division
 * buttons and the search line. Most checks skip those four lines to compare only the player rows.
 * Files under the phone's data folder stand for the site, so a test can add standings there and
 * then refresh.
 */
using Obdebex.ViewModels;

namespace Obdebex.Tests;

public class StandingsTests
{
    /// <summary>
    /// Expected Masters rows for the second TCG tournament, pipe separated. The first number is the
    /// row's place in the shown list and the second is its standing, so filters renumber only the
    /// first number, as when row 4 shown alone becomes "1. 4".
    /// </summary>
    static readonly string[] Masters =
    {
        "1. 1 | José García | 2-0-0 | 6pts | https://flagcdn.com/h60/es.png | 62.50% | 50.00%",
        "2. 2 | Ash Ketchum | 1-1-0 | 3pts | https://flagcdn.com/h60/us.png | 50.00% | 62.50%",
        "3. 3 | Misty Waterflower | 0-1-1 | 1pts | https://flagcdn.com/h60/us.png | 50.00% | 50.00%",
        "4. 4 | Brock Harrison | 0-1-1 | 1pts | https://flagcdn.com/h60/gb.png | 50.00% | 37.50%",
    };

    [Fact]
    public void TappingATournamentOpensItsMastersStandings()
    {
        using var phone = new Phone();
        // The site has no standings for Osaka: an empty list, and a refresh fetches them once they are there.
        Assert.Equal(new[] { "[TCG]  VG", "== Osaka Special Event ==", "M S J", "search:" }, phone.Do("tap 1"));
        // The folder copies the second tournament's layout with id 0000103 in place of 0000101, so
        // copying its Masters file gives Osaka the same rows.
        var osaka = Directory.CreateDirectory(Path.Combine(phone.Data, "standings", "0000103", "masters")).FullName;
        File.Copy(Path.Combine(phone.Data, "standings", "0000101", "masters", "0000101_Masters.json"), Path.Combine(osaka, "0000103_Masters.json"));
        Assert.Equal(Masters, phone.Do("refresh").Skip(4));
        phone.Do("back");
        Assert.Equal(new[] { "[TCG]  VG", "== Lille Regional Championship ==", "M S J", "search: " }.Concat(Masters), phone.Do("tap 2"));
        var vg = phone.Do("tab VG", "tap 2");
        Assert.Equal("== Vancouver VGC Regional ==", vg[1]);
        Assert.Equal(new[]
        {
            "1. 1 | Cynthia Shirona | 1-0-0 | 3pts | https://flagcdn.com/h60/ca.png | 100.00% | 0.00%",
            "2. 2 | Lance Wataru | 0-1-0 | 0pts | https://flagcdn.com/h60/ca.png | 0.00% | 100.00%",
        }, vg.Skip(4));
    }

    [Fact]
    public void DivisionButtonsLoadThatDivision()
    {
        using var phone = new Phone();
        Assert.Equal("2. 2 | Calem Xavier | 0-1-0 | 0pts | https://flagcdn.com/h60/fr.png | 0.00% | 100.00%", phone.Do("tap 2", "click S").Last());
        Assert.Equal("1. 1 | Ren Sato | 1-0-0 | 3pts | https://flagcdn.com/h60/jp.png | 100.00% | 0.00%", phone.Do("click J")[4]);
        Assert.Equal(Masters, phone.Do("click M").Skip(4));
        // Vancouver has no Seniors on the site: an empty list, not the Masters, until M is clicked.
        Assert.Equal(4, phone.Do("tab VG", "tap 2", "click S").Length);
        // Refresh still finds no Seniors file, so only the four header lines remain, and clicking
        // M adds the two Masters rows.
        Assert.Equal(4, phone.Do("refresh").Length);
        Assert.Equal(6, phone.Do("click M").Length);
    }

    [Fact]
    public void SearchFiltersByNameIgnoringAccentsAndEmptySearchShowsAll()
    {
        using var phone = new Phone();
        // Skip(3) keeps the search line so that the echoed query is checked too; the unaccented
        // query matches the accented first name.
        Assert.Equal(new[] { "search: jose", Masters[0] }, phone.Do("tap 2", "search jose").Skip(3));
        Assert.Equal(Masters, phone.Do("search").Skip(4));
        Assert.Equal(new[] { "search: nobody" }, phone.Do("search nobody").Skip(3));
    }

    [Fact]
    public void TappingAFlagShowsThatCountryAndTappingItAgainShowsAll()
    {
        using var phone = new Phone();
        // Image 4 is the fourth row's flag. Only that country's row remains, renumbered 1 while
        // keeping standing 4.
        Assert.Equal(new[] { Masters[3].Replace("4. 4", "1. 4") }, phone.Do("tap 2", "image 4").Skip(4));
        Assert.Equal(Masters, phone.Do("image 1").Skip(4));
        Assert.Equal(new[] { Masters[1].Replace("2. 2", "1. 2"), Masters[2].Replace("3. 3", "2. 3") }, phone.Do("image 2").Skip(4));
        Assert.Equal(Masters, phone.Do("image 1").Skip(4));
    }

    [Fact]
    public void NameAndCountrySplitOnTheBracketedCode()
    {
        new App();
        var model = new StandingViewModel();
        Assert.Equal("José García", model.GetName("José García [ES]"));
        Assert.Equal("ES", model.GetCountry("José García [ES]"));
        Assert.Equal("Ash Ketchum", model.GetName("Ash Ketchum"));
        // Without a bracketed code, both methods return the whole input.
        Assert.Equal("Ash Ketchum", model.GetCountry("Ash Ketchum"));
    }
}
