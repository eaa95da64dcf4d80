/*
 * Builds a window with two FlyGrids and a bordered panel holding a label, then runs it. The first
 * grid gets one column of each column type and three nodes whose values are stored under each
 * column's field name, and its button column prints the clicked node's Name to the console. The
 * second grid pairs a read-only Property column with a PropertyEditColumn bound to the label. Each
 * of that grid's five nodes holds a label property's name and that property's descriptor under the
 * Descriptor field.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using JalveVex.Windows.Forms;
using JalveVex.Windows.Forms.Data;
using JalveVex.Windows.Forms.Grids;

// A form with a FlyGrid that holds one column of each type, and a second FlyGrid that edits
// the properties of a Label on the same form.
static class Program
{
    /// <summary>
    /// Windows Forms needs a single-threaded apartment on the UI thread for the clipboard, drag and
    /// drop and the common dialogs.
    /// </summary>
    [STAThread]
    static void Main()
    {
        Form form = new Form();
        form.Text = "FlyGrid example";
        form.ClientSize = new Size(860, 460);

        FlyGrid grid = new FlyGrid();
        grid.Bounds = new Rectangle(10, 10, 840, 140);
        grid.Columns.Add(new Column("Name"));
        grid.Columns.Add(new BooleanColumn("Done"));
        ButtonColumn button = new ButtonColumn("Action", "Name");
        button.ButtonCaption = "Show";
        button.ButtonClick += delegate(object sender, NodeBase node) { Console.WriteLine(node["Name"]); };
        grid.Columns.Add(button);
        NumberColumn amount = new NumberColumn("Amount");
        amount.FormatString = "N2";
        amount.SummaryKind = SummaryKind.Sum;
        grid.Columns.Add(amount);
        grid.Columns.Add(new DateTimeColumn("Due"));
        grid.Columns.Add(new PasswordColumn("Password"));
        string[] names = { "Anna", "Ben", "Cleo" };
        // For i = 0, 1, 2 the nodes get amounts 10, 20 and 30 and due dates on the 11th, 12th and
        // 13th at 9:30, and Done is true only for Ben, so the Amount column's Sum footer is built
        // from 10 + 20 + 30 = 60.
        for (int i = 0; i < names.Length; i++)
        {
            NodeBase node = new NodeBase();
            node["Name"] = names[i];
            node["Done"] = i == 1;
            node["Amount"] = 10 * (i + 1);
            node["Due"] = new DateTime(2026, 12, 11 + i, 9, 30, 0);
            node["Password"] = "secret" + i;
            grid.Nodes.Add(node);
        }

        Panel panel = new Panel();
        panel.Bounds = new Rectangle(300, 170, 300, 120);
        panel.BorderStyle = BorderStyle.FixedSingle;
        Label label = new Label();
        label.Text = "Edit me";
        label.BackColor = Color.LightYellow;
        panel.Controls.Add(label);

        FlyGrid properties = new FlyGrid();
        properties.Bounds = new Rectangle(10, 170, 260, 140);
        Column property = new Column("Property");
        property.ReadOnly = true;
        properties.Columns.Add(property);
        PropertyEditColumn value = new PropertyEditColumn("Value", "Descriptor");
        value.EditObject = label;
        properties.Columns.Add(value);
        foreach (string name in new string[] { "Text", "ForeColor", "Dock", "Anchor", "Image" })
        {
            NodeBase node = new NodeBase();
            node["Property"] = name;
            node["Descriptor"] = TypeDescriptor.GetProperties(label)[name];
            properties.Nodes.Add(node);
        }

        form.Controls.Add(grid);
        form.Controls.Add(properties);
        form.Controls.Add(panel);
        Application.Run(form);
    }
}
