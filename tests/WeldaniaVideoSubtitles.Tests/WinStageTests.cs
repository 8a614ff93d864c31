/*
 * Checks that WinStage delivers a left click only to the button under the pointer. The nested
 * Stage exposes the protected dispatch calls as one mouse-down and mouse-up pair.
 */
using System.Collections.Generic;
using Weldania.Controls;
using Weldania.Video.Subtitles.WinFormUI;
using Xunit;

namespace WeldaniaVideoSubtitles.Tests
{
    public class WinStageTests
    {
        /// <summary>
        /// Subclassed only to reach the protected dispatch methods.
        /// </summary>
        class Stage : WinStage
        {
            public void Click(double x, double y)
            {
                DispatchMouseDown(Weldania.Controls.MouseButtons.Left, x, y);
                DispatchMouseUp(Weldania.Controls.MouseButtons.Left, x, y);
            }
        }

        [Fact]
        public void ClickReachesTheButtonUnderThePointerOnly()
        {
            var clicked = new List<UIElement>();
            var left = new ListHeaderImageButton { X = 0, Y = 0, OnClick = clicked.Add };
            var right = new ListHeaderImageButton { X = 20, Y = 0, OnClick = clicked.Add };
            var stage = new Stage();
            stage.Add(left);
            stage.Add(right);

            // The point (25, 6) lies past the right button's X of 20, and the assertion requires
            // that only that button is hit.
            stage.Click(25, 6);

            Assert.Equal(new UIElement[] { right }, clicked);
        }
    }
}
