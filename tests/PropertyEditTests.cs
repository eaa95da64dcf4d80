/*
 * Tests a property-edit column whose rows hold property descriptors of an edit object. Typed text
 * is converted and set on that object, while drop-down editing runs the property type's
 * UITypeEditor, including the flags enum editor. A drop-down runs its own message loop until
 * closed. One test therefore queues its checks with BeginInvoke before pressing F4, and they run
 * inside that loop.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Grids;
using Xunit;

namespace FlyGridTests
{
    public class PropertyEditTests
    {
        [Flags]
        public enum Sides
        {
            None = 0,
            Top = 1,
            Bottom = 2,
            Left = 4,
            /// <summary>
            /// The sign bit as a member makes the editor treat a negative value as an ordinary
            /// flag.
            /// </summary>
            Edge = int.MinValue
        }

        public class Box
        {
            public Sides Sides { get; set; }
            public Amount Total { get; set; }
        }

        /// <summary>The editor that a caller's type names: doubles the value without a UI.</summary>
        public class Doubler : UITypeEditor
        {
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                // Returning a derived type checks that the result is stored as it is, not
                // converted to the property's type.
                return new BigAmount(((Amount)value).Value * 2);
            }
        }

        [Editor(typeof(Doubler), typeof(UITypeEditor))]
        public class Amount
        {
            public readonly int Value;

            public Amount(int value)
            {
                Value = value;
            }
        }

        public class BigAmount : Amount
        {
            public BigAmount(int value)
                : base(value)
            {
            }
        }

        private static NodeBase AddProperty(GridUi ui, object editObject, string name)
        {
            // Each row's Descriptor field holds the named property's descriptor from the edit
            // object.
            return ui.Add("Descriptor", TypeDescriptor.GetProperties(editObject)[name]);
        }

        [Fact]
        public void TypedTextIsConvertedAndSetOnTheEditObject()
        {
            Label label = new Label();
            label.Text = "Edit me";
            PropertyEditColumn value = new PropertyEditColumn("Value", "Descriptor");
            value.EditObject = label;
            using (GridUi ui = new GridUi(value))
            {
                NodeBase text = AddProperty(ui, label, "Text");
                NodeBase dock = AddProperty(ui, label, "Dock");
                // An enum property displays its member name.
                Assert.Equal("None", value.GetTextValue(dock));
                ui.Edit(text, value, "Hello", Keys.Enter);
                Assert.Equal("Hello", label.Text);
                ui.Edit(dock, value, "Fill", Keys.Enter);
                Assert.Equal(DockStyle.Fill, label.Dock);

                ui.Edit(dock, value, "Nowhere", Keys.Enter);
                Assert.Equal(DockStyle.Fill, label.Dock);
                // Text that doesn't convert leaves the property as it was and keeps the editor
                // open.
                Assert.NotNull(ui.Editor);
            }
        }

        [Fact]
        public void FlagsEnumEditorChecksTheFlagsOfTheNewValue()
        {
            Box box = new Box();
            box.Sides = Sides.Top | Sides.Edge;
            PropertyEditColumn value = new PropertyEditColumn("Value", "Descriptor");
            value.EditObject = box;
            using (GridUi ui = new GridUi(value))
            {
                AddProperty(ui, box, "Sides");
                ui.Key(Keys.Enter);
                object[] checkedBefore = null;
                bool closedByEnter = false;
                // Queued now, this runs only once F4's drop-down pumps messages, and so it sees
                // the open list.
                ui.Grid.BeginInvoke(new MethodInvoker(delegate
                {
                    CheckedListBox list = ui.Form.Controls.OfType<Panel>().SelectMany(frame => frame.Controls.OfType<CheckedListBox>()).FirstOrDefault();
                    if (list != null)
                    {
                        checkedBefore = list.CheckedItems.Cast<object>().ToArray();
                        // Items follow the nonzero members in value order (Top, Bottom, Left,
                        // Edge), so index 0 is Top and index 2 is Left.
                        list.SetItemChecked(0, false);
                        list.SetItemChecked(2, true);
                        GridUi.Key(list, Keys.Enter);
                        // Enter must close the drop-down, which leaves no Panel on the form.
                        closedByEnter = !ui.Form.Controls.OfType<Panel>().Any();
                    }
                    // The drop-down is closed in any case, so a missing list cannot leave the test
                    // blocked.
                    ui.Grid.editor.CloseDropDown();
                }));
                ui.Key(Keys.F4);
                Assert.Equal(new object[] { Sides.Top, Sides.Edge }, checkedBefore);
                Assert.True(closedByEnter);
                Assert.Equal(Sides.Left | Sides.Edge, box.Sides);
                Assert.Equal("Left, Edge", ui.Editor.Text);
                // The parameterless overload passes a null context, and the editor still reports a
                // drop-down.
                Assert.Equal(UITypeEditorEditStyle.DropDown, new JalveVex.Windows.Forms.Design.FlagsEnumEditor().GetEditStyle());
            }
        }

        [Fact]
        public void UIEditorResultOfADerivedTypeIsSetAsItIs()
        {
            Box box = new Box();
            box.Total = new Amount(21);
            PropertyEditColumn value = new PropertyEditColumn("Value", "Descriptor");
            value.EditObject = box;
            using (GridUi ui = new GridUi(value))
            {
                AddProperty(ui, box, "Total");
                ui.Key(Keys.Enter);
                // F4 runs the type's editor, which doubles 21 to 42 without showing anything.
                ui.Key(Keys.F4);
                Assert.Equal(42, box.Total.Value);
            }
        }

        [Fact]
        public void OtherValuesBehaveAsInTheBaseColumn()
        {
            PropertyEditColumn value = new PropertyEditColumn("Value", "Descriptor");
            value.EditObject = new Label();
            using (GridUi ui = new GridUi(value))
            {
                NodeBase node = ui.Add("Descriptor", new Amount(21));
                ui.Key(Keys.Enter);
                ui.Key(Keys.F4);
                // A value that isn't a descriptor is edited in the node itself, yet F4 still uses
                // its type's editor.
                Assert.Equal(42, ((Amount)node["Descriptor"]).Value);
                ui.Key(Keys.Escape);

                ui.Edit(node, value, "plain", Keys.Enter);
                // Typed text then replaces the value with a plain string.
                Assert.Equal("plain", node["Descriptor"]);
            }
        }
    }
}
