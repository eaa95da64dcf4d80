/*
 * Covers plain text editing in the grid: opening the editor with Enter, committing with a second
 * Enter, and discarding with Escape. It also covers Shift+Enter moving rows and read-only nodes
 * and columns blocking the editor. Finally, it checks how the password column masks its display
 * while editing the real text.
 */
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Grids;
using Xunit;

namespace FlyGridTests
{
    public class CoreTests
    {
        [Fact]
        public void PlainColumnEditsWithEnterEnterAndEscapeCancels()
        {
            Column name = new Column("Name");
            using (GridUi ui = new GridUi(name))
            {
                NodeBase anna = ui.Add("Name", "Anna");
                NodeBase ben = ui.Add("Name", "Ben");
                // GetTextValue is the text the cell displays.
                Assert.Equal("Anna", name.GetTextValue(anna));

                ui.Key(Keys.Down);
                // The first row is current at start, so Down selects the second row, and Enter
                // opens its editor showing the stored text.
                ui.Key(Keys.Enter);
                Assert.Equal("Ben", ui.Editor.Text);
                ui.Editor.Text = "Bea";
                ui.Key(Keys.Enter);
                Assert.Null(ui.Editor);
                Assert.Equal("Bea", ben["Name"]);

                // Escape throws the typed text away, leaving the stored value untouched.
                ui.Edit(anna, name, "Ann", Keys.Escape);
                Assert.Null(ui.Editor);
                Assert.Equal("Anna", anna["Name"]);
            }
        }

        [Fact]
        public void ShiftEnterMovesToTheNextRowAndReadOnlyCellsDoNotEdit()
        {
            Column name = new Column("Name");
            using (GridUi ui = new GridUi(name))
            {
                ui.Add("Name", "Anna");
                NodeBase ben = ui.Add("Name", "Ben");
                ben.ReadOnly = true;
                // Shift+Enter moves to the read-only second row, so the Enter after it opens
                // nothing.
                ui.Key(Keys.Enter | Keys.Shift);
                ui.Key(Keys.Enter);
                Assert.Null(ui.Editor);

                ui.Key(Keys.Up);
                name.ReadOnly = true;
                // Back on the editable first row, the read-only column alone still blocks the
                // editor.
                ui.Key(Keys.Enter);
                Assert.Null(ui.Editor);
            }
        }

        [Fact]
        public void PasswordColumnMasksTheCellAndEditsTheRealText()
        {
            PasswordColumn password = new PasswordColumn("Password");
            using (GridUi ui = new GridUi(password))
            {
                NodeBase node = ui.Add("Password", "secret");
                // The mask has one character per character of the value, so six characters show
                // six dots.
                Assert.Equal("●●●●●●", password.GetTextValue(node));

                ui.Key(Keys.Enter);
                Assert.Equal("secret", ui.Editor.Text);
                // The editor holds the real text and hides it with the same dot as the display.
                Assert.Equal('●', ui.Editor.PasswordChar);
                ui.Editor.Text = "abc";
                ui.Key(Keys.Enter);
                Assert.Equal("abc", node["Password"]);
                Assert.Equal("●●●", password.GetTextValue(node));

                ui.Edit(node, password, "", Keys.Enter);
                // An empty password is stored as an empty string and shows no mask characters.
                Assert.Equal("", node["Password"]);
                Assert.Equal("", password.GetTextValue(node));
            }
        }
    }
}
