/*
 * A dialog that fills its fields with the REST server's HTTPS flag, host and port from the
 * configuration, and writes them back and saves them when OK is clicked; Cancel closes it without
 * writing anything.
 */
using Norsalio.Common;
using System;
using System.Windows.Forms;

namespace Norsalio.RestServer
{
    public partial class RestServerFormSettings : Form
    {
        private readonly static Configuration config = new Configuration();

        public RestServerFormSettings()
        {
            InitializeComponent();
        }

        private void RestServerFormSettings_OnLoad(object sender, EventArgs e)
        {
            chkUseHttps.Checked = config.GetBoolean("RestUseSSL", false);
            txtBox_HostName.Text = config.Get("RestServiceHost", "");
            // The control accepts only 1 to 65535, so setting a stored value outside that range
            // throws.
            numListenPort.Value = config.GetInt("RestServicePort", 2320);
        }

        private void btn_OK_Click(object sender, EventArgs e)
        {
            config.Set("RestUseSSL", chkUseHttps.Checked.ToString());
            config.Set("RestServiceHost", txtBox_HostName.Text.Trim());
            config.Set("RestServicePort", numListenPort.Value.ToString());
            config.Save();
            // Setting DialogResult closes the dialog when it is shown modally.
            DialogResult = DialogResult.OK;
        }
    }
}
