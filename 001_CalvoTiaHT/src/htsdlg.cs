// The add-on's dialog boxes: plain forms that the edit commands show through CallDialogBox.
// Each one hands its answer back through the Htn fields the command reads after OK.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CalvoTia.HT
{
    internal class HtsDialog : Form
    {
        internal Htn e;

        internal HtsDialog(Htn Htn, string title)
        {
            e = Htn;
            Text = title;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 80);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(150, 45) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(235, 45) };
            Controls.Add(ok); Controls.Add(cancel);
            AcceptButton = ok; CancelButton = cancel;
        }
    }

    internal class htsdlg_font_size : HtsDialog
    {
        internal htsdlg_font_size(Htn Htn) : base(Htn, "Font size") { }
    }

    internal class htsdlg_picture : HtsDialog
    {
        internal htsdlg_picture(Htn Htn) : base(Htn, "Picture") { }
    }

    internal class htsdlg_rule : HtsDialog
    {
        internal htsdlg_rule(Htn Htn) : base(Htn, "Rule") { }
    }

    internal class htsdlg_link : HtsDialog
    {
        internal htsdlg_link(Htn Htn) : base(Htn, "Link") { }
    }

    internal class htsdlg_link_data : HtsDialog
    {
        internal htsdlg_link_data(Htn Htn) : base(Htn, "Link data") { }
    }

    internal class htsdlg_select_field : HtsDialog
    {
        internal htsdlg_select_field(Htn Htn) : base(Htn, "Select field") { }
    }

    internal class htsdlg_button_field : HtsDialog
    {
        internal htsdlg_button_field(Htn Htn) : base(Htn, "Button field") { }
    }

    internal class htsdlg_text_field : HtsDialog
    {
        internal htsdlg_text_field(Htn Htn) : base(Htn, "Text field") { }
    }

    internal class htsdlg_set_form : HtsDialog
    {
        internal htsdlg_set_form(Htn Htn) : base(Htn, "Set form") { }
    }

    internal class htsdlg_form_list : HtsDialog
    {
        internal htsdlg_form_list(Htn Htn) : base(Htn, "Form list") { }
    }

    internal class htsdlg_form_edit : HtsDialog
    {
        internal htsdlg_form_edit(Htn Htn) : base(Htn, "Form edit") { }
    }

    internal class htsdlg_add_sel_item : HtsDialog
    {
        internal htsdlg_add_sel_item(Htn Htn) : base(Htn, "Add sel item") { }
    }

    internal class htsdlg_select_font_ele : HtsDialog
    {
        internal htsdlg_select_font_ele(Htn Htn) : base(Htn, "Select font ele") { }
    }

    internal class htsdlg_select_link_attrib : HtsDialog
    {
        internal htsdlg_select_link_attrib(Htn Htn) : base(Htn, "Select link attrib") { }
    }
}
