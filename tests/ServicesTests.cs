/*
 * Tests the game's services: time sync against a separately launched TimeServer.dll, store
 * purchases, balance checks, reward videos and the review reward. Some tests run the game in this
 * process after World.Start; others start it with Play.Run and read its screens. Sync sets
 * GAME_TIME_SERVER before World.Start and clears it afterwards, because the variable belongs to
 * the whole test process. FreePort is also used by Play to build an address where no server
 * listens.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Soomla.Store;
using UnityEngine;
using Xunit;

[Collection("engine")]
public class ServicesTests
{
    /// <summary>
    /// The time server stand-in on a free port of this machine, signing with the given key.
    /// </summary>
    sealed class TimeServer : IDisposable
    {
        readonly Process process;
        public readonly string Url;

        public TimeServer(string key)
        {
            var port = FreePort();
            var dll = Path.Combine(AppContext.BaseDirectory, "TimeServer.dll");
            // The port and the signing key are passed as arguments to the server.
            process = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" " + port + " " + key) { RedirectStandardOutput = true });
            // Blocks until the server prints its first line, so Url is handed out only once the
            // process has started up.
            process.StandardOutput.ReadLine();
            Url = "http://127.0.0.1:" + port + "/time";
        }

        public void Dispose()
        {
            // Kill and then WaitForExit, so the process has ended before Dispose returns.
            process.Kill();
            process.WaitForExit();
        }
    }

    public static int FreePort()
    {
        // Port 0 lets the operating system choose an unused loopback port, which is read back
        // before the listener stops.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    /// <summary>
    /// Runs one frame, starts the sync, checks the loading menu, then runs 3 more seconds for the
    /// reply; it returns the callback's value, or null if the callback never ran.
    /// </summary>
    static bool? Sync(string url, bool quiet)
    {
        Environment.SetEnvironmentVariable("GAME_TIME_SERVER", url);
        World.Start();
        Engine.Run(1);
        bool? result = null;
        TimeClient.Instance.SyncTime(ok => result = ok, quiet);
        // A quiet sync shows no loading menu; a loud one does.
        Assert.Equal(quiet, !Menus.Instance.menus["LoadingMenu"].gameObject.activeSelf);
        Engine.Run(3);
        Environment.SetEnvironmentVariable("GAME_TIME_SERVER", null);
        return result;
    }

    [Fact]
    public void SyncTimeTakesTheSignedServerTime()
    {
        using (var server = new TimeServer(TimeClient.key))
        {
            Assert.True(Sync(server.Url, false));
        }
        // The synced time lies within a minute of the local clock.
        Assert.InRange(UserData.Instance.timeMgr.serverTime, DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        Assert.False(Menus.Instance.menus["NormalDialog"].gameObject.activeSelf);
    }

    [Fact]
    public void ABadSignatureOrNoServerIsAnError()
    {
        // The server signs with a different key, so its answer is rejected.
        using (var server = new TimeServer("another key"))
        {
            Assert.False(Sync(server.Url, false));
        }
        var dialog = Menus.Instance.menus["NormalDialog"].GetComponent<NormalDialog>();
        Assert.True(dialog.gameObject.activeSelf);
        Assert.Equal("Unknown Error", dialog.descriptionText.text);
        // MinValue means no server time was taken.
        Assert.Equal(DateTime.MinValue, UserData.Instance.timeMgr.serverTime);

        // Quiet: no loading menu and no dialog.
        Assert.False(Sync("http://127.0.0.1:" + FreePort() + "/time", true));
        Assert.False(Menus.Instance.menus["NormalDialog"].gameObject.activeSelf);
        Assert.Equal(DateTime.MinValue, UserData.Instance.timeMgr.serverTime);
    }

    [Fact]
    public void TheStartSyncsTheServerTimeQuietly()
    {
        var save = Play.NewSave();
        // Reads serverTime from userdata.bin as JSON on each call, so it sees whatever the last
        // run saved.
        Func<DateTime> serverTime = () => (DateTime)Newtonsoft.Json.Linq.JObject.Parse(File.ReadAllText(Path.Combine(save, "userdata.bin")))["timeMgr"]["serverTime"];
        using (var server = new TimeServer("another key"))
        {
            // With the wrong key at the start, the sync stays quiet: the menu shows and no dialog
            // appears.
            var screen = Play.Screen(Play.Run(save, "click GameStart\nwait 3\nshow", timeServer: server.Url));
            Assert.Contains("Menus/MainMenu/Content/PlayButton", screen);
            Assert.DoesNotContain("NormalDialog", screen);
        }
        Assert.Equal(DateTime.MinValue, serverTime());
        using (var server = new TimeServer(TimeClient.key))
        {
            // A second run with the right key stores the server time, even though it only waits.
            Play.Run(save, "wait 3", timeServer: server.Url);
        }
        Assert.InRange(serverTime(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
    }

    [Fact]
    public void ADailyGemsPurchaseIsRecordedAndFillsThirtyGems()
    {
        var save = World.Start();
        var gems = UserData.Instance.diamond;
        // Raises the store's purchase event directly, with no store involved.
        StoreEvents.RaiseMarketPurchase(IAPAssets.DAILY_GEMS_ID);
        Assert.Equal(gems + 30, UserData.Instance.diamond);
        Assert.Contains(IAPAssets.DAILY_GEMS_ID, File.ReadAllText(Path.Combine(save, "userdata.bin")));
        // A price of 0.99 is formatted as a dollar string with two decimals.
        Assert.Equal("$0.99", new MarketItem("x", 0.99).GetPriceString());
    }

    [Fact]
    public void BalancesRefuseWhatIsShortAndTellTheMenus()
    {
        World.Start();
        var updates = 0;
        UserData.onMoneysUpdate = () => updates++;
        // 6 is more than the 5 tickets held, so the spend is refused and nothing changes.
        Assert.False(UserData.Instance.ConsumeTicket(6));
        Assert.Equal(5, UserData.Instance.ticket);
        Assert.True(UserData.Instance.ConsumeTicket(5));
        Assert.Equal(0, UserData.Instance.ticket);
        // Only the successful spend raised an update.
        Assert.Equal(1, updates);
        // Clears the static handler so later tests do not count into this closure.
        UserData.onMoneysUpdate = null;
    }

    [Fact]
    public void ACachedRewardVideoGrantsItsRewards()
    {
        var save = Play.NewSave();
        // The lan network lets the cache fill; the first Show, before Cache, grants nothing.
        var output = Play.Run(save, "click GameStart\nsend RewardVideos Show\nsend RewardVideos Cache\nsend RewardVideos Show\nwait 1\nshow\nwait 2\nshow", network: "lan");
        var screens = Play.Screens(output);
        // 9363636 + 100 = 9363736 coins and 363636 + 5 = 363641 gems.
        Assert.Contains("Menus/MainMenu/Content/Coins \"9363736\"", screens[0]);
        Assert.Contains("Menus/MainMenu/Content/Diamonds \"363641\"", screens[0]);
        // Both tips show, one after the other.
        Assert.Contains("Tips/Text \"Get Gems x 5\"", screens[0]);
        Assert.Contains("Tips/Text \"Get Coins x 100\"", screens[1]);

        // Off a LAN nothing is cached, so nothing is shown or granted.
        var screen = Play.Screen(Play.Run(Play.NewSave(), "click GameStart\nsend RewardVideos Cache\nsend RewardVideos Show\nwait 1\nshow"));
        // The coins are still the starting balance.
        Assert.Contains("Menus/MainMenu/Content/Coins \"9363636\"", screen);
    }

    [Fact]
    public void AReviewIsRewardedOnceWithATip()
    {
        // Tutorials done: nothing else at the start writes the save.
        var save = TitleAndMenusTests.Seeded(j => j["reviewing"] = true);
        // 363636 + 100 = 363736 gems.
        var screen = Play.Screen(Play.Run(save, "click GameStart\nwait 1\nshow"));
        Assert.Contains("Tips/Text \"Get Gems x 100\"", screen);
        Assert.Contains("Menus/MainMenu/Content/Diamonds \"363736\"", screen);
        // The second run on the same save grants nothing more, and the balance stays where it was.
        screen = Play.Screen(Play.Run(save, "click GameStart\nwait 1\nshow"));
        Assert.DoesNotContain("Get Gems", screen);
        Assert.Contains("Menus/MainMenu/Content/Diamonds \"363736\"", screen);
    }
}
