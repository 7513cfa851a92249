// Stand-in for the maker's licensing component (Norsalio.License), which is not in this code and
// not to be had. It always refuses: Init leaves the status not OK and Activate is refused.
using System.Drawing;
using System.Windows.Forms;

namespace Norsalio.License
{
    public enum LicenseStatus { OK, NotActivated }

    public static class CurrentLicense
    {
        public static LicenseStatus Status { get; private set; } = LicenseStatus.NotActivated;

        public static void Init()
        {
            Status = LicenseStatus.NotActivated;
        }
    }

    public class FormActivation : Form
    {
        private readonly Label lbl_Status = new Label { Location = new Point(12, 12), AutoSize = true };
        private readonly TextBox txtBox_Key = new TextBox { Location = new Point(12, 40), Width = 260 };
        private readonly Button btn_Activate = new Button { Location = new Point(280, 38), Text = "Activate" };

        public FormActivation()
        {
            Text = "License Activation";
            ClientSize = new Size(370, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            lbl_Status.Text = "License status: " + CurrentLicense.Status;
            btn_Activate.Click += (s, e) => MessageBox.Show(this, "Activation refused.", "License", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            Controls.AddRange(new Control[] { lbl_Status, txtBox_Key, btn_Activate });
        }
    }
}
