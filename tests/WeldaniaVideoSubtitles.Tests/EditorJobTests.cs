/*
 * Drives the real editor window through WinForms: it opens a generated clip, presses buttons,
 * drags on the waveform, types keys and answers dialogs, then checks the workspace, the subtitles
 * and the saved files. Ui reads private fields and calls private methods by reflection up the base
 * types, pumps messages while it waits, and answers a modal dialog with a timer that ticks inside
 * that dialog's loop, so Answer must come before the call that opens it. EditorJobTests share one
 * window; the restart, account and language tests open their own windows or AppDomains.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Weldania.Video.Subtitles.Serialize;
using Weldania.Video.Subtitles.WinFormUI;
using Weldania.Video.Subtitles.WinFormUI.Controls;
using Weldania.Video.Subtitles.WinFormUI.Language;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    /// <summary>
    /// Window helpers: pumping the message loop, private members, and answers to the modal
    /// dialogs a job opens (a timer that runs inside the dialog's own loop).
    /// </summary>
    static class Ui
    {
        /// <summary>
        /// Processes window messages for ms milliseconds, sleeping 10 ms between rounds; used where
        /// time must pass (playback, a possible unwanted start) rather than where a state must be
        /// reached.
        /// </summary>
        public static void Pump(int ms)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
        }

        /// <summary>
        /// Polls done while pumping messages and returns done() asked once more after the loop, so
        /// a condition that turns true right at the timeout still counts; a timeout never throws,
        /// and the caller decides whether to assert.
        /// </summary>
        public static bool WaitFor(Func<bool> done, int ms)
        {
            var sw = Stopwatch.StartNew();
            while (!done() && sw.ElapsedMilliseconds < ms) { Application.DoEvents(); System.Threading.Thread.Sleep(10); }
            return done();
        }

        /// <summary>
        /// Looks through the members each type declares itself, from the object's type up to
        /// object, so private members of base classes are found too; the first match by name wins,
        /// and MissingMemberException is thrown when no type has one.
        /// </summary>
        static MemberInfo Member(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                var m = t.GetMember(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault();
                if (m != null) return m;
            }
            throw new MissingMemberException(name);
        }

        /// <summary>
        /// The name must be a field or a property: anything else Member finds fails the
        /// PropertyInfo cast.
        /// </summary>
        public static T Get<T>(object o, string name)
        {
            var m = Member(o.GetType(), name);
            return (T)(m is FieldInfo ? ((FieldInfo)m).GetValue(o) : ((PropertyInfo)m).GetValue(o));
        }

        /// <summary>
        /// Matches by name and parameter count only, not types, so between overloads with the same
        /// count the first one reflection lists is taken; a single null argument must be passed as
        /// new object[] { null }, as the btnAdd_Click call does, to count as one argument.
        /// </summary>
        public static object Call(object o, string name, params object[] args)
        {
            for (var t = o.GetType(); t != null; t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                if (m != null) return m.Invoke(o, args);
            }
            throw new MissingMethodException(name);
        }

        /// <summary>
        /// The next visible T gets act, run inside its modal loop.
        /// </summary>
        public static void Answer<T>(Action<T> act) where T : Form
        {
            // A WinForms timer ticks on the UI thread's message loop, including the modal loop of
            // ShowDialog, so it can answer a dialog while the code that opened it is blocked; it
            // keeps ticking every 50 ms until a visible form of type T appears.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // Only visible forms count, so a hidden form of the same type still in OpenForms
                // is not answered.
                var form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (form == null) return;
                // Stopped and disposed before act runs, so a single dialog is answered even if act
                // itself opens another T.
                timer.Stop();
                timer.Dispose();
                act(form);
            };
            timer.Start();
        }

        public static void Answer(DialogResult result)
        {
            // Setting DialogResult on a form shown modally closes it with that result.
            Answer<FrmMessageBox>(f => f.DialogResult = result);
        }

        public static void Ok(Form f)
        {
            // Clicks the dialog's own private button, so its handler runs and takes the values set
            // in the form's fields, which setting DialogResult alone would skip.
            Get<Button>(f, "btnOk").PerformClick();
        }

        public static void Send(Control c, int msg, int x, int y)
        {
            // lParam holds y in the high 16 bits and x in the low: x 30, y 20 gives (20 << 16) |
            // 30 = 1310750; wParam is 1 for the press message only. The message goes straight to
            // WndProc by reflection, not through the queue.
            var m = Message.Create(c.Handle, msg, (IntPtr)(msg == 0x201 ? 1 : 0), (IntPtr)((y << 16) | (x & 0xFFFF)));
            Call(c, "WndProc", m);
        }

        /// <summary>
        /// A press at (x, y) of c, a move to (x + dx, y) and a release, the move and release seen
        /// by the program's global mouse filter at the pointer's place.
        /// </summary>
        public static void Drag(Control c, int x, int y, int dx)
        {
            // The move and release below carry a zero lParam, so the filter can only learn the
            // place from Cursor.Position, which is therefore set before the press and again before
            // the move.
            Cursor.Position = c.PointToScreen(new Point(x, y));
            Send(c, 0x201, x, y);
            // A new GlobalMouseHandler is called directly, so the move and release take effect at
            // once without a message pump.
            var filter = new GlobalMouseHandler();
            Cursor.Position = c.PointToScreen(new Point(x + dx, y));
            var move = Message.Create(c.Handle, 0x200, IntPtr.Zero, IntPtr.Zero);
            filter.PreFilterMessage(ref move);
            var up = Message.Create(c.Handle, 0x202, IntPtr.Zero, IntPtr.Zero);
            filter.PreFilterMessage(ref up);
        }

        /// <summary>
        /// ffmpeg builds the clip from lavfi sources: the same tone expression on both stereo
        /// channels at 44.1 kHz and a 320x240 test picture at 25 frames a second, encoded as mpeg4
        /// and aac, -shortest ending it with the shorter stream. Outside the bursts the expression
        /// gives 0, which the waveform test relies on.
        /// </summary>
        public static string MakeClip(string dir, string name, double seconds)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            // Speech-like bursts: a wavering tone at 1-2.2 s, 4-5 s and 7-8.5 s.
            string tone = "if(between(t,1,2.2)+between(t,4,5)+between(t,7,8.5),0.5*sin(2*PI*(220+80*sin(2*PI*3*t))*t)*(0.6+0.4*sin(2*PI*4*t)),0)";
            var psi = new ProcessStartInfo("ffmpeg", "-v error -y -f lavfi -i \"aevalsrc='" + tone + "|" + tone + "':s=44100:d=" + seconds
                + "\" -f lavfi -i testsrc=s=320x240:r=25:d=" + seconds + " -c:v mpeg4 -c:a aac -shortest \"" + path + "\"") { UseShellExecute = false };
            using (var p = Process.Start(psi)) p.WaitForExit();
            return path;
        }

        /// <summary>
        /// The editor window on a video; a window that fails to open is closed again, as no window
        /// may outlive its test (one left open keeps the runner from exiting).
        /// </summary>
        public static FrmMain Open(string video)
        {
            // The video path is set before Show.
            var main = new FrmMain(false) { DefaultVideoPath = video };
            main.Show();
            // Read from the static AccountSession.Instance, so it is the player of the window
            // opened last.
            var ws = (UCWorkspace)AccountSession.Instance.Player;
            // The window counts as open once the workspace has a reader and the player box shows a
            // frame; this can take up to 30 s.
            bool opened = WaitFor(() => ws.Reader != null && Get<UCVideoPlayer>(ws, "box").Image != null, 30000);
            if (!opened) Close(main);
            Assert.True(opened);
            return main;
        }

        public static void Close(FrmMain main)
        {
            // CloseVideo runs before Hide; the FrmMain object is hidden, not disposed.
            Get<UCWorkspace>(main, "_workspace").CloseVideo(true);
            main.Hide();
        }
    }

    /// <summary>
    /// The editor window (new FrmMain(false)) on a 16 s clip given as the start argument, working
    /// in a folder of its own (data, global.dat).
    /// </summary>
    public class EditorWindowFixture : IDisposable
    {
        /// <summary>
        /// Made the current directory in the constructor, so files the editor writes by relative
        /// path, such as the global.dat the volume test reads, land here.
        /// </summary>
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "weldania-editor-" + Guid.NewGuid().ToString("N"));
        public readonly string Clip;
        public readonly FrmMain Main;
        private readonly string _oldDir = Environment.CurrentDirectory;

        public EditorWindowFixture()
        {
            // MakeClip creates Dir itself before writing the 16 s clip into it.
            Clip = Ui.MakeClip(Dir, "clip.mp4", 16);
            // Set before the window opens, so everything it writes from its start goes to Dir.
            Environment.CurrentDirectory = Dir;
            Main = Ui.Open(Clip);
        }

        public void Dispose()
        {
            // The window is closed first, then the old directory is restored, and only then is the
            // folder deleted with all its contents.
            Ui.Close(Main);
            Environment.CurrentDirectory = _oldDir;
            Directory.Delete(Dir, true);
        }
    }

    public class EditorJobTests : IClassFixture<EditorWindowFixture>
    {
        readonly EditorWindowFixture _fx;
        readonly UCWorkspace _ws;

        /// <summary>
        /// xUnit builds a new EditorJobTests for each test, so this seek to 0 runs before every
        /// test on the one shared window.
        /// </summary>
        public EditorJobTests(EditorWindowFixture fx)
        {
            _fx = fx;
            _ws = Ui.Get<UCWorkspace>(fx.Main, "_workspace");
            _ws.Seek(0, 0, true);
        }

        /// <summary>
        /// A private member of the workspace, read by name.
        /// </summary>
        T Part<T>(string name) { return Ui.Get<T>(_ws, name); }

        /// <summary>
        /// Start/end pairs; subtitle i gets raw text "r<i>" and translation "t<i>".
        /// </summary>
        List<SubtitleInfo> Load(params double[] times)
        {
            // Times come in start/end pairs: Load(6, 7, 8, 9) gives 6–7 with "r0"/"t0" and 8–9
            // with "r1"/"t1"; Load() with no times empties the list. An odd count reads past the
            // array's end and throws.
            var list = new List<SubtitleInfo>();
            for (int i = 0; i < times.Length; i += 2)
                list.Add(new SubtitleInfo { Start = times[i], End = times[i + 1], TextRaw = "r" + i / 2, TextTranslated = "t" + i / 2 });
            _ws.LoadSubtitles(list);
            // The result is read back from _ws.Subtitles, so the test holds the objects the
            // workspace holds and sees its edits to them.
            return Enumerable.Range(0, _ws.Subtitles.Count).Select(i => _ws.Subtitles[i]).ToList();
        }

        void PauseAt(double t)
        {
            // The waveform is redrawn after the seek, so bands and PixelsPerSecond match time t
            // before a drag measures positions on it.
            _ws.Seek(t, t, true);
            Part<UCSoundDisplay>("cvsSound").UpdateDisplay();
        }

        [Fact]
        public void TheStartArgumentOpensTheVideoWithFramesAndWaveform()
        {
            Assert.Equal(_fx.Clip, AccountSession.Instance.Video.VideoPath);
            Assert.NotNull(Part<UCVideoPlayer>("box").Image);
            // 100 waveform points a second: loud in the burst at 1-2.2 s, quiet at 3 s.
            Assert.InRange(_ws.Samples.Count, 1550, 1700);
            Assert.True(_ws.Samples[150] > 100 && _ws.Samples[300] < 10);
        }

        [Fact]
        public void ThePlayerButtonPlaysAndPauses()
        {
            var box = Part<UCVideoPlayer>("box");
            box.OnToogle();
            // Waits until playback has really passed 0.5 s; the second toggle then pauses, and 500
            // ms of pumping must leave Current where it was.
            Assert.True(Ui.WaitFor(() => !_ws.Paused && _ws.Current > 0.5, 30000));
            box.OnToogle();
            double t = _ws.Current;
            Ui.Pump(500);
            Assert.True(_ws.Paused);
            Assert.Equal(t, _ws.Current);
        }

        [Fact]
        public void TheBarSeeksThereAndStaysPaused()
        {
            var bar = Part<Weldania.Video.Subtitles.WinFormUI.UCColorSlider>("trace");
            // Half of Maximum must seek to half of TotalTime within 0.1 s; the 600 ms pump
            // afterwards checks that the seek did not start playback.
            bar.Value = bar.Maximum / 2;
            Assert.True(Ui.WaitFor(() => Math.Abs(_ws.Current - _ws.TotalTime / 2) < 0.1, 20000));
            Ui.Pump(600);
            Assert.True(_ws.Paused);
            Assert.True(Math.Abs(_ws.Current - _ws.TotalTime / 2) < 0.1);
        }

        [Fact]
        public void StepButtonsMoveTenAndOneSecond()
        {
            PauseAt(3);
            var times = new List<double>();
            foreach (var text in new[] { "+10s", "-1s", "+1s", "-10s" })
            {
                // The step buttons are Labels found by their text and clicked through the
                // protected OnClick; from 3 s: +10s gives 13, -1s 12, +1s 13, -10s 3, each rounded
                // to 2 places.
                Ui.Call(_ws.Controls.OfType<Label>().Single(l => l.Text == text), "OnClick", EventArgs.Empty);
                times.Add(Math.Round(_ws.Current, 2));
            }
            Assert.Equal(new[] { 13.0, 12.0, 13.0, 3.0 }, times);
        }

        [Fact]
        public void TheVolumeBarSetsThePlayerAndIsSaved()
        {
            var slider = Part<UCVideoPlayer>("box").DisplayObjects.OfType<UCVideoPlayer.VolumeSlider>().Single();
            // A release at 45 of the bar's 60 pixels is a quarter up.
            Ui.Call(slider, "OnMouseUp", new Weldania.Controls.MouseEventArgs { Y = 45, Button = Weldania.Controls.MouseButtons.Left });
            // Taking 45 from the top of the 60-pixel bar leaves 15 pixels, and 15 / 60 is 25;
            // global.dat is read from the current directory, which is the fixture's folder.
            Assert.Equal(25, _ws._vlcPlayer.GetVolume());
            Assert.Contains("Volume:25", File.ReadAllText("global.dat"));
        }

        [Fact]
        public void ZoomButtonsHalveAndDoubleTheWaveformWindow()
        {
            var sound = Part<UCSoundDisplay>("cvsSound");
            // The setting is static and shared; halving the window's seconds, 20 to 10 for
            // example, doubles PixelsPerSecond, and the zoom-out puts the seconds back for the
            // tests that follow.
            int seconds = Setting.SoundWindowWidthBySeconds;
            float pps = sound.PixelsPerSecond;
            Ui.Call(Part<UCImageButton>("btnZoomInSoundDisplay"), "OnClick", EventArgs.Empty);
            Assert.Equal(seconds / 2, Setting.SoundWindowWidthBySeconds);
            Assert.Equal(pps * 2, sound.PixelsPerSecond, 1);
            Ui.Call(Part<UCImageButton>("btnZoomOutSoundDisplay"), "OnClick", EventArgs.Empty);
            Assert.Equal(seconds, Setting.SoundWindowWidthBySeconds);
        }

        [Fact]
        public void DraggingOnThePausedWaveformAddsASubtitleAsLongAsTheDrag()
        {
            Load();
            PauseAt(6);
            var sound = Part<UCSoundDisplay>("cvsSound");
            // Paused at 6 s, the assertion places 6 s at the middle of the waveform: at 100 pixels
            // a second the press 40 pixels right of it is 6.4 s, and the 70-pixel drag makes the
            // subtitle 0.1 + 0.7 = 0.8 s long.
            Ui.Drag(sound, sound.Width / 2 + 40, sound.Height / 2, 70);

            var sub = Assert.Single(Enumerable.Range(0, _ws.Subtitles.Count).Select(i => _ws.Subtitles[i]));
            Assert.InRange(sub.Start, 6 + 40 / sound.PixelsPerSecond - 0.15, 6 + 40 / sound.PixelsPerSecond + 0.15);
            // At least 0.1 s long, then as long again as the drag.
            Assert.Equal(0.1 + 70 / sound.PixelsPerSecond, sub.End - sub.Start, 2);
        }

        [Fact]
        public void SpaceWhilePlayingInTapModeAddsASubtitle()
        {
            Load();
            // PatMode belongs to the shared session, so finally turns it off again for the other
            // tests.
            AccountSession.Instance.PatMode = true;
            try
            {
                _ws.SeekAndPlay(3);
                Assert.True(Ui.WaitFor(() => !_ws.Paused && _ws.Current > 3.1, 30000));
                var box = Part<UCVideoPlayer>("box");
                // A Space key-down and key-up pair with no window handle, given straight to the
                // main window's filter; the first pair opens a subtitle and the second, about a
                // second later, closes it.
                var down = Message.Create(IntPtr.Zero, 0x100, (IntPtr)Keys.Space, IntPtr.Zero);
                var up = Message.Create(IntPtr.Zero, 0x101, (IntPtr)Keys.Space, IntPtr.Zero);
                double start = _ws.Current;
                box.Focus();
                // & instead of && so the key-up is always sent; both calls must report the message
                // as handled.
                Assert.True(_fx.Main.PreFilterMessage(ref down) & _fx.Main.PreFilterMessage(ref up));
                Ui.Pump(1000);
                double end = _ws.Current;
                box.Focus();
                Assert.True(_fx.Main.PreFilterMessage(ref down) & _fx.Main.PreFilterMessage(ref up));
                _ws.Pause();

                var sub = Assert.Single(Enumerable.Range(0, _ws.Subtitles.Count).Select(i => _ws.Subtitles[i]));
                // The subtitle is expected to start 0.2 s before the first press and end at the
                // second, each to one decimal.
                Assert.Equal(start - 0.2, sub.Start, 1);
                Assert.Equal(end, sub.End, 1);
            }
            finally
            {
                AccountSession.Instance.PatMode = false;
            }
        }

        [Fact]
        public void DraggingABandsEdgeResizesIt()
        {
            var sub = Load(6, 7)[0];
            PauseAt(6.5);
            var sound = Part<UCSoundDisplay>("cvsSound");
            // Pressing 3 pixels inside the band's right edge grabs that edge, so the 35-pixel drag
            // moves End by 35 / PixelsPerSecond and leaves Start at 6.
            Ui.Drag(sound, (int)(sub.UI.X + sub.UI.Width) - 3, sound.Height / 2, 35);

            Assert.Equal(7 + 35 / sound.PixelsPerSecond, sub.End, 1);
            Assert.Equal(6, sub.Start);
        }

        [Fact]
        public void ABandsDeleteAsksAndNoKeepsIt()
        {
            var subs = Load(6, 7, 8, 9);
            PauseAt(7.5);
            // Queued before the delete because the confirmation is modal and blocks
            // OnSubtitleDelete; No keeps both, and Yes then removes the first and leaves subs[1].
            Ui.Answer(DialogResult.No);
            subs[0].UI.OnSubtitleDelete(subs[0]);
            Assert.Equal(2, _ws.Subtitles.Count);
            Ui.Answer(DialogResult.Yes);
            subs[0].UI.OnSubtitleDelete(subs[0]);
            Assert.Equal(new[] { subs[1] }, Enumerable.Range(0, _ws.Subtitles.Count).Select(i => _ws.Subtitles[i]));
        }

        [Fact]
        public void ABandsMergeJoinsTheNextOneAndStaysShown()
        {
            var subs = Load(6, 7, 8, 9);
            PauseAt(7.5);
            // Merging 6–7 with 8–9 leaves one subtitle, 6–9, which is the same object subs[0], and
            // its band must stay on the waveform.
            subs[0].UI.OnSubtitleRightMerge(subs[0]);

            Assert.Equal(1, _ws.Subtitles.Count);
            Assert.Equal(new[] { 6.0, 9.0 }, new[] { subs[0].Start, subs[0].End });
            Assert.True(Part<UCSoundDisplay>("cvsSound").Contains(subs[0].UI));
        }

        /// <summary>
        /// The table's row of sub, and the text box of its 原文 cell.
        /// </summary>
        SubEditView Row(SubtitleInfo sub, out RichTextBox rawBox)
        {
            // Rows are laid out first so the row for sub exists; it is found by reference to its
            // Data, and UpdateInnerState runs before the RichTextBox is read.
            var table = Part<UCFastSubTable>("EditorTable");
            table.UpdateDisplay(true, true);
            var row = Ui.Get<Weldania.Controls.Container>(table, "_cvs").Controls.OfType<SubEditView>().Single(v => v.Data == sub);
            var raw = Ui.Get<TextEditor>(row, "_txtRaw");
            raw.UpdateInnerState();
            rawBox = Ui.Get<RichTextBox>(raw, "_tbBox");
            return row;
        }

        [Fact]
        public void SpaceTypedWhilePausedInTapModeReachesTheTextBox()
        {
            RichTextBox box;
            Row(Load(2, 3)[0], out box);
            PauseAt(2.5);
            AccountSession.Instance.PatMode = true;
            try
            {
                box.Text = "";
                FocusMain();
                box.Focus();
                // SendWait goes through the system's input, so the main window must be active and
                // the box focused; in tap mode the Space must reach the text and add no subtitle.
                SendKeys.SendWait("a b");
                Assert.True(Ui.WaitFor(() => box.Text == "a b", 5000), box.Text);
            }
            finally
            {
                AccountSession.Instance.PatMode = false;
            }
        }

        /// <summary>
        /// Runs xdotool and waits for it; the real focus and clicks below go through the X server.
        /// </summary>
        static void Xdotool(string args)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false })) p.WaitForExit();
        }

        /// <summary>
        /// Keys reach the active window only, which a bare X server leaves to the user.
        /// </summary>
        void FocusMain()
        {
            // The window id given to xdotool is the form's Handle; the wait lasts until WinForms
            // itself sees the form as active.
            Xdotool("windowfocus " + _fx.Main.Handle);
            Assert.True(Ui.WaitFor(() => Form.ActiveForm == _fx.Main, 5000));
        }

        /// <summary>
        /// A real click at p of c.
        /// </summary>
        static void Click(Control c, Point p)
        {
            // Turns p from c's coordinates into screen coordinates; xdotool moves the pointer
            // there and clicks button 1.
            p = c.PointToScreen(p);
            Xdotool("mousemove " + p.X + " " + p.Y + " click 1");
        }

        [Fact]
        public void TypingAfterAPickInALeftBarMenuReachesTheClickedCell()
        {
            RichTextBox box;
            Row(Load(2, 3)[0], out box);
            PauseAt(2.5);
            var bar = Ui.Get<UCMainBar>(_fx.Main, "_mainBar");
            // The first menu of the bar; its first row turns tap mode on.
            var group = bar.DisplayObjects.OfType<Weldania.Controls.CmdGroup>().First(g => g.Count > 1);
            try
            {
                FocusMain();
                var at = group.LocalToGlobal(new Weldania.Image.PointD(group.Width / 2, group.Height / 2));
                Click(bar, new Point((int)at.X, (int)at.Y));
                UCGroupCmdList list = null;
                // The menu that opens is looked for among the controls of the bar's parent; the
                // point (40, 20) is in its first row.
                Assert.True(Ui.WaitFor(() => (list = bar.Parent.Controls.OfType<UCGroupCmdList>().FirstOrDefault()) != null, 5000));
                Click(list, new Point(40, 20));
                Assert.True(Ui.WaitFor(() => AccountSession.Instance.PatMode, 5000));
                box.Text = "";
                Click(box, new Point(5, 5));
                // Keys go where the focus is when they are sent, so the click must land first.
                Ui.WaitFor(() => box.Focused, 5000);
                SendKeys.SendWait("r s");
                Assert.True(Ui.WaitFor(() => box.Text == "r s", 5000), box.Text);
            }
            finally
            {
                AccountSession.Instance.PatMode = false;
            }
        }

        [Fact]
        public void TheTopMenusLanguageItemRunsNoOtherCommand()
        {
            // Single throws unless the top list has exactly one expanding item; the timer records
            // and closes any message box, and the click must open none.
            var language = Ui.Get<UCTopCmdList>(_fx.Main, "_topCmdList").Controls.OfType<UCBaseCmdList.UCCmdItemExpand>().Single();
            var asked = new List<string>();
            using (var timer = new Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (var box in Application.OpenForms.OfType<FrmMessageBox>().Where(f => f.Visible).ToList())
                    {
                        asked.Add(box.Text);
                        box.DialogResult = DialogResult.OK;
                    }
                };
                timer.Start();
                Ui.Call(language, "OnClick", EventArgs.Empty);
                Ui.Pump(200);
            }
            Assert.Empty(asked);
        }

        [Fact]
        public void TableEditsReachTheSubtitle()
        {
            var sub = Load(2, 3)[0];
            RichTextBox box;
            var row = Row(sub, out box);
            box.Text = "hello";
            // Losing focus carries the text into the subtitle; the time typed as 00:00:01:500 is
            // read as 1.5 s on leave, and the add button is expected to step it to 1.6.
            Ui.Call(box, "OnLostFocus", EventArgs.Empty);
            Assert.Equal("hello", sub.TextRaw);

            var start = Ui.Get<SubTimeView>(row, "_tvStart");
            Ui.Get<TextEditor>(start, "_editor").Text = "00:00:01:500";
            Ui.Call(start, "tbTime_Leave");
            Ui.Call(start, "btnAdd_Click", new object[] { null });
            Assert.Equal(1.6, sub.Start, 3);
        }

        [Fact]
        public void AListedWordIsRedInTheRowsScrolledIntoView()
        {
            // The word list is static, so "gun" is removed again in finally.
            Swords.Words.Add("gun");
            try
            {
                // 40 subtitles, 0.35 s apart and 0.3 s long, make more rows than the table shows,
                // so the last row starts out of view.
                _ws.LoadSubtitles(Enumerable.Range(0, 40).Select(i => new SubtitleInfo { Start = i * 0.35, End = i * 0.35 + 0.3, TextRaw = "a gun" }).ToList());
                var table = Part<UCFastSubTable>("EditorTable");
                table.UpdateDisplay(true, true);
                var last = Ui.Get<Weldania.Controls.Container>(table, "_cvs").Controls.OfType<SubEditView>().Last();
                // The rows scrolled out hand their text boxes on to the rows scrolled in.
                table.ScrollToItem(last);
                RichTextBox box = null;
                Assert.True(Ui.WaitFor(() => (box = Ui.Get<RichTextBox>(Ui.Get<TextEditor>(last, "_txtRaw"), "_tbBox")) != null, 5000));
                // Index 3 of "a gun" is the 'u', inside the listed word.
                box.Select(3, 1);
                Assert.Equal(Color.Red.ToArgb(), box.SelectionColor.ToArgb());
            }
            finally
            {
                Swords.Words.Remove("gun");
            }
        }

        [Fact]
        public void DeletingARowAsksAndNoKeepsIt()
        {
            var subs = Load(2, 3, 4, 5);
            var table = Part<UCFastSubTable>("EditorTable");
            Ui.Answer(DialogResult.No);
            // The table's own delete is called by reflection, with the same No-then-Yes answers as
            // the band test.
            Ui.Call(table, "OnSubtitleDelete", subs[1]);
            Assert.Equal(2, _ws.Subtitles.Count);
            Ui.Answer(DialogResult.Yes);
            Ui.Call(table, "OnSubtitleDelete", subs[1]);
            Assert.Equal(new[] { subs[0] }, Enumerable.Range(0, _ws.Subtitles.Count).Select(i => _ws.Subtitles[i]));
        }

        [Fact]
        public void SearchShowsOnlyTheMatchingRows()
        {
            Load(2, 3, 4, 5);
            var table = Part<UCFastSubTable>("EditorTable");
            // Of the texts "r0" and "r1" only one matches "r1"; an empty search shows both rows
            // again.
            Part<UCSubTableBottomBar>("pager").OnSearch("r1");
            Assert.Equal(1, Ui.Get<SubtitleSet>(table, "_filterSet").Count);
            Part<UCSubTableBottomBar>("pager").OnSearch("");
            Assert.Equal(2, Ui.Get<SubtitleSet>(table, "_filterSet").Count);
        }

        [Fact]
        public void TheBilingualSwitchHidesAndShowsTheTranslations()
        {
            var header = Part<UCSubTableHeader>("tableHeader");
            var table = Part<UCFastSubTable>("EditorTable");
            bool before = header.IsTranslateMode;
            // Toggling twice leaves the shared window as it was found.
            header.OnToogleClick();
            Assert.Equal(new[] { !before, !before }, new[] { header.IsTranslateMode, table.IsTranslateMode });
            header.OnToogleClick();
            Assert.Equal(new[] { before, before }, new[] { header.IsTranslateMode, table.IsTranslateMode });
        }

        [Fact]
        public void TheTargetLanguageBringsThatLanguagesTranslations()
        {
            var sub = Load(2, 3)[0];
            var video = AccountSession.Instance.Video;
            // The translation "t0" is kept as English; the project then targets Chinese, from which
            // the list offers English again.
            AccountSession.Instance.SwitchLang(_ws.Subtitles, "CN", "CN");
            var langs = Ui.Get<UCLangs>(Part<UCSubTableHeader>("tableHeader"), "cmbLangTo");
            langs.Reload("CN");
            langs.SelectedIndex = -1;
            // Setting -1 first makes picking index 0 a change even if 0 was already selected.
            langs.SelectedIndex = 0;

            Assert.Equal("EN", video.LangTo);
            Assert.Equal("t0", sub.TextTranslated);
        }

        [Fact]
        public void ClearingAsksThenClearsTranslationsOrTheTimeline()
        {
            var subs = Load(2, 3, 4, 5);
            var header = Part<UCSubTableHeader>("tableHeader");
            // OK on clearing translations leaves the raw texts and empties the translations, which
            // may come back null, hence the ?? ""; Cancel on clear-all keeps both subtitles and OK
            // removes them.
            Ui.Answer(DialogResult.OK);
            header.OnClearTranslate();
            Assert.Equal(new[] { "r0", "", "r1", "" }, subs.SelectMany(s => new[] { s.TextRaw, s.TextTranslated ?? "" }));
            Ui.Answer(DialogResult.Cancel);
            header.OnClearAll();
            Assert.Equal(2, _ws.Subtitles.Count);
            Ui.Answer(DialogResult.OK);
            header.OnClearAll();
            Assert.Equal(0, _ws.Subtitles.Count);
        }

        [Fact]
        public void ShiftingTheTimelineMovesEverySubtitle()
        {
            var subs = Load(2, 3, 4, 5);
            // A delta of 1.5 moves every start and end: 2–3 and 4–5 become 3.5–4.5 and 5.5–6.5.
            Ui.Answer<FrmAdjustTimeline>(f => { f.Delta = 1.5; Ui.Ok(f); });
            Part<UCSubTableHeader>("tableHeader").OnAdjustTime();
            Assert.Equal(new[] { 3.5, 4.5, 5.5, 6.5 }, subs.SelectMany(s => new[] { s.Start, s.End }));
        }

        [Fact]
        public void AStyleIsAddedAppliedOverTheVideoEditedAndDeleted()
        {
            Load(2, 3);
            PauseAt(2.5);
            var list = Ui.Get<UCSubStyleList>(Part<Panel>("cvsRight").Controls.OfType<UCSubStyleManager>().Single(), "styles");
            // Both answers are queued before AddStyle, the title first and then the editor; each
            // timer waits for its own form type, so their order of opening is what matters.
            Ui.Answer<FrmSetSubStyleTitle>(f => { f.StyleTitle = "big"; Ui.Ok(f); });
            Ui.Answer<FrmEditSubStyle>(f => { Ui.Get<NumericUpDown>(f, "_size").Value = 40; Ui.Ok(f); });
            Ui.Call(list, "AddStyle");
            var row = Ui.Get<List<ListRow>>(list, "_list").OfType<SubStyleRow>().Single(r => r.SubStyle.Title == "big");

            row.OnClick(row, SubStyleActionType.Accept);
            Assert.Equal(40, _ws.SubContext.SubStyle.FontSize);
            Assert.True(_ws.SubContext.NeedRender);
            // A click on the style's name opens its editor.
            Ui.Answer<FrmEditSubStyle>(f => { Ui.Get<NumericUpDown>(f, "_size").Value = 30; Ui.Ok(f); });
            list.Refresh();
            // A point inside the row's name, used as list coordinates; the press and release go
            // straight to WndProc and must open the editor that sets size 30.
            var name = row.LocalToGlobal(new Weldania.Image.PointD(30, 20));
            Ui.Send(list, 0x201, (int)name.X, (int)name.Y);
            Ui.Send(list, 0x202, (int)name.X, (int)name.Y);
            Assert.Equal(30, _ws.SubContext.SubStyle.FontSize);
            Ui.Answer(DialogResult.OK);
            row.OnClick(row, SubStyleActionType.Delete);
            // Styles can be null when none are saved, hence the empty list.
            Assert.DoesNotContain(AccountSession.Instance.LoadStyles().Styles ?? new List<SubtitleStyle>(), s => s.Title == "big");
        }
    }

    /// <summary>
    /// Jobs that need a window of their own: the work found again after a restart, and a dropped
    /// file.
    /// </summary>
    public class EditorRestartTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder as the
        /// current directory.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "weldania-restart-" + Guid.NewGuid().ToString("N"));
        readonly string _oldDir = Environment.CurrentDirectory;

        public EditorRestartTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.CurrentDirectory = _dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _oldDir;
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void SavedWorkIsFoundAgainAfterARestart_AndADroppedVideoOpens()
        {
            // Two clips, 4 s and 3 s: the first is opened, the second dropped later.
            string clip = Ui.MakeClip(_dir, "a.mp4", 4), other = Ui.MakeClip(_dir, "b.mp4", 3);
            var first = Ui.Open(clip);
            try
            {
                var ws = Ui.Get<UCWorkspace>(first, "_workspace");
                ws.LoadSubtitles(new List<SubtitleInfo> { new SubtitleInfo { Start = 1, End = 2 } });
                ws.Subtitles[0].TextRaw = "kept";
                // The save goes to the current directory, where the second opening of the same
                // clip must find the subtitle and its text.
                Ui.Get<UCMainBar>(first, "_mainBar").OnSave(null);
            }
            finally
            {
                Ui.Close(first);
            }

            var second = Ui.Open(clip);
            try
            {
                var ws = Ui.Get<UCWorkspace>(second, "_workspace");
                Assert.Equal(1, ws.Subtitles.Count);
                Assert.Equal("kept", ws.Subtitles[0].TextRaw);

                var data = new DataObject(DataFormats.FileDrop, new[] { other });
                // OnDragDrop is called directly with a file drop, and the test waits until the
                // session's video is the dropped clip and has a reader.
                Ui.Call(second, "OnDragDrop", new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
                Assert.True(Ui.WaitFor(() => AccountSession.Instance.Video.VideoPath == other && ws.Reader != null, 20000));
            }
            finally
            {
                Ui.Close(second);
            }
        }

        [Fact]
        public void SpeechRecognitionRunTwiceFillsTheLinesAgain()
        {
            var main = Ui.Open(RecognitionTests.ClipPath.Value);
            try
            {
                var ws = Ui.Get<UCWorkspace>(main, "_workspace");
                // The source language is set to English before recognition starts.
                AccountSession.Instance.Video.LangFrom = "EN";
                ws.LoadSubtitles(new List<SubtitleInfo> { new SubtitleInfo { Start = 1, End = 3.3, TextTranslated = "t0" }, new SubtitleInfo { Start = 4.3, End = 6, TextTranslated = "t1" } });
                for (int run = 0; run < 2; run++)
                {
                    // A run with no line left to hear never ends: it is stopped after a minute.
                    System.Threading.Timer stop = null;
                    // The dialog's work starts inside its modal loop; a thread-pool timer sets
                    // StopCmd after 60 s in case the run does not end.
                    Ui.Answer<FrmAutoRecog>(f => { stop = new System.Threading.Timer(o => f.StopCmd.On = true, null, 60000, -1); Ui.Call(f, "StartWork"); });
                    Ui.Get<UCMainBar>(main, "_mainBar").OnRecogAudio(null);
                    // Disposed once OnRecogAudio returns, so this run's timer cannot stop the next
                    // run.
                    stop.Dispose();
                }
                var subs = Enumerable.Range(0, ws.Subtitles.Count).Select(i => ws.Subtitles[i]).ToList();
                Assert.Contains("hello world", subs[1].TextRaw);
                Assert.NotEmpty(subs[0].TextRaw);
                // Recognition fills only the raw texts; the translations must stay as loaded.
                Assert.Equal(new[] { "t0", "t1" }, subs.Select(s => s.TextTranslated));
            }
            finally
            {
                Ui.Close(main);
            }
        }
    }

    /// <summary>
    /// The editor signed in on the stand-in service, once its remote settings have come.
    /// </summary>
    public class EditorAccountTests : IClassFixture<StandInServiceFixture>, IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "weldania-account-editor-" + Guid.NewGuid().ToString("N"));
        readonly string _oldDir = Environment.CurrentDirectory;
        readonly FrmMain _main;

        public EditorAccountTests()
        {
            Directory.CreateDirectory(_dir);
            Environment.CurrentDirectory = _dir;
            _main = Ui.Open(Ui.MakeClip(_dir, "a.mp4", 4));
        }

        public void Dispose()
        {
            Ui.Close(_main);
            AccountSession.TranslateEngine = AccountSession.SpeechRecogEngine = "ZYZD";
            Environment.CurrentDirectory = _oldDir;
            Directory.Delete(_dir, true);
        }

        [Fact]
        public void EverySaveUploadsTheProject()
        {
            // "YD" comes from the fixture's update.txt, so reaching it shows that the remote
            // settings have arrived.
            Assert.True(Ui.WaitFor(() => AccountSession.TranslateEngine == "YD", 30000));
            AccountSession.Instance.SignIn("saver", "pw", null, null);
            var ws = Ui.Get<UCWorkspace>(_main, "_workspace");
            var video = AccountSession.Instance.Video;
            // The text, in the project's source language, of the single subtitle of this video as
            // the service lists it, or null if any step is missing.
            Func<string> served = () => AccountSession.GetVideos().SingleOrDefault(v => v.VideoId == video.VideoId)?.Subtitles?.Single()[video.LangFrom]?.Value;
            ws.LoadSubtitles(new List<SubtitleInfo> { new SubtitleInfo { Start = 1, End = 2 } });
            // The automatic save of that change uploads too, as the first in 300 s; uploads run on
            // threads of their own, so it must land before the saves below.
            Assert.True(Ui.WaitFor(() => AccountSession.GetVideos().Any(v => v.VideoId == video.VideoId), 20000));
            foreach (string text in new[] { "first", "second" })
            {
                ws.Subtitles[0].TextRaw = text;
                Ui.Get<UCMainBar>(_main, "_mainBar").OnSave(null);
                // Each explicit save must show up on the service within 20 s, with that save's own
                // text.
                Assert.True(Ui.WaitFor(() => served() == text, 20000));
            }
        }
    }

    /// <summary>
    /// The interface language chosen in the top menu is the one loaded at the next start. SR keeps
    /// its texts for good and writes beside its domain's base folder, so each start is a domain of
    /// its own over a copy of the language folder.
    /// </summary>
    public class InterfaceLanguageTests
    {
        /// <summary>
        /// MarshalByRefObject, so calls reach the instance inside the other AppDomain and only
        /// strings come back.
        /// </summary>
        public class Probe : MarshalByRefObject
        {
            public string Choose(string title)
            {
                SR.Load();
                var menu = new UCTopCmdList { Width = 200 };
                menu.Init(true);
                var langs = Ui.Get<UCLanguageList>(menu.Controls.OfType<UCBaseCmdList.UCCmdItemExpand>().Single(), "_list");
                // Queued for the message box that picking a language shows; the language returned
                // is still the one loaded at the start.
                Ui.Answer(DialogResult.OK);
                langs.Controls.OfType<UCBaseCmdList.UCCmdItemSelection>().Single(i => i.Text == title).OnItemClick();
                return SR.CurrentLang.Lang;
            }

            public string Start()
            {
                SR.Load();
                return SR.CurrentLang.Lang + "|" + SR.SetSR;
            }
        }

        [Fact]
        public void TheChosenLanguageIsLoadedAtTheNextStart()
        {
            string testDll = new Uri(typeof(Probe).Assembly.CodeBase).LocalPath;
            string dir = Path.Combine(Path.GetTempPath(), "weldania-lang-" + Guid.NewGuid().ToString("N"));
            foreach (var file in Directory.GetFiles(Path.Combine(Path.GetDirectoryName(testDll), "language"), "*", SearchOption.AllDirectories))
            {
                // The relative path drops the test folder, "language" and two separators: with the
                // folder /a/bin, /a/bin/language/x/y.txt gives x/y.txt.
                string to = Path.Combine(dir, "language", file.Substring(Path.GetDirectoryName(testDll).Length + "language".Length + 2));
                Directory.CreateDirectory(Path.GetDirectoryName(to));
                File.Copy(file, to);
            }
            // The config is rewritten before the first start, so each run begins from the same
            // content.
            File.WriteAllLines(Path.Combine(dir, "language", "lang.config.txt"), new[] { "zh-chs", "", "zh-chs", "en-us" });
            try
            {
                Func<Func<Probe, string>, string> inDomain = work =>
                {
                    // The copy is the new domain's base folder; the domain is unloaded after each
                    // piece of work, so the next one starts fresh and sees only what was written
                    // to disk.
                    var domain = AppDomain.CreateDomain("lang", null, new AppDomainSetup { ApplicationBase = dir });
                    try { return work((Probe)domain.CreateInstanceFromAndUnwrap(testDll, typeof(Probe).FullName)); }
                    finally { AppDomain.Unload(domain); }
                };
                Assert.Equal("zh-chs", inDomain(p => p.Choose("英文")));
                // The second start must find what the first one saved: English, and English text.
                Assert.Equal("en-us|Settings", inDomain(p => p.Start()));
                // An empty config file, as an interrupted write leaves it, starts in Chinese.
                File.WriteAllText(Path.Combine(dir, "language", "lang.config.txt"), "");
                Assert.Equal("zh-chs|设置", inDomain(p => p.Start()));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
