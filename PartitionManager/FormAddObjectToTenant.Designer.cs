namespace PartitionManager
{
    partial class FormAddObjectToTenant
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormAddObjectToTenant));
            this.textBoxExtension = new System.Windows.Forms.TextBox();
            this.textBoxDisplayName = new System.Windows.Forms.TextBox();
            this.labelExtension = new System.Windows.Forms.Label();
            this.labelDisplayName = new System.Windows.Forms.Label();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonCreate = new System.Windows.Forms.Button();
            this.labelTenant = new System.Windows.Forms.Label();
            this.comboBoxTenants = new System.Windows.Forms.ComboBox();
            this.checkVoiceEnabled = new System.Windows.Forms.CheckBox();
            this.textBoxAlias = new System.Windows.Forms.TextBox();
            this.labelAlias = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // textBoxExtension
            // 
            this.textBoxExtension.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxExtension.Location = new System.Drawing.Point(89, 102);
            this.textBoxExtension.MaxLength = 20;
            this.textBoxExtension.Name = "textBoxExtension";
            this.textBoxExtension.Size = new System.Drawing.Size(214, 20);
            this.textBoxExtension.TabIndex = 3;
            // 
            // textBoxDisplayName
            // 
            this.textBoxDisplayName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxDisplayName.Location = new System.Drawing.Point(90, 76);
            this.textBoxDisplayName.MaxLength = 80;
            this.textBoxDisplayName.Name = "textBoxDisplayName";
            this.textBoxDisplayName.Size = new System.Drawing.Size(214, 20);
            this.textBoxDisplayName.TabIndex = 2;
            // 
            // labelExtension
            // 
            this.labelExtension.AutoSize = true;
            this.labelExtension.Location = new System.Drawing.Point(31, 105);
            this.labelExtension.Name = "labelExtension";
            this.labelExtension.Size = new System.Drawing.Size(53, 13);
            this.labelExtension.TabIndex = 22;
            this.labelExtension.Text = "Extension";
            // 
            // labelDisplayName
            // 
            this.labelDisplayName.AutoSize = true;
            this.labelDisplayName.Location = new System.Drawing.Point(12, 79);
            this.labelDisplayName.Name = "labelDisplayName";
            this.labelDisplayName.Size = new System.Drawing.Size(72, 13);
            this.labelDisplayName.TabIndex = 20;
            this.labelDisplayName.Text = "Display Name";
            // 
            // buttonCancel
            // 
            this.buttonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Image = global::PartitionManager.Properties.Resources.x_24;
            this.buttonCancel.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonCancel.Location = new System.Drawing.Point(206, 162);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(100, 30);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "&Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // buttonCreate
            // 
            this.buttonCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCreate.Image = global::PartitionManager.Properties.Resources.more_24;
            this.buttonCreate.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.buttonCreate.Location = new System.Drawing.Point(100, 162);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(100, 30);
            this.buttonCreate.TabIndex = 5;
            this.buttonCreate.Text = "&Create";
            this.buttonCreate.Click += new System.EventHandler(this.buttonCreate_Click);
            // 
            // labelTenant
            // 
            this.labelTenant.AutoSize = true;
            this.labelTenant.Location = new System.Drawing.Point(12, 9);
            this.labelTenant.Name = "labelTenant";
            this.labelTenant.Size = new System.Drawing.Size(141, 13);
            this.labelTenant.TabIndex = 14;
            this.labelTenant.Text = "Select tenant to add user to:";
            // 
            // comboBoxTenants
            // 
            this.comboBoxTenants.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxTenants.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxTenants.FormattingEnabled = true;
            this.comboBoxTenants.Location = new System.Drawing.Point(12, 25);
            this.comboBoxTenants.Name = "comboBoxTenants";
            this.comboBoxTenants.Size = new System.Drawing.Size(295, 21);
            this.comboBoxTenants.TabIndex = 0;
            // 
            // checkVoiceEnabled
            // 
            this.checkVoiceEnabled.AutoSize = true;
            this.checkVoiceEnabled.Location = new System.Drawing.Point(90, 129);
            this.checkVoiceEnabled.Name = "checkVoiceEnabled";
            this.checkVoiceEnabled.Size = new System.Drawing.Size(95, 17);
            this.checkVoiceEnabled.TabIndex = 4;
            this.checkVoiceEnabled.Text = "Voice Enabled";
            this.checkVoiceEnabled.UseVisualStyleBackColor = true;
            // 
            // textBoxAlias
            // 
            this.textBoxAlias.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textBoxAlias.Location = new System.Drawing.Point(89, 52);
            this.textBoxAlias.MaxLength = 80;
            this.textBoxAlias.Name = "textBoxAlias";
            this.textBoxAlias.Size = new System.Drawing.Size(214, 20);
            this.textBoxAlias.TabIndex = 1;
            // 
            // labelAlias
            // 
            this.labelAlias.AutoSize = true;
            this.labelAlias.Location = new System.Drawing.Point(54, 55);
            this.labelAlias.Name = "labelAlias";
            this.labelAlias.Size = new System.Drawing.Size(29, 13);
            this.labelAlias.TabIndex = 29;
            this.labelAlias.Text = "Alias";
            // 
            // FormAddObjectToTenant
            // 
            this.AcceptButton = this.buttonCreate;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(318, 204);
            this.Controls.Add(this.textBoxAlias);
            this.Controls.Add(this.labelAlias);
            this.Controls.Add(this.checkVoiceEnabled);
            this.Controls.Add(this.textBoxExtension);
            this.Controls.Add(this.textBoxDisplayName);
            this.Controls.Add(this.labelExtension);
            this.Controls.Add(this.labelDisplayName);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.labelTenant);
            this.Controls.Add(this.comboBoxTenants);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(286, 222);
            this.Name = "FormAddObjectToTenant";
            this.Text = "Add Call Handler to Tenant";
            this.Load += new System.EventHandler(this.FormAddObjectToTenant_Load);
            this.Shown += new System.EventHandler(this.FormAddObjectToTenant_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.TextBox textBoxExtension;
        private System.Windows.Forms.TextBox textBoxDisplayName;
        private System.Windows.Forms.Label labelExtension;
        private System.Windows.Forms.Label labelDisplayName;
        internal System.Windows.Forms.Button buttonCancel;
        internal System.Windows.Forms.Button buttonCreate;
        private System.Windows.Forms.Label labelTenant;
        private System.Windows.Forms.ComboBox comboBoxTenants;
        private System.Windows.Forms.CheckBox checkVoiceEnabled;
        private System.Windows.Forms.TextBox textBoxAlias;
        private System.Windows.Forms.Label labelAlias;
    }
}
