/*
 * Holds two controls: a language drop-down that Reload builds again from a fixed code list without
 * the source language, and a drawn pill switch. The drop-down keeps the chosen key in Lang and
 * reports only user choices, muting the events its own rebuild raises. The switch paints from On
 * and leaves changing it to its owner.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Weldania.Utils;

namespace Weldania.Video.Subtitles.WinFormUI.Controls
{
    /// <summary>
    /// Target language picker: offers every subtitle language but the source one; a choice by
    /// the user sets Lang and raises OnChanged.
    /// </summary>
    public class UCLangs : ComboBox
    {
        static readonly string[] Codes = { "CN", "EN" };
        /// <summary>
        /// True while Reload fills and selects, so OnSelectedIndexChanged neither overwrites Lang
        /// nor raises OnChanged.
        /// </summary>
        bool _reloading;

        public event Action<UCLangs, EventArgs> OnChanged;

        public string Lang { get; set; }

        public UCLangs()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DisplayMember = "Title";
        }

        public void Reload(string from)
        {
            _reloading = true;
            Items.Clear();
            // Example: from "cn" leaves only EN, since the match ignores case.
            foreach (var code in Codes.Where(c => !string.Equals(c, from, StringComparison.OrdinalIgnoreCase)))
                Items.Add(LangsHelper.Find(code));
            // Selects again the item whose key equals Lang; when none does, FindIndex gives -1 and
            // nothing is selected.
            SelectedIndex = Items.Cast<LangItem>().ToList().FindIndex(i => string.Equals(i.Key, Lang, StringComparison.OrdinalIgnoreCase));
            _reloading = false;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            var item = SelectedItem as LangItem;
            if (_reloading || item == null) return;
            Lang = item.Key;
            if (OnChanged != null) OnChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>
    /// On/off switch; a click is only reported through OnToogleClick, the owner sets On.
    /// </summary>
    public class UCLangToogle : Control
    {
        bool _on;

        public Action OnToogleClick { get; set; }

        public bool On
        {
            get { return _on; }
            set { _on = value; Invalidate(); }
        }

        public UCLangToogle()
        {
            SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            BackColor = Color.Transparent;
            Cursor = Cursors.Hand;
            MouseUp += (s, e) => { if (OnToogleClick != null) OnToogleClick(); };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            // d is the knob diameter, 4 pixels less than the track height; e.g. Height 21 gives h
            // 20 and d 16, with the knob at x 2 when off or at Width−19 when on.
            int h = Height - 1, d = h - 4;
            using (var track = UIHelper.CreateRoundedRectanglePath(new Rectangle(0, 0, Width - 1, h), h / 2))
            using (var brush = new SolidBrush(_on ? Color.FromArgb(34, 219, 142) : Color.FromArgb(160, 160, 160)))
                g.FillPath(brush, track);
            g.FillEllipse(Brushes.White, _on ? Width - 3 - d : 2, 2, d, d);
        }
    }
}
