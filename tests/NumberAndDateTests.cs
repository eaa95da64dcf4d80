/*
 * Exercises the number and date columns: display formats, conversion of typed text, and rejection
 * of bad text. It also covers caret-driven Up/Down stepping with wrap-around, footer summaries,
 * and the calendar drop-down. Invalid text leaves both the stored value and the open editor in
 * place.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Grids;
using Xunit;

namespace FlyGridTests
{
    public class NumberAndDateTests
    {
        [Fact]
        public void NumberColumnFormatsAndConvertsTypedText()
        {
            NumberColumn amount = new NumberColumn("Amount");
            amount.FormatString = "N2";
            using (GridUi ui = new GridUi(amount))
            {
                NodeBase node = ui.Add("Amount", 1234);
                // Under the invariant culture, N2 adds a comma separator and two decimals.
                Assert.Equal("1,234.00", amount.GetTextValue(node));
                ui.Key(Keys.Enter);
                // The editor shows the raw value without the display format.
                Assert.Equal("1234", ui.Editor.Text);
                ui.Editor.Text = "12";
                ui.Key(Keys.Enter);
                // The converted value is stored as an int, so the boxed 12 compares equal.
                Assert.Equal(12, node["Amount"]);

                ui.Edit(node, amount, "twelve", Keys.Enter);
                Assert.Equal(12, node["Amount"]);
                // Unparsable text keeps the old value and leaves the editor open, so it is
                // cancelled with Escape.
                Assert.NotNull(ui.Editor);
                ui.Key(Keys.Escape);

                ui.Edit(node, amount, "", Keys.Enter);
                // Empty text stores null, and reopening shows an empty editor.
                Assert.Null(node["Amount"]);
                ui.Key(Keys.Enter);
                Assert.Equal("", ui.Editor.Text);
                ui.Key(Keys.Escape);
                // A non-numeric type code is rejected.
                Assert.Throws<ArgumentException>(() => amount.NumberType = TypeCode.String);
            }
        }

        [Fact]
        public void UpDownStepByTheDigitBehindTheCaretAndWrap()
        {
            NumberColumn count = new NumberColumn("Count");
            NumberColumn price = new NumberColumn("Price");
            price.NumberType = TypeCode.Double;
            using (GridUi ui = new GridUi(count, price))
            {
                NodeBase node = ui.Add("Count", 99, "Price", 0.5);
                ui.Key(Keys.Enter);
                ui.Key(Keys.Up);
                // With the caret at the end the step is one unit: 99 becomes 100.
                Assert.Equal(100, node["Count"]);
                ui.Key(Keys.Up);
                // Under the default bounds, stepping past 100 wraps to 0, and Down wraps back.
                Assert.Equal(0, node["Count"]);
                ui.Key(Keys.Down);
                Assert.Equal(100, node["Count"]);
                Assert.Equal("100", ui.Editor.Text);
                ui.Key(Keys.Enter);

                ui.Key(Keys.Right);
                ui.Key(Keys.Enter);
                // Caret index 3 in the text of 0.5 sits behind the tenths digit, so Up adds 0.1.
                ui.Editor.Select(3, 0);
                ui.Key(Keys.Up);
                Assert.Equal(0.6, node["Price"]);
                ui.Key(Keys.Escape);

                node["Price"] = 100.0;
                ui.Key(Keys.Enter);
                ui.Key(Keys.Up);
                // Doubles wrap the same way: 100.0 goes up to 0.0 and back.
                Assert.Equal(0.0, node["Price"]);
                ui.Key(Keys.Down);
                Assert.Equal(100.0, node["Price"]);
                ui.Key(Keys.Escape);

                count.MinValue = -10;
                node["Count"] = 0;
                ui.Key(Keys.Left);
                ui.Key(Keys.Enter);
                ui.Key(Keys.Down);
                ui.Key(Keys.Down);
                // With the minimum lowered to -10, Down from 0 no longer wraps. Two Down steps
                // give -2, and Up gives -1.
                ui.Key(Keys.Up);
                Assert.Equal(-1, node["Count"]);
            }
        }

        [Fact]
        public void FooterShowsTheSummaryOfTheValuesAndFollowsEdits()
        {
            NumberColumn amount = new NumberColumn("Amount");
            amount.FormatString = "N2";
            amount.SummaryKind = SummaryKind.Sum;
            using (GridUi ui = new GridUi(amount))
            {
                NodeBase node = ui.Add("Amount", 10);
                ui.Add("Amount", 20);
                ui.Add("Amount", null);
                // The null row is skipped: 10 + 20 = 30, formatted with N2 after the SUM= prefix.
                Assert.Equal("SUM=30.00", amount.GetSummaryText(ui.Grid.Nodes));
                ui.Edit(node, amount, "5", Keys.Enter);
                // The summary is read from current node values, so the edit to 5 gives 5 + 20 =
                // 25.
                Assert.Equal("SUM=25.00", amount.GetSummaryText(ui.Grid.Nodes));

                amount.SummaryKind = SummaryKind.Count;
                // Count counts the two non-null values and shows them in the column format without
                // a prefix.
                Assert.Equal("2.00", amount.GetSummaryText(ui.Grid.Nodes));
                amount.SummaryKind = SummaryKind.Sum;
                // Skipping two rows leaves only the null one, and a sum over no values shows a
                // question mark.
                Assert.Equal("SUM=?", amount.GetSummaryText(ui.Grid.Nodes.Skip(2)));
            }
        }

        [Fact]
        public void DateTimeColumnParsesTypedTextInItsFormat()
        {
            DateTimeColumn due = new DateTimeColumn("Due");
            using (GridUi ui = new GridUi(due))
            {
                NodeBase node = ui.Add("Due", new DateTime(2026, 12, 11, 9, 30, 0));
                // The default format writes month, day and year, then 24-hour hours and minutes.
                Assert.Equal("12/11/2026 09:30", due.GetTextValue(node));
                ui.Edit(node, due, "12/24/2026 18:00", Keys.Enter);
                Assert.Equal(new DateTime(2026, 12, 24, 18, 0, 0), node["Due"]);

                ui.Edit(node, due, "tomorrow", Keys.Enter);
                Assert.Equal(new DateTime(2026, 12, 24, 18, 0, 0), node["Due"]);
                Assert.NotNull(ui.Editor);
            }
        }

        private static MonthCalendar Calendar(GridUi ui)
        {
            // An open drop-down is a Panel on the form with the calendar as its first child. The
            // method returns null when none is open.
            return ui.Form.Controls.OfType<Panel>().Select(frame => frame.Controls[0]).OfType<MonthCalendar>().SingleOrDefault();
        }

        [Fact]
        public void CalendarDropDownStoresTheChosenDay()
        {
            DateTimeColumn due = new DateTimeColumn("Due");
            using (GridUi ui = new GridUi(due))
            {
                NodeBase node = ui.Add("Due", new DateTime(2026, 12, 11, 9, 30, 0));
                ui.Key(Keys.Enter);
                ui.Key(Keys.F4);
                Calendar(ui).SelectionStart = new DateTime(2026, 12, 20);
                // Enter on the calendar stores the chosen day at midnight, dropping the old time,
                // then closes it. The editor text follows.
                GridUi.Key(Calendar(ui), Keys.Enter);
                Assert.Null(Calendar(ui));
                Assert.Equal(new DateTime(2026, 12, 20), node["Due"]);
                Assert.Equal("12/20/2026 00:00", ui.Editor.Text);

                ui.Key(Keys.Down | Keys.Alt);
                Calendar(ui).SelectionStart = new DateTime(2026, 12, 1);
                // Escape closes the calendar without storing its selection.
                GridUi.Key(Calendar(ui), Keys.Escape);
                Assert.Null(Calendar(ui));
                Assert.Equal(new DateTime(2026, 12, 20), node["Due"]);
                ui.Key(Keys.Escape);

                due.EditorStyle = EditorStyle.AutoComboBox;
                ui.Key(Keys.Enter);
                DateTime day = new DateTime(2026, 12, 5);
                // With AutoComboBox, Enter alone opens the calendar, and a date selection stores
                // the day and closes it.
                GridUi.Call(Calendar(ui), "OnDateSelected", new DateRangeEventArgs(day, day));
                Assert.Null(Calendar(ui));
                Assert.Equal(day, node["Due"]);
            }
        }

        [Fact]
        public void DateUpDownStepThePartUnderTheCaretAndWrap()
        {
            DateTimeColumn due = new DateTimeColumn("Due");
            using (GridUi ui = new GridUi(due))
            {
                NodeBase node = ui.Add("Due", new DateTime(2026, 12, 11, 9, 30, 0));
                ui.Key(Keys.Enter);
                // Index 4 lies in the day digits, so Up adds a day. Index 12 then lies in the hour
                // digits, so Down takes away an hour.
                ui.Editor.Select(4, 0);
                ui.Key(Keys.Up);
                ui.Editor.Select(12, 0);
                ui.Key(Keys.Down);
                Assert.Equal(new DateTime(2026, 12, 12, 8, 30, 0), node["Due"]);
                ui.Key(Keys.Escape);

                node["Due"] = DateTime.MaxValue;
                ui.Key(Keys.Enter);
                ui.Key(Keys.Up);
                // Stepping past the largest value wraps to the smallest, and Down wraps back. The
                // text shows it only to the minute.
                Assert.Equal(DateTime.MinValue, node["Due"]);
                ui.Key(Keys.Down);
                Assert.Equal("12/31/9999 23:59", ui.Editor.Text);
                ui.Key(Keys.Escape);

                due.FormatString = "d.M.yyyy H:mm";
                node["Due"] = new DateTime(2026, 12, 11, 9, 30, 0);
                ui.Key(Keys.Enter);
                // In this format, index 4 falls in the month digits, so Down moves one month back.
                ui.Editor.Select(4, 0);
                ui.Key(Keys.Down);
                Assert.Equal(new DateTime(2026, 11, 11, 9, 30, 0), node["Due"]);
            }
        }
    }
}
