/*
 * Exercises the player's side box. Barrages and video marks are sent to the service fixture and
 * read back, a link click is handed to the browser command, BarrageSet is laid out and walked by
 * range, and the ad list is queried. The constructor runs before each test and makes sure a
 * session exists, without replacing one already set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Weldania.Controls;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using Weldania.Video.Subtitles.WinFormUI.Controls.Widgets;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    /// <summary>
    /// The player's side box: barrages and video marks on the video-links API of the stand-in
    /// service, the layout of barrages over the video, and the ad list.
    /// </summary>
    public class SideBoxTests : IClassFixture<StandInServiceFixture>
    {
        public SideBoxTests()
        {
            if (AccountSession.Instance == null) AccountSession.Instance = new AccountSession();
        }

        [Fact]
        public void Barrage_SentIsLoadedBack_AndAnUnknownVideoHasNone()
        {
            // A fresh hash means the loaded set holds only the barrage sent here.
            string hash = Guid.NewGuid().ToString("N");
            var created = new DateTime(2026, 1, 2, 3, 4, 5);
            // The time goes in as CreateAt and comes back as CreateTime.
            Assert.True(BarrageSession.Instance.Add(hash, new BarrageData { Content = "好看 nice", EnterTime = 12.5f, CreateAt = created }));

            BarrageSet set = BarrageSession.Instance.Load(hash);
            Assert.Equal(1, set.Count);
            Assert.Equal("好看 nice", set[0].Content);
            Assert.Equal(12.5f, set[0].EnterTime);
            Assert.Equal(created, set[0].CreateTime);
            // An unknown hash yields an empty set, not null.
            Assert.Equal(0, BarrageSession.Instance.Load(Guid.NewGuid().ToString("N")).Count);
        }

        [Fact]
        public void VideoMark_AddedShowsAsItsLinkType_AndDeleteRemovesIt()
        {
            string hash = Guid.NewGuid().ToString("N");
            var link = new OutLinkVideoLink { Start = 2, End = 5, Url = "http://www.example.com/", Text = "more" };
            // The link gets its mark data for the hash and is serialized before link.Data is sent.
            link.AllocVideoMarkData(hash);
            link.Serialize();
            Assert.True(VideoMarkSession.Instance.Add(link.Data));

            VideoLinkSet links = VideoMarkSession.Instance.LoadVideoLinksFromWeb(hash);
            // The mark comes back as the same link type, not as a base link.
            Assert.IsType<OutLinkVideoLink>(Assert.Single(links));
            Assert.Equal("http://www.example.com/", links[0].Url);
            // 3 s lies within the link's 2–5 s span.
            Assert.True(links[0].Match(3));

            // Delete takes the hash, the mark's id and its account. Afterwards the hash loads no
            // links.
            Assert.True(VideoMarkSession.Instance.Delete(hash, link.Data.Id, link.Data.Account));
            Assert.Empty(VideoMarkSession.Instance.LoadVideoLinksFromWeb(hash));
        }

        [Fact]
        public void VideoLink_ClickOpensItsAddressInTheBrowser()
        {
            string opened = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // The script writes the address to a .tmp file and then renames it, so the polling
            // test never reads a half-written file.
            File.WriteAllText(opened + ".sh", "echo \"$1\" > " + opened + ".tmp && mv " + opened + ".tmp " + opened + "\n");
            // The click is expected to run the BROWSER command with the address as its argument.
            Environment.SetEnvironmentVariable("BROWSER", "sh " + opened + ".sh");
            try
            {
                // The query and fragment check that the address reaches the script unchanged.
                new OutLinkVideoLink { Url = "http://www.example.com/a?b=1&c=2#d" }.RaiseMouse(MouseKind.Click, new MouseEventArgs());
                // Polls every 100 ms, for up to 10 s, until the script's file appears.
                for (int i = 0; i < 100 && !File.Exists(opened); i++) Thread.Sleep(100);
                Assert.Equal("http://www.example.com/a?b=1&c=2#d", File.ReadAllText(opened).Trim());
            }
            finally
            {
                Environment.SetEnvironmentVariable("BROWSER", null);
            }
        }

        [Fact]
        public void Layout_PlacesNewCommentsByEntryTimeInsideTheBand_AndKeepsPlacedOnes()
        {
            var set = new BarrageSet();
            set.Add(new Barrage { Content = "later", EnterTime = 20 });
            set.Add(new Barrage { Content = "placed", EnterTime = 15, X = 9, Y = 0.5f });
            set.Add(new Barrage { Content = "first", EnterTime = 10 });
            // New comments get X = 0.01 × EnterTime, e.g. 0.1 for EnterTime 10, and a Y inside
            // 0.1–0.7. The set ends up ordered by EnterTime.
            set.Layout(0.01f, 1.6f);

            Assert.Equal(new[] { "first", "placed", "later" }, new[] { set[0].Content, set[1].Content, set[2].Content });
            // A comment that already has a position keeps its X and Y.
            Assert.Equal(9f, set[1].X);
            Assert.Equal(0.5f, set[1].Y);
            foreach (Barrage b in new[] { set[0], set[2] })
            {
                Assert.Equal(0.01f * b.EnterTime, b.X);
                Assert.InRange(b.Y, 0.1f, 0.7f);
                Assert.True(b.Width > 0 && b.Height > 0);
            }
        }

        [Fact]
        public void Layout_PushesACommentLandingOnAnEarlierOneBelowIt()
        {
            // The earlier comment covers the top of a tall band, so a new one landing on it is
            // pushed down by its own height until clear, within the ten tries.
            for (int run = 0; run < 30; run++)
            {
                var set = new BarrageSet();
                // The wall covers Y from 0.1 to 20.1, so the new comment must land at or below
                // 20.1.
                var wall = new Barrage { Content = "wall", EnterTime = 0, X = 0, Width = 1, Y = 0.1f, Height = 20 };
                set.Add(wall);
                set.Add(new Barrage { Content = "弹幕", EnterTime = 1 });
                set.Layout(0.01f, 100f, 0.1f, -100f);
                Assert.True(set[1].Y >= wall.Y + wall.Height, "placed at " + set[1].Y);
            }
        }

        [Fact]
        public void Layout_LeavesCommentsUnplacedWhenNoBandIsLeft()
        {
            var set = new BarrageSet();
            set.Add(new Barrage { Content = "弹幕", EnterTime = 1 });
            // A band from 0.5 to 0.5 leaves no room, so Y and Width keep their zero defaults.
            set.Layout(0.01f, 1.6f, 0.5f, 0.5f);
            Assert.Equal(0f, set[0].Y);
            Assert.Equal(0f, set[0].Width);
        }

        [Fact]
        public void ForEach_VisitsCommentsWhoseSpanMeetsTheRange()
        {
            var set = new BarrageSet();
            set.Add(new Barrage { Content = "a", X = 0, Width = 1 });
            set.Add(new Barrage { Content = "b", X = 2, Width = 1 });
            var seen = new List<string>();
            // With 0.5 and 2 only a is visited. The second call, with 3 and 0, visits nothing, so
            // seen keeps one entry.
            set.ForEach(0.5f, 2f, b => seen.Add(b.Content));
            Assert.Equal(new[] { "a" }, seen);
            set.ForEach(3f, 0f, b => seen.Add(b.Content));
            Assert.Single(seen);
        }

        [Fact]
        public void ADQuery_PairsEachImageWithItsLinkAndTime()
        {
            List<AD> ads = null;
            var done = new ManualResetEvent(false);
            // The list arrives through the callback, so the test waits on the event for up to 20
            // s.
            new ADQueryRPC("0123456789abcdef", list =>
            {
                ads = list;
                done.Set();
            }).Request();
            Assert.True(done.WaitOne(20000));

            Assert.Equal(3, ads.Count);
            Assert.Equal("http://zmt.subtitles.example/ad/ad02.png", ads[1].ImageUrl);
            Assert.Equal("http://zmt.subtitles.example/ad/ad02.html", ads[1].Url);
            // The second ad starts at 0, and the third runs from 30 to 60.
            Assert.Equal(0, ads[1].Start);
            Assert.Equal(30, ads[2].Start);
            Assert.Equal(60, ads[2].End);
        }
    }
}
