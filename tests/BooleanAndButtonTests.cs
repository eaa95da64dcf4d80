/*
 * Drives the grid's boolean and button columns through simulated clicks, keys and paints. Each
 * test builds a GridUi, adds nodes, acts on a cell, then checks node values, raised events or
 * painted pixels. A recording stylist stands in for check-box drawing, so the states the grid asks
 * for can be read back in paint order.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using JalveVex.Windows.Drawing;
using JalveVex.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Grids;
using Xunit;

namespace FlyGridTests
{
    public class BooleanAndButtonTests
    {
        /// <summary>A caller's stylist: draws check boxes by recording their states.</summary>
        private class RecordingStylist : Stylist
        {
            /// <summary>
            /// One entry per check box drawn, in the order the rows are painted.
            /// </summary>
            public readonly List<int> States = new List<int>();

            /// <summary>
            /// Claiming only check-box parts keeps other parts out of States, so the lists compared
            /// below hold nothing else.
            /// </summary>
            public override bool SupportsDrawing(StylistDrawInfo drawInfo)
            {
                return drawInfo.Part == Parts.CheckBox;
            }

            public override void Draw(StylistDrawInfo drawInfo)
            {
                States.Add(drawInfo.State);
            }
        }

        [Fact]
        public void ClickOnTheBoxAndSpaceToggleTheValue()
        {
            BooleanColumn done = new BooleanColumn("Done");
            using (GridUi ui = new GridUi(new Column("Name"), done))
            {
                NodeBase node = ui.Add("Done", false);
                Rectangle cell = ui.Cell(node, done);
                // A point two pixels into the cell corner misses the box, so the value must stay
                // false.
                ui.Click(cell.Location + new Size(2, 2));
                Assert.Equal(false, node["Done"]);

                // The centre hits the box, and that click also makes this cell current for the
                // Space below.
                ui.Click(ui.Center(node, done));
                Assert.Equal(true, node["Done"]);

                ui.Key(Keys.Space);
                Assert.Equal(false, node["Done"]);
            }
        }

        [Fact]
        public void NothingTogglesWhereColumnNodeOrGridIsReadOnly()
        {
            BooleanColumn done = new BooleanColumn("Done");
            using (GridUi ui = new GridUi(done))
            {
                NodeBase node = ui.Add("Done", true);
                Point box = ui.Center(node, done);

                // Each pass turns on exactly one read-only switch (column, node, then grid
                // options) and clears the other two. This proves that each switch alone blocks
                // both the click and Space.
                for (int level = 0; level < 3; level++)
                {
                    done.ReadOnly = level == 0;
                    node.ReadOnly = level == 1;
                    ui.Grid.Options = level == 2 ? FlyGridOptions.ReadOnly : FlyGridOptions.None;
                    ui.Click(box);
                    Assert.Equal(true, node["Done"]);
                    ui.Key(Keys.Space);
                    Assert.Equal(true, node["Done"]);
                }
            }
        }

        [Fact]
        public void StylistDrawsTheBoxesAndNullShowsNoBoxUnlessSupportNulls()
        {
            BooleanColumn done = new BooleanColumn("Done");
            using (GridUi ui = new GridUi(done))
            {
                RecordingStylist stylist = new RecordingStylist();
                ui.Grid.Stylist = stylist;
                ui.Add("Done", true);
                ui.Add("Done", null);
                ui.Paint().Dispose();
                // The null row draws no box at all, so only the checked row's state is recorded.
                Assert.Equal(new[] { (int)CheckBoxState.Checked }, stylist.States);

                done.SupportNulls = true;
                stylist.States.Clear();
                ui.Paint().Dispose();
                // With SupportNulls on, the null row is drawn too, with state 0.
                Assert.Equal(new[] { (int)CheckBoxState.Checked, 0 }, stylist.States);
            }
        }

        [Fact]
        public void HighlightGridDrawsOtherBoxesThanTheDefaultStyle()
        {
            BooleanColumn done = new BooleanColumn("Done");
            using (GridUi ui = new GridUi(done))
            {
                NodeBase node = ui.Add("Done", false);
                Point center = ui.Center(node, done);
                // The same strip across the box is sampled under the default style and under
                // HighlightGrid, so any pixel change shows different box art.
                Color[] threeD = Row(ui.Paint(), center);
                ui.Grid.Style = GridStyle.HighlightGrid;
                Assert.NotEqual(threeD, Row(ui.Paint(), center));
            }
        }

        /// <summary>
        /// Samples 16 pixels, from eight left of the centre to seven right of it, on the line six
        /// above the centre. It disposes the bitmap, so callers can pass ui.Paint() straight in.
        /// </summary>
        private static Color[] Row(Bitmap bitmap, Point center)
        {
            Color[] row = new Color[16];
            for (int i = 0; i < row.Length; i++)
            {
                row[i] = bitmap.GetPixel(center.X - 8 + i, center.Y - 6);
            }
            bitmap.Dispose();
            return row;
        }

        [Fact]
        public void ButtonPressesAndClicksByMouseAndEnter()
        {
            ButtonColumn action = new ButtonColumn("Action", "Name");
            List<string> raised = new List<string>();
            action.ButtonPress += delegate(object sender, NodeBase node) { raised.Add("press " + node["Name"]); };
            action.ButtonClick += delegate(object sender, NodeBase node) { raised.Add("click " + node["Name"]); };
            Column name = new Column("Name");
            using (GridUi ui = new GridUi(name, action))
            {
                NodeBase anna = ui.Add("Name", "Anna");
                ui.Add("Name", "Ben");
                Point onAnna = ui.Cell(anna, action).Location + new Size(5, 5);
                Bitmap released = ui.Paint();
                ui.Press(onAnna);
                Bitmap pushed = ui.Paint();
                // The point (1,1) into the cell is compared, so the pressed look must reach the
                // button's edge.
                Assert.NotEqual(released.GetPixel(onAnna.X - 4, onAnna.Y - 4), pushed.GetPixel(onAnna.X - 4, onAnna.Y - 4));
                ui.Release(onAnna);
                ui.Press(onAnna);
                // Pressing on the button but releasing over another cell raises a press with no
                // click.
                ui.Release(ui.Cell(anna, name).Location + new Size(5, 5));
                ui.Key(Keys.Down);
                // Enter on the next row raises only a click, with no press. It also opens no text
                // editor.
                ui.Key(Keys.Enter);
                Assert.Null(ui.Editor);
                Assert.Equal(new[] { "press Anna", "click Anna", "press Anna", "click Ben" }, raised);
            }
        }

        [Fact]
        public void DisabledButtonRaisesNothingAndInvisibleButtonShowsTheText()
        {
            ButtonColumn action = new ButtonColumn("Action", "Name");
            action.CellValueAsButtonCaption = true;
            int raised = 0;
            bool enabled = false;
            action.ButtonPress += delegate { raised++; };
            action.ButtonClick += delegate { raised++; };
            // The handler reads the captured flag on each call, so setting enabled later changes
            // its answer.
            action.ButtonEnabled += delegate(object sender, NodeBase node) { return enabled; };
            using (GridUi ui = new GridUi(action))
            {
                NodeBase node = ui.Add("Name", "Anna");
                ui.Click(ui.Cell(node, action).Location + new Size(5, 5));
                ui.Key(Keys.Enter);
                Assert.Equal(0, raised);

                Bitmap button = ui.Paint();
                // An invisible button leaves the cell value drawn as text, so the cell corner
                // paints differently.
                action.ButtonVisible += delegate(object sender, NodeBase n) { return false; };
                Bitmap text = ui.Paint();
                Point corner = ui.Cell(node, action).Location + new Size(1, 1);
                Assert.NotEqual(button.GetPixel(corner.X, corner.Y), text.GetPixel(corner.X, corner.Y));
                enabled = true;
                ui.Click(ui.Cell(node, action).Location + new Size(5, 5));
                ui.Key(Keys.Enter);
                // Even once enabled, an invisible button raises neither event by mouse nor by
                // Enter.
                Assert.Equal(0, raised);
            }
        }
    }
}
