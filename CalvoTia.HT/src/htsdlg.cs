// The add-on's dialog boxes: plain forms that the edit commands show through CallDialogBox. Each
// one shows the Htn fields (DlgString*, DlgInt*, DlgResult) that its command reads after OK, with
// the values they hold, and writes the edited values back on OK.
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace CalvoTia.HT
{
    /// <summary>
    /// For each named Htn field the dialog builds a label and a text box, filled from the field's
    /// current value by reflection. It copies the boxes back into the fields only when it closes
    /// with OK.
    /// </summary>
    internal class HtsDialog : Form
    {
        internal Htn e;

        /// <summary>
        /// Each entry of fields must name a non-public instance field of Htn, and title becomes the
        /// window caption. A name that matches no such field makes GetField return null, so every
        /// name must match exactly.
        /// </summary>
        internal HtsDialog(Htn Htn, string title, params string[] fields)
        {
            e = Htn;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            // y is the top of the next row. Each field adds 28 pixels, and the OK and Cancel row
            // sits 5 pixels below the last field row.
            int y = 10;
            foreach (string name in fields)
            {
                FieldInfo field = typeof(Htn).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
                // Convert.ToString shows a null string as an empty box and an int in the current
                // culture's digits.
                TextBox box = new TextBox { Location = new Point(100, y), Width = 210, Text = Convert.ToString(field.GetValue(e)) };
                Controls.Add(new Label { Text = name, Location = new Point(10, y + 3), Width = 90 });
                Controls.Add(box);
                // One handler is added per field, each capturing that iteration's field and box.
                // All of them run when the form closes, in the order the names were listed.
                FormClosing += (s, a) =>
                {
                    // Cancel, the close box or Escape leave every field as it was.
                    if (DialogResult != DialogResult.OK) return;
                    int value;
                    // Strings are copied exactly as typed. Any other field takes the text only if
                    // it parses as an int, so "12a" or an empty box leaves the old value (DlgInt1
                    // holding 5 stays 5).
                    if (field.FieldType == typeof(string)) field.SetValue(e, box.Text);
                    else if (int.TryParse(box.Text, out value)) field.SetValue(e, value);
                };
                y += 28;
            }
            // The client height is the field rows plus 40 pixels for the button row.
            ClientSize = new Size(320, y + 40);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(150, y + 5) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, y + 5) };
            Controls.Add(ok); Controls.Add(cancel);
            // Enter presses OK and Escape presses Cancel. Each button's DialogResult sets the
            // form's result, which closes the form and triggers the handlers above.
            AcceptButton = ok; CancelButton = cancel;
        }
    }

    /// <summary>
    /// Each subclass fixes only the caption and which Htn fields it shows, in that order. Fields it
    /// does not list keep whatever value the caller set.
    /// </summary>
    internal class htsdlg_font_size : HtsDialog
    {
        internal htsdlg_font_size(Htn Htn) : base(Htn, "Font size", "DlgInt1", "DlgInt2") { }
    }

    internal class htsdlg_picture : HtsDialog
    {
        internal htsdlg_picture(Htn Htn) : base(Htn, "Picture", "DlgString1", "DlgInt1", "DlgInt2", "DlgInt3") { }
    }

    internal class htsdlg_rule : HtsDialog
    {
        internal htsdlg_rule(Htn Htn) : base(Htn, "Horizontal rule", "DlgInt1", "DlgInt2", "DlgInt3") { }
    }

    internal class htsdlg_link : HtsDialog
    {
        internal htsdlg_link(Htn Htn) : base(Htn, "Hyperlink", "DlgString1", "DlgString2", "DlgString3", "DlgString4", "DlgInt1") { }
    }

    /// <summary>
    /// Only DlgString3 to DlgString5 are shown here, so DlgString1, DlgString2 and DlgInt1 are not
    /// touched by this dialog.
    /// </summary>
    internal class htsdlg_link_data : HtsDialog
    {
        internal htsdlg_link_data(Htn Htn) : base(Htn, "Hyperlink data", "DlgString3", "DlgString4", "DlgString5") { }
    }

    internal class htsdlg_select_field : HtsDialog
    {
        internal htsdlg_select_field(Htn Htn) : base(Htn, "Select field", "DlgString1", "DlgInt1", "DlgInt2") { }
    }

    internal class htsdlg_button_field : HtsDialog
    {
        internal htsdlg_button_field(Htn Htn) : base(Htn, "Button field", "DlgString1", "DlgString2", "DlgInt1", "DlgInt2") { }
    }

    internal class htsdlg_text_field : HtsDialog
    {
        internal htsdlg_text_field(Htn Htn) : base(Htn, "Text field", "DlgString1", "DlgInt1", "DlgInt2", "DlgInt3", "DlgInt4") { }
    }

    internal class htsdlg_set_form : HtsDialog
    {
        internal htsdlg_set_form(Htn Htn) : base(Htn, "Form", "DlgInt1", "DlgResult") { }
    }

    /// <summary>
    /// Only DlgResult is shown. After OK it holds the typed text, or the parsed number if the field
    /// is not a string.
    /// </summary>
    internal class htsdlg_form_list : HtsDialog
    {
        internal htsdlg_form_list(Htn Htn) : base(Htn, "Forms", "DlgResult") { }
    }

    internal class htsdlg_form_edit : HtsDialog
    {
        internal htsdlg_form_edit(Htn Htn) : base(Htn, "Edit form", "DlgString1", "DlgInt1", "DlgInt2") { }
    }

    internal class htsdlg_add_sel_item : HtsDialog
    {
        internal htsdlg_add_sel_item(Htn Htn) : base(Htn, "Add item", "DlgString1", "DlgString2", "DlgInt1", "DlgInt2") { }
    }

    internal class htsdlg_select_font_ele : HtsDialog
    {
        internal htsdlg_select_font_ele(Htn Htn) : base(Htn, "Font element", "DlgResult") { }
    }

    internal class htsdlg_select_link_attrib : HtsDialog
    {
        internal htsdlg_select_link_attrib(Htn Htn) : base(Htn, "Link attributes", "DlgInt1") { }
    }
}
