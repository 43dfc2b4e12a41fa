/*
 * A modal checklist of attachments. Connect fills it with AttachmentWrapper items, shows it with
 * ShowDialog and then reads the choices back through CheckedItems. Save and Cancel end the dialog
 * through their DialogResult values, and the title-bar close box is turned off. When multiple
 * attachments are not allowed, each check first clears every checked item, so at most one stays
 * checked.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace DocumentumAddin
{
    /// <summary>
    /// Summary description for frmAttachmentList.
    /// </summary>
    public class frmAttachmentList : System.Windows.Forms.Form
    {
        /// <summary>
        /// CheckedListBox used to list all the attachments in the selected mail items 
        /// </summary>
        public System.Windows.Forms.CheckedListBox chkAttachmentList;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCancel;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// Set while unCheckItems runs, so the ItemCheck events it raises itself do not start
        /// another clearing pass.
        /// </summary>
        private bool insideUnCheckItems = false;

        public frmAttachmentList()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so the child controls are
            // released by base.Dispose.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmAttachmentList));
            this.chkAttachmentList = new System.Windows.Forms.CheckedListBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // chkAttachmentList
            // 
            this.chkAttachmentList.CheckOnClick = true;
            this.chkAttachmentList.Location = new System.Drawing.Point(8, 8);
            this.chkAttachmentList.Name = "chkAttachmentList";
            this.chkAttachmentList.Size = new System.Drawing.Size(240, 169);
            this.chkAttachmentList.TabIndex = 0;
            this.chkAttachmentList.ThreeDCheckBoxes = true;
            this.chkAttachmentList.Layout += new System.Windows.Forms.LayoutEventHandler(this.chkAttachmentList_Layout);
            this.chkAttachmentList.SelectedIndexChanged += new System.EventHandler(this.chkAttachmentList_SelectedIndexChanged);
            this.chkAttachmentList.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.chkAttachmentList_ItemCheck);
            // 
            // btnSave
            // 
            this.btnSave.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.btnSave.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnSave.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnSave.Location = new System.Drawing.Point(8, 184);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(72, 24);
            this.btnSave.TabIndex = 2;
            this.btnSave.Text = "&Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.btnCancel.Location = new System.Drawing.Point(88, 184);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(72, 24);
            this.btnCancel.TabIndex = 3;
            this.btnCancel.Text = "&Cancel";
            // 
            // frmAttachmentList
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(236)))), ((int)(((byte)(239)))), ((int)(((byte)(240)))));
            this.ClientSize = new System.Drawing.Size(256, 214);
            this.ControlBox = false;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.chkAttachmentList);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmAttachmentList";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.ShowInTaskbar = false;
            this.Text = "Export To Documentum";
            this.Load += new System.EventHandler(this.frmAttachmentList_Load);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// ItemCheck fires before the clicked item changes, so the clicked item's new state is
        /// applied after this clearing. For example, with item 0 checked, checking item 2 unchecks
        /// item 0 and then checks item 2.
        /// </summary>
        private void chkAttachmentList_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            if (!insideUnCheckItems)
                if (!Utils.AllowMultipleAttachments)
                    unCheckItems();
        }
        private void unCheckItems()
        {
            insideUnCheckItems = true;
            try
            {
                for (int i = 0; i < chkAttachmentList.Items.Count; i++)
                {
                    if (chkAttachmentList.GetItemCheckState(i) == CheckState.Checked)
                    {
                        // This raises ItemCheck again, and the insideUnCheckItems flag turns that
                        // call into a no-op.
                        chkAttachmentList.SetItemCheckState(i, CheckState.Unchecked);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
            finally
            {
                // Cleared in finally so that a failed pass does not leave later checks
                // unrestricted.
                insideUnCheckItems = false;
            }

        }
        /// <summary>
        /// The OK result comes from btnSave's DialogResult, which ends ShowDialog without code
        /// here.
        /// </summary>
        private void btnSave_Click(object sender, System.EventArgs e)
        {

        }

        private void chkAttachmentList_Layout(object sender, System.Windows.Forms.LayoutEventArgs e)
        {

        }

        private void chkAttachmentList_SelectedIndexChanged(object sender, System.EventArgs e)
        {

        }

        /// <summary>
        /// Each time the form loads, this replaces the designer texts with resource strings for the
        /// configured language.
        /// </summary>
        private void frmAttachmentList_Load(object sender, EventArgs e)
        {
            this.Text = Captions.GetString("frmAttachmentList");
            btnSave.Text = Captions.GetString("save");
            btnCancel.Text = Captions.GetString("cancel");


        }
    }

    /// <summary>
    /// Used by the frmAttachmentList class to contain and output all attachments from the selected mail item
    /// </summary>
    public class AttachmentWrapper
    {
        /// <summary>
        /// Outlook Attachment object which is embedded in the AttachmentWrapper class
        /// </summary>
        private Microsoft.Office.Interop.Outlook.Attachment objAttachment = null;

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="myAttachment">Outlook Attachment object</param>
        public AttachmentWrapper(Microsoft.Office.Interop.Outlook.Attachment myAttachment)
        {
            // Holds the COM attachment passed in by Connect without releasing it; getAttachment
            // hands back the same reference for SaveAsFile.
            objAttachment = myAttachment;
        }

        /// <summary>
        /// Simple function to retrieve the embedded Outlook Attachment object
        /// </summary>
        /// <returns>Outlook Attachment object</returns>
        public Microsoft.Office.Interop.Outlook.Attachment getAttachment()
        {
            return objAttachment;
        }

        /// <summary>
        /// Overloads the ToString method of the AttachmentWrapper class.
        /// We set it to display the attached file name instead of type name.
        /// </summary>
        /// <returns>String representing the attached file name.</returns>
        public override string ToString()
        {
            return objAttachment.FileName;
        }
    }
}
