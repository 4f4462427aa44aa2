namespace PrinoVex.Recovery.EDB
{
    partial class ExportToExchange
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExportToExchange));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.pnlImportToExchSteps = new System.Windows.Forms.Panel();
            this.btn_Cancel = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.dgViewForPSTColl = new System.Windows.Forms.DataGridView();
            this.colRecoveredMailbox = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colMailBoxToExport = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnlImportToExchSteps.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgViewForPSTColl)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel1.Controls.Add(this.pnlImportToExchSteps, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.dgViewForPSTColl, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 90.81197F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 9.188034F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(877, 468);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // pnlImportToExchSteps
            // 
            this.pnlImportToExchSteps.BackColor = System.Drawing.Color.LightGray;
            this.pnlImportToExchSteps.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlImportToExchSteps.BackgroundImage")));
            this.pnlImportToExchSteps.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlImportToExchSteps.Controls.Add(this.btn_Cancel);
            this.pnlImportToExchSteps.Controls.Add(this.btnExport);
            this.pnlImportToExchSteps.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlImportToExchSteps.Location = new System.Drawing.Point(0, 425);
            this.pnlImportToExchSteps.Margin = new System.Windows.Forms.Padding(0);
            this.pnlImportToExchSteps.Name = "pnlImportToExchSteps";
            this.pnlImportToExchSteps.Size = new System.Drawing.Size(877, 43);
            this.pnlImportToExchSteps.TabIndex = 35;
            // 
            // btn_Cancel
            // 
            this.btn_Cancel.BackColor = System.Drawing.Color.White;
            this.btn_Cancel.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btn_Cancel.ForeColor = System.Drawing.Color.MidnightBlue;
            this.btn_Cancel.Location = new System.Drawing.Point(468, 5);
            this.btn_Cancel.Name = "btn_Cancel";
            this.btn_Cancel.Size = new System.Drawing.Size(125, 31);
            this.btn_Cancel.TabIndex = 18;
            this.btn_Cancel.Text = "<< Back";
            this.btn_Cancel.UseVisualStyleBackColor = false;
            this.btn_Cancel.Visible = false;
            this.btn_Cancel.Click += new System.EventHandler(this.btn_Cancel_Click);
            // 
            // btnExport
            // 
            this.btnExport.BackColor = System.Drawing.Color.White;
            this.btnExport.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExport.ForeColor = System.Drawing.Color.MidnightBlue;
            this.btnExport.Location = new System.Drawing.Point(599, 5);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(125, 31);
            this.btnExport.TabIndex = 17;
            this.btnExport.Text = "Export >>";
            this.btnExport.UseVisualStyleBackColor = false;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // dgViewForPSTColl
            // 
            this.dgViewForPSTColl.AllowDrop = true;
            this.dgViewForPSTColl.AllowUserToAddRows = false;
            this.dgViewForPSTColl.AllowUserToOrderColumns = true;
            this.dgViewForPSTColl.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.dgViewForPSTColl.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgViewForPSTColl.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.dgViewForPSTColl.BackgroundColor = System.Drawing.Color.White;
            this.dgViewForPSTColl.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgViewForPSTColl.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colRecoveredMailbox,
            this.colMailBoxToExport});
            this.dgViewForPSTColl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgViewForPSTColl.Location = new System.Drawing.Point(0, 0);
            this.dgViewForPSTColl.Margin = new System.Windows.Forms.Padding(0);
            this.dgViewForPSTColl.MultiSelect = false;
            this.dgViewForPSTColl.Name = "dgViewForPSTColl";
            this.dgViewForPSTColl.RowHeadersVisible = false;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.dgViewForPSTColl.RowsDefaultCellStyle = dataGridViewCellStyle2;
            this.dgViewForPSTColl.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgViewForPSTColl.Size = new System.Drawing.Size(877, 425);
            this.dgViewForPSTColl.TabIndex = 34;
            this.dgViewForPSTColl.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgViewForPSTColl_CellEndEdit);
            // 
            // colRecoveredMailbox
            // 
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.colRecoveredMailbox.DefaultCellStyle = dataGridViewCellStyle3;
            this.colRecoveredMailbox.HeaderText = "Selected Mailbox";
            this.colRecoveredMailbox.Name = "colRecoveredMailbox";
            this.colRecoveredMailbox.ReadOnly = true;
            // 
            // colMailBoxToExport
            // 
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.colMailBoxToExport.DefaultCellStyle = dataGridViewCellStyle4;
            this.colMailBoxToExport.HeaderText = "Mailbox to export";
            this.colMailBoxToExport.Name = "colMailBoxToExport";
            // 
            // ExportToExchange
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ExportToExchange";
            this.Size = new System.Drawing.Size(877, 468);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.pnlImportToExchSteps.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgViewForPSTColl)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.DataGridView dgViewForPSTColl;
        private System.Windows.Forms.DataGridViewTextBoxColumn colRecoveredMailbox;
        private System.Windows.Forms.DataGridViewTextBoxColumn colMailBoxToExport;
        private System.Windows.Forms.Panel pnlImportToExchSteps;
        private System.Windows.Forms.Button btn_Cancel;
        public System.Windows.Forms.Button btnExport;
    }
}
