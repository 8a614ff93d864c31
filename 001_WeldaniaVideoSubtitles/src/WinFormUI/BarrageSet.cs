/*
 * Keeps a list of overlay comments, places them in a vertical band and returns those inside a
 * horizontal window. Layout sorts by entry time, sizes each unplaced item from its measured text,
 * sets X from speed times entry time and tries vertical slots that avoid recent neighbours.
 * ForEach filters by X, so Layout must run first. Items are held by reference, so AddAll makes
 * both sets share the same objects.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Weldania.Video.Subtitles.WinFormUI
{
    public class BarrageSet
    {
        public void Clear()
        {
            _barrages.Clear();
        }
        public void Add(Barrage item)
        {
            _barrages.Add(item);
        }
        public void AddAll(BarrageSet set)
        {
            _barrages.AddRange(set._barrages);
        }
        public void AddRange(IEnumerable<Barrage> items)
        {
            foreach (var item in items)
            {
                _barrages.Add(item);
            }
        }
        /// <summary>
        /// X is in the units of speed times entry time; Width, Y and Height are fractions of a
        /// frame 1000 units wide and 1000/aspectRatio tall, so for 16:9 realHeight is 562.5.
        /// </summary>
        public void Layout(float speed, float aspectRatio, float marginTop = 0.1f, float marginBottom = 0.3f)
        {
            float realHeight = 1000f / aspectRatio;
            float y1 = marginTop;
            float y2 = 1 - marginBottom;
            // Sorting first lets the backward neighbour scan stop at the first item that entered
            // more than 30 earlier.
            _barrages.Sort(); 
            Font font = new Font(Setting.DefaultFontFamily, 24);
            // Lowers the band's bottom by one line so a comment placed at y2 still fits; a 40-unit
            // line with realHeight 562.5 moves 0.7 to about 0.629.
            y2 -= (GraphicsHelper.Measure("弹幕", font).Height / realHeight);
            // If the margins leave no room for a line, nothing is laid out.
            if (y2 <= y1) return;
            for (int i = 0; i < _barrages.Count; i++)
            {
                var barrage = _barrages[i];
                // A Y of 0 marks an item not yet placed, so a later Layout keeps existing
                // positions.
                if (barrage.Y == 0)
                {
                    var size = GraphicsHelper.Measure(barrage.Content, font);
                    barrage.Width = (size.Width + 5) / 1000f;
                    barrage.Height = (size.Height + 5) / realHeight;

                    barrage.X = speed * barrage.EnterTime;

                    barrage.Y = RandomY(y1, y2);
                    bool isOk = false;
                    // Up to 10 tries, each stepping down by one item height when any earlier item
                    // overlaps both horizontally and vertically.
                    for (int trys = 0, maxTrys = 10; !isOk && trys < maxTrys; trys++)
                    {
                        isOk = true;
                        for (int q = i - 1; q >= 0; q--)
                        {
                            Barrage otherBarrage = _barrages[q];
                            if (otherBarrage.EnterTime < barrage.EnterTime - 30) break;
                            if (otherBarrage.X + otherBarrage.Width > barrage.X)
                            {
                                if (otherBarrage.Y < barrage.Y + barrage.Height &&
                                   otherBarrage.Y + otherBarrage.Height > barrage.Y)
                                {
                                    isOk = false;
                                    break;
                                }
                            }
                        }
                        if (!isOk) barrage.Y += barrage.Height;
                    }
                    // After stepping out of the band the item gets a fresh random Y with no
                    // further overlap check.
                    if (barrage.Y > y2)
                    {
                        barrage.Y = RandomY(y1, y2);
                    }
                }
            }
        }
        private float RandomY(float yMin, float yMax)
        {
            return yMin + (float)(_random.NextDouble() * (yMax - yMin));
        }
        Random _random = new Random();
        /// <summary>
        /// Calls action for each item whose span X to X+Width overlaps start to end; a null action
        /// or an empty range does nothing.
        /// </summary>
        public void ForEach(float start, float end, Action<Barrage> action)
        {
            if (action == null || end <= start) return;

            for (int i = 0; i < _barrages.Count; i++)
            {
                Barrage barrage = _barrages[i];
                if (barrage.X < end && barrage.X + barrage.Width > start)
                {
                    action(barrage);
                }
            }
        }
        List<Barrage> _barrages = new List<Barrage>();

        public Barrage this[int index]
        {
            get
            {
                return _barrages[index];
            }
        }
        public int Count
        {
            get
            {
                return _barrages.Count;
            }
        }

        int _index = 0;

        /// <summary>
        /// Y stays 0, so Layout will place every generated item; entry times are uniform between 0
        /// and duration.
        /// </summary>
        public static BarrageSet CreateTestSet(double duration, int count)
        {
            BarrageSet barrages = new BarrageSet();
            Random ran = new Random();
            string[] chars = new string[] { "弹幕弹幕弹幕", "弹幕弹幕弹幕", "弹幕弹幕弹幕", "弹幕弹幕弹幕", "弹幕弹幕弹幕", "弹幕弹幕弹幕", "弹幕", "!!!", "魂淡", "弹幕弹幕弹幕弹幕弹幕弹幕弹幕弹幕弹幕弹幕弹幕弹幕", "弹幕弹幕弹幕弹幕弹幕弹幕弹幕弹幕弹幕" };
            for (int i = 0; i < count; i++)
            {
                var barrage = new Barrage();
                barrage.CreateTime = DateTime.Now;
                barrage.EnterTime = (float)(ran.NextDouble() * duration);
                barrage.Content = chars[ran.Next(chars.Length)];
                barrages.Add(barrage);
            }
            return barrages;
        }
    }
}
