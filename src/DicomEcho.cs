/*
 * Builds one window that takes a local AET, a remote AET, a host name and a port. The Echo button
 * passes these values to EchoRQ.EchoRSPAsync and shows its true or false result as green or red
 * text. The port box accepts only typed digits and backspace. The constructor builds every control
 * through InitializeComponent before any handler can run.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
// Ajouté pour DICOM
using Dicom;
using Dicom.Log;
using Dicom.Network;




namespace DicomEcho
{
    public class DicomEcho : Form
    {
        private IContainer components = null;
        private Label labelLocalAet;
        private Label labelHostName;
        private Label labelRemoteAET;
        private Label labelDicomPort;
        private Label labelRezultEcho;
        private TextBox textBoxLocalAet;
        private TextBox textBoxRemoteAet;
        private TextBox textBoxHostName;
        private TextBox textBoxDicomPort;
        private Button buttonEcho;
        public DicomEcho()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Every exception inside the try ends in the message box. That includes int.Parse throwing
        /// on an empty port box or on a port beyond int range.
        /// </summary>
        private async void buttonEcho_Click(object sender, EventArgs e)
        {
            try
            {
                // Status is reset to black "Wait..." before the await, so each click starts from
                // the same neutral state.
                this.labelRezultEcho.Text = "Wait...";
                this.labelRezultEcho.ForeColor = Color.Black;
                this.labelRezultEcho.Visible = true;
                if (await EchoRQ.EchoRSPAsync(this.textBoxLocalAet.Text, this.textBoxRemoteAet.Text, this.textBoxHostName.Text, int.Parse(this.textBoxDicomPort.Text)))
                {
                    this.labelRezultEcho.Text = "Success !";
                    this.labelRezultEcho.ForeColor = Color.Green;
                }
                else
                {
                    this.labelRezultEcho.Text = "Failed !";
                    this.labelRezultEcho.ForeColor = Color.Red;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
            }
        }
        /// <summary>
        /// Checks each typed character alone: '7' passes, while 'a' is marked handled and never
        /// reaches the box.
        /// </summary>
        private void textBoxDicomPort_KeyPress(object sender, KeyPressEventArgs e)
        {
            var ch = e.KeyChar;

            // Si le caractère n'est pas un chiffre et n'est pas la touche de suppression
            if (!Char.IsDigit(ch) && ch != (char)Keys.Back)
            {
                e.Handled = true; // Empêcher l'entrée du caractère
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelLocalAet = new System.Windows.Forms.Label();
            this.labelHostName = new System.Windows.Forms.Label();
            this.labelRemoteAET = new System.Windows.Forms.Label();
            this.labelDicomPort = new System.Windows.Forms.Label();
            this.labelRezultEcho = new System.Windows.Forms.Label();
            this.textBoxLocalAet = new System.Windows.Forms.TextBox();
            this.textBoxRemoteAet = new System.Windows.Forms.TextBox();
            this.textBoxHostName = new System.Windows.Forms.TextBox();
            this.textBoxDicomPort = new System.Windows.Forms.TextBox();
            this.buttonEcho = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelLocalAet
            // 
            this.labelLocalAet.AutoSize = true;
            this.labelLocalAet.Location = new System.Drawing.Point(3, 22);
            this.labelLocalAet.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLocalAet.Name = "labelLocalAet";
            this.labelLocalAet.Size = new System.Drawing.Size(82, 20);
            this.labelLocalAet.TabIndex = 0;
            this.labelLocalAet.Text = "Local AET";
            // 
            // labelHostName
            // 
            this.labelHostName.AutoSize = true;
            this.labelHostName.Location = new System.Drawing.Point(3, 90);
            this.labelHostName.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelHostName.Name = "labelHostName";
            this.labelHostName.Size = new System.Drawing.Size(89, 20);
            this.labelHostName.TabIndex = 1;
            this.labelHostName.Text = "Host Name";
            // 
            // labelRemoteAET
            // 
            this.labelRemoteAET.AutoSize = true;
            this.labelRemoteAET.Location = new System.Drawing.Point(3, 57);
            this.labelRemoteAET.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelRemoteAET.Name = "labelRemoteAET";
            this.labelRemoteAET.Size = new System.Drawing.Size(101, 20);
            this.labelRemoteAET.TabIndex = 2;
            this.labelRemoteAET.Text = "Remote AET";
            // 
            // labelDicomPort
            // 
            this.labelDicomPort.AutoSize = true;
            this.labelDicomPort.Location = new System.Drawing.Point(3, 123);
            this.labelDicomPort.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDicomPort.Name = "labelDicomPort";
            this.labelDicomPort.Size = new System.Drawing.Size(87, 20);
            this.labelDicomPort.TabIndex = 3;
            this.labelDicomPort.Text = "Dicom Port";

            // 
            // labelRezultEcho
            // 
            this.labelRezultEcho.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.labelRezultEcho.Location = new System.Drawing.Point(113, 161);
            this.labelRezultEcho.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelRezultEcho.Name = "labelRezultEcho";
            this.labelRezultEcho.Size = new System.Drawing.Size(200, 31);
            this.labelRezultEcho.TabIndex = 4;
            this.labelRezultEcho.Text = "Wait...";
            this.labelRezultEcho.Visible = false;
            // 
            // textBoxLocalAet
            // 
            this.textBoxLocalAet.Location = new System.Drawing.Point(117, 19);
            this.textBoxLocalAet.Name = "textBoxLocalAet";
            this.textBoxLocalAet.Size = new System.Drawing.Size(208, 26);
            this.textBoxLocalAet.TabIndex = 5;
            this.textBoxLocalAet.Text = "LOCALAET";
            // 
            // textBoxRemoteAet
            // 
            this.textBoxRemoteAet.Location = new System.Drawing.Point(117, 54);
            this.textBoxRemoteAet.Name = "textBoxRemoteAet";
            this.textBoxRemoteAet.Size = new System.Drawing.Size(208, 26);
            this.textBoxRemoteAet.TabIndex = 6;
            this.textBoxRemoteAet.Text = "TESTPACS";
            // 
            // textBoxHostName
            // 
            this.textBoxHostName.Location = new System.Drawing.Point(117, 87);
            this.textBoxHostName.Name = "textBoxHostName";
            this.textBoxHostName.Size = new System.Drawing.Size(208, 26);
            this.textBoxHostName.TabIndex = 7;
            this.textBoxHostName.Text = "www.dicomserver.co.uk";
            // 
            // textBoxDicomPort
            // 
            this.textBoxDicomPort.Location = new System.Drawing.Point(117, 119);
            this.textBoxDicomPort.Name = "textBoxDicomPort";
            this.textBoxDicomPort.Size = new System.Drawing.Size(86, 26);
            this.textBoxDicomPort.TabIndex = 8;
            this.textBoxDicomPort.Text = "104";
            this.textBoxDicomPort.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxDicomPort_KeyPress);
            // 
            // buttonEcho
            // 
            this.buttonEcho.Location = new System.Drawing.Point(7, 156);
            this.buttonEcho.Name = "buttonEcho";
            this.buttonEcho.Size = new System.Drawing.Size(80, 30);
            this.buttonEcho.TabIndex = 9;
            this.buttonEcho.Text = "Echo";
            this.buttonEcho.UseVisualStyleBackColor = true;
            this.buttonEcho.Click += new System.EventHandler(this.buttonEcho_Click);

            // 
            // DicomEcho
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(345, 195);
            this.Controls.Add(this.buttonEcho);
            this.Controls.Add(this.textBoxDicomPort);
            this.Controls.Add(this.textBoxHostName);
            this.Controls.Add(this.textBoxRemoteAet);
            this.Controls.Add(this.textBoxLocalAet);
            this.Controls.Add(this.labelRezultEcho);
            this.Controls.Add(this.labelDicomPort);
            this.Controls.Add(this.labelRemoteAET);
            this.Controls.Add(this.labelHostName);
            this.Controls.Add(this.labelLocalAet);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.MaximizeBox = false;
            this.Name = "DicomEcho";
            this.Text = "DicomEcho";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
