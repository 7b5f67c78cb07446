using DalviDor.Classes;
using DalviDor.Controls;

namespace DalviDor.Dialogs
{
    partial class NewContact
    {
        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            var resources =
                new System.ComponentModel.ComponentResourceManager(typeof(DalviDor.Dialogs.NewContact));
            this.contactDataGroup = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.txtContact = new System.Windows.Forms.TextBox();
            this.lblCompany = new System.Windows.Forms.Label();
            this.txtCompany = new System.Windows.Forms.TextBox();
            this.lblContact = new System.Windows.Forms.Label();
            this.lblTitle = new System.Windows.Forms.Label();
            this.lblPhone = new System.Windows.Forms.Label();
            this.txtTitle = new System.Windows.Forms.TextBox();
            this.txtPhone = new System.Windows.Forms.TextBox();
            this.lblExt = new System.Windows.Forms.Label();
            this.txtExt = new System.Windows.Forms.TextBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lblMobile = new System.Windows.Forms.Label();
            this.lblFax = new System.Windows.Forms.Label();
            this.lblEmail = new System.Windows.Forms.Label();
            this.lblWebSite = new System.Windows.Forms.Label();
            this.txtMobile = new System.Windows.Forms.TextBox();
            this.txtFax = new System.Windows.Forms.TextBox();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.txtWebSite = new System.Windows.Forms.TextBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.lblCountry = new System.Windows.Forms.Label();
            this.txtCountry = new System.Windows.Forms.TextBox();
            this.txtAddress2 = new System.Windows.Forms.TextBox();
            this.txtCity = new System.Windows.Forms.TextBox();
            this.lblAdress = new System.Windows.Forms.Label();
            this.txtAddress1 = new System.Windows.Forms.TextBox();
            this.txtAddress3 = new System.Windows.Forms.TextBox();
            this.lblZipCode = new System.Windows.Forms.Label();
            this.txtZipCode = new System.Windows.Forms.TextBox();
            this.lblState = new System.Windows.Forms.Label();
            this.lblCity = new System.Windows.Forms.Label();
            this.txtState = new System.Windows.Forms.TextBox();
            this.buttontableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            cbPrivate = new System.Windows.Forms.CheckBox();
            selectActDatabaseControl = new SelectActDatabaseControl();
            contactDataGroup.SuspendLayout();
            tableLayoutPanel1.SuspendLayout();
            tabControl1.SuspendLayout();
            tabPage1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tabPage2.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            buttontableLayoutPanel.SuspendLayout();
            SuspendLayout();
            // 
            // contactDataGroup
            // 
            resources.ApplyResources(contactDataGroup, "contactDataGroup");
            contactDataGroup.Controls.Add(tableLayoutPanel1);
            contactDataGroup.Name = "contactDataGroup";
            contactDataGroup.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(txtContact, 1, 1);
            tableLayoutPanel1.Controls.Add(lblCompany, 0, 0);
            tableLayoutPanel1.Controls.Add(txtCompany, 1, 0);
            tableLayoutPanel1.Controls.Add(lblContact, 0, 1);
            tableLayoutPanel1.Controls.Add(lblTitle, 0, 2);
            tableLayoutPanel1.Controls.Add(lblPhone, 0, 3);
            tableLayoutPanel1.Controls.Add(txtTitle, 1, 2);
            tableLayoutPanel1.Controls.Add(txtPhone, 1, 3);
            tableLayoutPanel1.Controls.Add(lblExt, 2, 3);
            tableLayoutPanel1.Controls.Add(txtExt, 3, 3);
            tableLayoutPanel1.Controls.Add(tabControl1, 0, 4);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // txtContact
            // 
            tableLayoutPanel1.SetColumnSpan(txtContact, 3);
            resources.ApplyResources(txtContact, "txtContact");
            txtContact.Name = "txtContact";
            // 
            // lblCompany
            // 
            resources.ApplyResources(lblCompany, "lblCompany");
            lblCompany.Name = "lblCompany";
            // 
            // txtCompany
            // 
            tableLayoutPanel1.SetColumnSpan(txtCompany, 3);
            resources.ApplyResources(txtCompany, "txtCompany");
            txtCompany.Name = "txtCompany";
            // 
            // lblContact
            // 
            resources.ApplyResources(lblContact, "lblContact");
            lblContact.Name = "lblContact";
            // 
            // lblTitle
            // 
            resources.ApplyResources(lblTitle, "lblTitle");
            lblTitle.Name = "lblTitle";
            // 
            // lblPhone
            // 
            resources.ApplyResources(lblPhone, "lblPhone");
            lblPhone.Name = "lblPhone";
            // 
            // txtTitle
            // 
            tableLayoutPanel1.SetColumnSpan(txtTitle, 3);
            resources.ApplyResources(txtTitle, "txtTitle");
            txtTitle.Name = "txtTitle";
            // 
            // txtPhone
            // 
            resources.ApplyResources(txtPhone, "txtPhone");
            txtPhone.Name = "txtPhone";
            // 
            // lblExt
            // 
            resources.ApplyResources(lblExt, "lblExt");
            lblExt.Name = "lblExt";
            // 
            // txtExt
            // 
            resources.ApplyResources(txtExt, "txtExt");
            txtExt.Name = "txtExt";
            // 
            // tabControl1
            // 
            resources.ApplyResources(tabControl1, "tabControl1");
            tableLayoutPanel1.SetColumnSpan(tabControl1, 4);
            tabControl1.Controls.Add(tabPage1);
            tabControl1.Controls.Add(tabPage2);
            tabControl1.Name = "tabControl1";
            tabControl1.SelectedIndex = 0;
            // 
            // tabPage1
            // 
            tabPage1.Controls.Add(tableLayoutPanel2);
            resources.ApplyResources(tabPage1, "tabPage1");
            tabPage1.Name = "tabPage1";
            tabPage1.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(lblMobile, 0, 0);
            tableLayoutPanel2.Controls.Add(lblFax, 0, 1);
            tableLayoutPanel2.Controls.Add(lblEmail, 0, 2);
            tableLayoutPanel2.Controls.Add(lblWebSite, 0, 3);
            tableLayoutPanel2.Controls.Add(txtMobile, 1, 0);
            tableLayoutPanel2.Controls.Add(txtFax, 1, 1);
            tableLayoutPanel2.Controls.Add(txtEmail, 1, 2);
            tableLayoutPanel2.Controls.Add(txtWebSite, 1, 3);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // lblMobile
            // 
            resources.ApplyResources(lblMobile, "lblMobile");
            lblMobile.Name = "lblMobile";
            // 
            // lblFax
            // 
            resources.ApplyResources(lblFax, "lblFax");
            lblFax.Name = "lblFax";
            // 
            // lblEmail
            // 
            resources.ApplyResources(lblEmail, "lblEmail");
            lblEmail.Name = "lblEmail";
            // 
            // lblWebSite
            // 
            resources.ApplyResources(lblWebSite, "lblWebSite");
            lblWebSite.Name = "lblWebSite";
            // 
            // txtMobile
            // 
            resources.ApplyResources(txtMobile, "txtMobile");
            txtMobile.Name = "txtMobile";
            // 
            // txtFax
            // 
            resources.ApplyResources(txtFax, "txtFax");
            txtFax.Name = "txtFax";
            // 
            // txtEmail
            // 
            resources.ApplyResources(txtEmail, "txtEmail");
            txtEmail.Name = "txtEmail";
            // 
            // txtWebSite
            // 
            resources.ApplyResources(txtWebSite, "txtWebSite");
            txtWebSite.Name = "txtWebSite";
            // 
            // tabPage2
            // 
            tabPage2.Controls.Add(tableLayoutPanel3);
            resources.ApplyResources(tabPage2, "tabPage2");
            tabPage2.Name = "tabPage2";
            tabPage2.UseVisualStyleBackColor = true;
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(tableLayoutPanel3, "tableLayoutPanel3");
            tableLayoutPanel3.Controls.Add(lblCountry, 0, 5);
            tableLayoutPanel3.Controls.Add(txtCountry, 1, 5);
            tableLayoutPanel3.Controls.Add(txtAddress2, 1, 1);
            tableLayoutPanel3.Controls.Add(txtCity, 1, 3);
            tableLayoutPanel3.Controls.Add(lblAdress, 0, 0);
            tableLayoutPanel3.Controls.Add(txtAddress1, 1, 0);
            tableLayoutPanel3.Controls.Add(txtAddress3, 1, 2);
            tableLayoutPanel3.Controls.Add(lblZipCode, 2, 4);
            tableLayoutPanel3.Controls.Add(txtZipCode, 3, 4);
            tableLayoutPanel3.Controls.Add(lblState, 0, 4);
            tableLayoutPanel3.Controls.Add(lblCity, 0, 3);
            tableLayoutPanel3.Controls.Add(txtState, 1, 4);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // lblCountry
            // 
            resources.ApplyResources(lblCountry, "lblCountry");
            lblCountry.Name = "lblCountry";
            // 
            // txtCountry
            // 
            tableLayoutPanel3.SetColumnSpan(txtCountry, 3);
            resources.ApplyResources(txtCountry, "txtCountry");
            txtCountry.Name = "txtCountry";
            // 
            // txtAddress2
            // 
            tableLayoutPanel3.SetColumnSpan(txtAddress2, 3);
            resources.ApplyResources(txtAddress2, "txtAddress2");
            txtAddress2.Name = "txtAddress2";
            // 
            // txtCity
            // 
            tableLayoutPanel3.SetColumnSpan(txtCity, 3);
            resources.ApplyResources(txtCity, "txtCity");
            txtCity.Name = "txtCity";
            // 
            // lblAdress
            // 
            resources.ApplyResources(lblAdress, "lblAdress");
            lblAdress.Name = "lblAdress";
            // 
            // txtAddress1
            // 
            tableLayoutPanel3.SetColumnSpan(txtAddress1, 3);
            resources.ApplyResources(txtAddress1, "txtAddress1");
            txtAddress1.Name = "txtAddress1";
            // 
            // txtAddress3
            // 
            tableLayoutPanel3.SetColumnSpan(txtAddress3, 3);
            resources.ApplyResources(txtAddress3, "txtAddress3");
            txtAddress3.Name = "txtAddress3";
            // 
            // lblZipCode
            // 
            resources.ApplyResources(lblZipCode, "lblZipCode");
            lblZipCode.Name = "lblZipCode";
            // 
            // txtZipCode
            // 
            resources.ApplyResources(txtZipCode, "txtZipCode");
            txtZipCode.Name = "txtZipCode";
            // 
            // lblState
            // 
            resources.ApplyResources(lblState, "lblState");
            lblState.Name = "lblState";
            // 
            // lblCity
            // 
            resources.ApplyResources(lblCity, "lblCity");
            lblCity.Name = "lblCity";
            // 
            // txtState
            // 
            resources.ApplyResources(txtState, "txtState");
            txtState.Name = "txtState";
            // 
            // buttontableLayoutPanel
            // 
            resources.ApplyResources(buttontableLayoutPanel, "buttontableLayoutPanel");
            buttontableLayoutPanel.Controls.Add(btnOK, 1, 0);
            buttontableLayoutPanel.Controls.Add(btnCancel, 2, 0);
            buttontableLayoutPanel.Controls.Add(cbPrivate, 0, 0);
            buttontableLayoutPanel.Name = "buttontableLayoutPanel";
            // 
            // btnOK
            // 
            resources.ApplyResources(btnOK, "btnOK");
            btnOK.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnOK.Name = "btnOK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;
            // 
            // btnCancel
            // 
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // cbPrivate
            // 
            resources.ApplyResources(cbPrivate, "cbPrivate");
            cbPrivate.Name = "cbPrivate";
            cbPrivate.UseVisualStyleBackColor = true;

            // 
            // selectActDatabaseControl
            // 
            resources.ApplyResources(selectActDatabaseControl, "selectActDatabaseControl");
            selectActDatabaseControl.Name = "selectActDatabaseControl";
            selectActDatabaseControl.SelectedItem = null;
            selectActDatabaseControl.TabStop = false;
            selectActDatabaseControl.SelectedIndexChanged += selectActDatabaseControl_SelectedIndexChanged;
            // 
            // NewContact
            // 
            resources.ApplyResources(this, "$this");
            this.AcceptButton = btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.Disable;
            this.CancelButton = btnCancel;
            this.Controls.Add(contactDataGroup);
            this.Controls.Add(selectActDatabaseControl);
            this.Controls.Add(buttontableLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NewContact";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            contactDataGroup.ResumeLayout(false);
            contactDataGroup.PerformLayout();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            tabControl1.ResumeLayout(false);
            tabPage1.ResumeLayout(false);
            tabPage1.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            tabPage2.ResumeLayout(false);
            tabPage2.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            tableLayoutPanel3.PerformLayout();
            buttontableLayoutPanel.ResumeLayout(false);
            buttontableLayoutPanel.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
        private System.Windows.Forms.GroupBox contactDataGroup;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TextBox txtContact;
        private System.Windows.Forms.Label lblCompany;
        private System.Windows.Forms.TextBox txtCompany;
        private System.Windows.Forms.Label lblContact;
        private System.Windows.Forms.Label lblTitle;
        private System.Windows.Forms.Label lblPhone;
        private System.Windows.Forms.TextBox txtTitle;
        private System.Windows.Forms.TextBox txtPhone;
        private System.Windows.Forms.Label lblExt;
        private System.Windows.Forms.TextBox txtExt;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Label lblMobile;
        private System.Windows.Forms.Label lblFax;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.Label lblWebSite;
        private System.Windows.Forms.TextBox txtMobile;
        private System.Windows.Forms.TextBox txtFax;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.TextBox txtWebSite;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.Label lblCountry;
        private System.Windows.Forms.TextBox txtCountry;
        private System.Windows.Forms.TextBox txtState;
        private System.Windows.Forms.TextBox txtAddress2;
        private System.Windows.Forms.Label lblAdress;
        private System.Windows.Forms.TextBox txtAddress1;
        private System.Windows.Forms.TextBox txtAddress3;
        private System.Windows.Forms.TextBox txtCity;
        private System.Windows.Forms.Label lblZipCode;
        private System.Windows.Forms.TextBox txtZipCode;
        private System.Windows.Forms.CheckBox cbPrivate;
        private SelectActDatabaseControl selectActDatabaseControl;
        private System.Windows.Forms.TableLayoutPanel buttontableLayoutPanel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblState;
        private System.Windows.Forms.Label lblCity;
    }
}
