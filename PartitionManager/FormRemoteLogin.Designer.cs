namespace PartitionManager
{
    partial class FormRemoteLogin
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelServerName = new System.Windows.Forms.Label();
            this.textBoxServerName = new System.Windows.Forms.TextBox();
            this.labelLogin = new System.Windows.Forms.Label();
            this.textBoxLogin = new System.Windows.Forms.TextBox();
            this.labelPassword = new System.Windows.Forms.Label();
            this.textBoxPassword = new System.Windows.Forms.TextBox();
            this.buttonLogin = new System.Windows.Forms.Button();
            this.buttonHelp = new System.Windows.Forms.Button();
            this.buttonAddCallHandler = new System.Windows.Forms.Button();
            this.buttonAddDistributionList = new System.Windows.Forms.Button();
            this.buttonAddNameLookupHandler = new System.Windows.Forms.Button();
            this.buttonExit = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelServerName
            // 
            this.labelServerName.AutoSize = true;
            this.labelServerName.Location = new System.Drawing.Point(12, 15);
            this.labelServerName.Name = "labelServerName";
            this.labelServerName.TabIndex = 0;
            this.labelServerName.Text = "Server name";
            // 
            // textBoxServerName
            // 
            this.textBoxServerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxServerName.Location = new System.Drawing.Point(90, 12);
            this.textBoxServerName.MaxLength = 80;
            this.textBoxServerName.Name = "textBoxServerName";
            this.textBoxServerName.Size = new System.Drawing.Size(200, 20);
            this.textBoxServerName.TabIndex = 1;
            // 
            // labelLogin
            // 
            this.labelLogin.AutoSize = true;
            this.labelLogin.Location = new System.Drawing.Point(12, 41);
            this.labelLogin.Name = "labelLogin";
            this.labelLogin.TabIndex = 2;
            this.labelLogin.Text = "Login";
            // 
            // textBoxLogin
            // 
            this.textBoxLogin.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxLogin.Location = new System.Drawing.Point(90, 38);
            this.textBoxLogin.MaxLength = 80;
            this.textBoxLogin.Name = "textBoxLogin";
            this.textBoxLogin.Size = new System.Drawing.Size(200, 20);
            this.textBoxLogin.TabIndex = 3;
            // 
            // labelPassword
            // 
            this.labelPassword.AutoSize = true;
            this.labelPassword.Location = new System.Drawing.Point(12, 67);
            this.labelPassword.Name = "labelPassword";
            this.labelPassword.TabIndex = 4;
            this.labelPassword.Text = "Password";
            // 
            // textBoxPassword
            // 
            this.textBoxPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxPassword.Location = new System.Drawing.Point(90, 64);
            this.textBoxPassword.MaxLength = 80;
            this.textBoxPassword.Name = "textBoxPassword";
            this.textBoxPassword.Size = new System.Drawing.Size(200, 20);
            this.textBoxPassword.TabIndex = 5;
            this.textBoxPassword.UseSystemPasswordChar = true;
            // 
            // buttonLogin
            // 
            this.buttonLogin.Image = global::PartitionManager.Properties.Resources.keys_24;
            this.buttonLogin.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonLogin.Location = new System.Drawing.Point(90, 96);
            this.buttonLogin.Name = "buttonLogin";
            this.buttonLogin.Size = new System.Drawing.Size(95, 30);
            this.buttonLogin.TabIndex = 6;
            this.buttonLogin.Text = "&Login";
            this.buttonLogin.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonLogin.Click += new System.EventHandler(this.buttonLogin_Click);
            // 
            // buttonHelp
            // 
            this.buttonHelp.Image = global::PartitionManager.Properties.Resources.help_24;
            this.buttonHelp.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonHelp.Location = new System.Drawing.Point(195, 96);
            this.buttonHelp.Name = "buttonHelp";
            this.buttonHelp.Size = new System.Drawing.Size(95, 30);
            this.buttonHelp.TabIndex = 7;
            this.buttonHelp.Text = "&Help";
            this.buttonHelp.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonHelp.Click += new System.EventHandler(this.buttonHelp_Click);
            // 
            // buttonAddCallHandler
            // 
            this.buttonAddCallHandler.Enabled = false;
            this.buttonAddCallHandler.Image = global::PartitionManager.Properties.Resources.phone_24;
            this.buttonAddCallHandler.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonAddCallHandler.Location = new System.Drawing.Point(12, 142);
            this.buttonAddCallHandler.Name = "buttonAddCallHandler";
            this.buttonAddCallHandler.Size = new System.Drawing.Size(278, 30);
            this.buttonAddCallHandler.TabIndex = 8;
            this.buttonAddCallHandler.Text = "Add &call handler";
            this.buttonAddCallHandler.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonAddCallHandler.Click += new System.EventHandler(this.buttonAddCallHandler_Click);
            // 
            // buttonAddDistributionList
            // 
            this.buttonAddDistributionList.Enabled = false;
            this.buttonAddDistributionList.Image = global::PartitionManager.Properties.Resources.clients_24;
            this.buttonAddDistributionList.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonAddDistributionList.Location = new System.Drawing.Point(12, 178);
            this.buttonAddDistributionList.Name = "buttonAddDistributionList";
            this.buttonAddDistributionList.Size = new System.Drawing.Size(278, 30);
            this.buttonAddDistributionList.TabIndex = 9;
            this.buttonAddDistributionList.Text = "Add &distribution list";
            this.buttonAddDistributionList.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonAddDistributionList.Click += new System.EventHandler(this.buttonAddDistributionList_Click);
            // 
            // buttonAddNameLookupHandler
            // 
            this.buttonAddNameLookupHandler.Enabled = false;
            this.buttonAddNameLookupHandler.Image = global::PartitionManager.Properties.Resources.binoculars_24;
            this.buttonAddNameLookupHandler.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonAddNameLookupHandler.Location = new System.Drawing.Point(12, 214);
            this.buttonAddNameLookupHandler.Name = "buttonAddNameLookupHandler";
            this.buttonAddNameLookupHandler.Size = new System.Drawing.Size(278, 30);
            this.buttonAddNameLookupHandler.TabIndex = 10;
            this.buttonAddNameLookupHandler.Text = "Add &name lookup handler";
            this.buttonAddNameLookupHandler.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonAddNameLookupHandler.Click += new System.EventHandler(this.buttonAddNameLookupHandler_Click);
            // 
            // buttonExit
            // 
            this.buttonExit.Image = global::PartitionManager.Properties.Resources.x_24;
            this.buttonExit.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonExit.Location = new System.Drawing.Point(195, 260);
            this.buttonExit.Name = "buttonExit";
            this.buttonExit.Size = new System.Drawing.Size(95, 30);
            this.buttonExit.TabIndex = 11;
            this.buttonExit.Text = "E&xit";
            this.buttonExit.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.buttonExit.Click += new System.EventHandler(this.buttonExit_Click);
            // 
            // FormRemoteLogin
            // 
            this.AcceptButton = this.buttonLogin;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(302, 302);
            this.Controls.Add(this.buttonExit);
            this.Controls.Add(this.buttonAddNameLookupHandler);
            this.Controls.Add(this.buttonAddDistributionList);
            this.Controls.Add(this.buttonAddCallHandler);
            this.Controls.Add(this.buttonHelp);
            this.Controls.Add(this.buttonLogin);
            this.Controls.Add(this.textBoxPassword);
            this.Controls.Add(this.labelPassword);
            this.Controls.Add(this.textBoxLogin);
            this.Controls.Add(this.labelLogin);
            this.Controls.Add(this.textBoxServerName);
            this.Controls.Add(this.labelServerName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "FormRemoteLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Partition Manager - Login";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label labelServerName;
        private System.Windows.Forms.TextBox textBoxServerName;
        private System.Windows.Forms.Label labelLogin;
        private System.Windows.Forms.TextBox textBoxLogin;
        private System.Windows.Forms.Label labelPassword;
        private System.Windows.Forms.TextBox textBoxPassword;
        private System.Windows.Forms.Button buttonLogin;
        private System.Windows.Forms.Button buttonHelp;
        private System.Windows.Forms.Button buttonAddCallHandler;
        private System.Windows.Forms.Button buttonAddDistributionList;
        private System.Windows.Forms.Button buttonAddNameLookupHandler;
        private System.Windows.Forms.Button buttonExit;
    }
}
