/*
 * Checks the tournament list screens of the simulated phone. The first line is the tab bar with
 * the chosen tab in brackets and the second is the title. After them come numbered rows of name,
 * date range and M, S and J counts, newest first.
 */
namespace Obdebex.Tests;

public class TournamentsTests
{
    [Fact]
    public void TcgTabListsTournamentsNewestFirstWithPlayerCounts()
    {
        using var phone = new Phone();
        Assert.Equal(new[]
        {
            "[TCG]  VG",
            "== TCG Tournaments ==",
            "1. Osaka Special Event | 2026-05-02 - 2026-05-03 | ",
            "2. Lille Regional Championship | 2026-03-14 - 2026-03-15 | M:4 - S:2 - J:2",
            "3. Austin League Cup | 2025-11-08 - 2025-11-08 | M:30 - S:10 - J:8",
        }, phone.Screen);
    }

    [Fact]
    public void VgTabListsVgTournaments()
    {
        using var phone = new Phone();
        Assert.Equal(new[]
        {
            "TCG  [VG]",
            "== VG Tournaments ==",
            "1. Bologna VGC Regional | 2026-06-10 - 2026-06-11 | M:50 - S:9 - J:6",
            "2. Vancouver VGC Regional | 2026-02-20 - 2026-02-22 | M:2 - S:0 - J:0",
        }, phone.Do("tab VG"));
    }

    [Fact]
    public void RefreshReloadsTheListFromTheSite()
    {
        using var phone = new Phone();
        // The tournaments.json in the phone's data folder serves as the site's list, so renaming
        // an entry there shows after a refresh in the third row, at index 4.
        var file = Path.Combine(phone.Data, "standings", "tournaments.json");
        File.WriteAllText(file, File.ReadAllText(file).Replace("Austin League Cup", "Austin League Challenge"));
        Assert.Equal("3. Austin League Challenge | 2025-11-08 - 2025-11-08 | M:30 - S:10 - J:8", phone.Do("refresh")[4]);
    }

    [Fact]
    public void ShowTabHidesAndShowsTheTabBar()
    {
        using var phone = new Phone();
        var shell = (AppShell)phone.App.MainPage;
        // Hiding the tab bar drops its line, so the title moves up to the first line.
        shell.ShowTab(false);
        Assert.Equal("== TCG Tournaments ==", phone.Screen[0]);
        shell.ShowTab(true);
        Assert.Equal("[TCG]  VG", phone.Screen[0]);
    }
}
