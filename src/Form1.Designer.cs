namespace SiteLinkChecker {
    partial class Form1 {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            panel1 = new System.Windows.Forms.Panel();
            rbShowAll = new System.Windows.Forms.RadioButton();
            rbShowErrors = new System.Windows.Forms.RadioButton();
            ckbExternalSiteLink = new System.Windows.Forms.CheckBox();
            btnSaveCSV = new System.Windows.Forms.Button();
            btnInfo = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            lblCurrentURL = new System.Windows.Forms.Label();
            label1 = new System.Windows.Forms.Label();
            btnStart = new System.Windows.Forms.Button();
            txtURL = new System.Windows.Forms.TextBox();
            lblSiteURL = new System.Windows.Forms.Label();
            dataGridView1 = new System.Windows.Forms.DataGridView();
            result = new System.Windows.Forms.DataGridViewTextBoxColumn();
            statusCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            outSite = new System.Windows.Forms.DataGridViewTextBoxColumn();
            errorMessage = new System.Windows.Forms.DataGridViewTextBoxColumn();
            original = new System.Windows.Forms.DataGridViewTextBoxColumn();
            convert = new System.Windows.Forms.DataGridViewLinkColumn();
            page = new System.Windows.Forms.DataGridViewLinkColumn();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).BeginInit();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(rbShowAll);
            panel1.Controls.Add(rbShowErrors);
            panel1.Controls.Add(ckbExternalSiteLink);
            panel1.Controls.Add(btnSaveCSV);
            panel1.Controls.Add(btnInfo);
            panel1.Controls.Add(btnCancel);
            panel1.Controls.Add(lblCurrentURL);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(btnStart);
            panel1.Controls.Add(txtURL);
            panel1.Controls.Add(lblSiteURL);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Margin = new System.Windows.Forms.Padding(4);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(925, 100);
            panel1.TabIndex = 0;
            // 
            // rbShowAll
            // 
            rbShowAll.AutoSize = true;
            rbShowAll.Location = new System.Drawing.Point(438, 43);
            rbShowAll.Name = "rbShowAll";
            rbShowAll.Size = new System.Drawing.Size(70, 19);
            rbShowAll.TabIndex = 10;
            rbShowAll.Text = "全て表示";
            rbShowAll.UseVisualStyleBackColor = true;
            rbShowAll.CheckedChanged += rbShowAll_CheckedChanged;
            // 
            // rbShowErrors
            // 
            rbShowErrors.AutoSize = true;
            rbShowErrors.Checked = true;
            rbShowErrors.Location = new System.Drawing.Point(330, 43);
            rbShowErrors.Name = "rbShowErrors";
            rbShowErrors.Size = new System.Drawing.Size(92, 19);
            rbShowErrors.TabIndex = 9;
            rbShowErrors.TabStop = true;
            rbShowErrors.Text = "エラーだけ表示";
            rbShowErrors.UseVisualStyleBackColor = true;
            rbShowErrors.CheckedChanged += rbShowErrors_CheckedChanged;
            // 
            // ckbExternalSiteLink
            // 
            ckbExternalSiteLink.AutoSize = true;
            ckbExternalSiteLink.Location = new System.Drawing.Point(105, 42);
            ckbExternalSiteLink.Name = "ckbExternalSiteLink";
            ckbExternalSiteLink.Size = new System.Drawing.Size(165, 19);
            ckbExternalSiteLink.TabIndex = 8;
            ckbExternalSiteLink.Text = "外部サイトへのリンクもチェック";
            ckbExternalSiteLink.UseVisualStyleBackColor = true;
            // 
            // btnSaveCSV
            // 
            btnSaveCSV.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnSaveCSV.Enabled = false;
            btnSaveCSV.Location = new System.Drawing.Point(734, 5);
            btnSaveCSV.Margin = new System.Windows.Forms.Padding(4);
            btnSaveCSV.Name = "btnSaveCSV";
            btnSaveCSV.Size = new System.Drawing.Size(88, 29);
            btnSaveCSV.TabIndex = 7;
            btnSaveCSV.Text = "CSV保存";
            btnSaveCSV.UseVisualStyleBackColor = true;
            btnSaveCSV.Click += btnSaveCSV_Click;
            // 
            // btnInfo
            // 
            btnInfo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnInfo.Location = new System.Drawing.Point(826, 5);
            btnInfo.Margin = new System.Windows.Forms.Padding(4);
            btnInfo.Name = "btnInfo";
            btnInfo.Size = new System.Drawing.Size(88, 29);
            btnInfo.TabIndex = 6;
            btnInfo.Text = "情報";
            btnInfo.UseVisualStyleBackColor = true;
            btnInfo.Click += btnInfo_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnCancel.Enabled = false;
            btnCancel.Location = new System.Drawing.Point(642, 5);
            btnCancel.Margin = new System.Windows.Forms.Padding(4);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(88, 29);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "キャンセル";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;
            // 
            // lblCurrentURL
            // 
            lblCurrentURL.AutoSize = true;
            lblCurrentURL.ForeColor = System.Drawing.Color.Tomato;
            lblCurrentURL.Location = new System.Drawing.Point(103, 67);
            lblCurrentURL.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblCurrentURL.Name = "lblCurrentURL";
            lblCurrentURL.Size = new System.Drawing.Size(62, 15);
            lblCurrentURL.TabIndex = 4;
            lblCurrentURL.Text = "現在のURL";
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(15, 67);
            label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(74, 15);
            label1.TabIndex = 3;
            label1.Text = "現在のURL：";
            // 
            // btnStart
            // 
            btnStart.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            btnStart.Location = new System.Drawing.Point(550, 5);
            btnStart.Margin = new System.Windows.Forms.Padding(4);
            btnStart.Name = "btnStart";
            btnStart.Size = new System.Drawing.Size(88, 29);
            btnStart.TabIndex = 2;
            btnStart.Text = "チェック開始";
            btnStart.UseVisualStyleBackColor = true;
            btnStart.Click += btnStart_Click;
            // 
            // txtURL
            // 
            txtURL.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            txtURL.Location = new System.Drawing.Point(103, 8);
            txtURL.Margin = new System.Windows.Forms.Padding(4);
            txtURL.Name = "txtURL";
            txtURL.Size = new System.Drawing.Size(439, 23);
            txtURL.TabIndex = 1;
            txtURL.Text = "https://";
            // 
            // lblSiteURL
            // 
            lblSiteURL.AutoSize = true;
            lblSiteURL.Location = new System.Drawing.Point(14, 11);
            lblSiteURL.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            lblSiteURL.Name = "lblSiteURL";
            lblSiteURL.Size = new System.Drawing.Size(77, 15);
            lblSiteURL.TabIndex = 0;
            lblSiteURL.Text = "サイトのURL：";
            // 
            // dataGridView1
            // 
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.AllowUserToDeleteRows = false;
            dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { result, statusCode, outSite, errorMessage, original, convert, page });
            dataGridView1.Dock = System.Windows.Forms.DockStyle.Bottom;
            dataGridView1.Location = new System.Drawing.Point(0, 100);
            dataGridView1.Margin = new System.Windows.Forms.Padding(4);
            dataGridView1.Name = "dataGridView1";
            dataGridView1.RowTemplate.Height = 21;
            dataGridView1.Size = new System.Drawing.Size(925, 379);
            dataGridView1.TabIndex = 1;
            dataGridView1.CellContentClick += dataGridView1_CellContentClick;
            dataGridView1.Sorted += dataGridView1_Sorted;
            // 
            // result
            // 
            result.DataPropertyName = "result";
            result.HeaderText = "結果";
            result.Name = "result";
            result.ReadOnly = true;
            result.Width = 40;
            // 
            // statusCode
            // 
            statusCode.DataPropertyName = "statusCode";
            statusCode.HeaderText = "status";
            statusCode.Name = "statusCode";
            statusCode.ReadOnly = true;
            statusCode.Width = 40;
            // 
            // outSite
            // 
            outSite.DataPropertyName = "outSite";
            outSite.HeaderText = "外部";
            outSite.Name = "outSite";
            outSite.ReadOnly = true;
            outSite.Width = 40;
            // 
            // errorMessage
            // 
            errorMessage.DataPropertyName = "errorMessage";
            errorMessage.HeaderText = "エラー";
            errorMessage.Name = "errorMessage";
            errorMessage.ReadOnly = true;
            errorMessage.Width = 70;
            // 
            // original
            // 
            original.DataPropertyName = "original";
            original.HeaderText = "元々のURL";
            original.Name = "original";
            original.ReadOnly = true;
            // 
            // convert
            // 
            convert.DataPropertyName = "convert";
            convert.HeaderText = "解釈したURL";
            convert.Name = "convert";
            convert.ReadOnly = true;
            convert.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            convert.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            convert.Width = 500;
            // 
            // page
            // 
            page.DataPropertyName = "page";
            page.HeaderText = "ページ";
            page.Name = "page";
            page.ReadOnly = true;
            page.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            page.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            page.Width = 500;
            // 
            // Form1
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(925, 479);
            Controls.Add(dataGridView1);
            Controls.Add(panel1);
            Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
            Margin = new System.Windows.Forms.Padding(4);
            Name = "Form1";
            Text = "SiteLinkChecker";
            Load += Form1_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)dataGridView1).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TextBox txtURL;
        private System.Windows.Forms.Label lblSiteURL;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.Label lblCurrentURL;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.Button btnInfo;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.DataGridViewTextBoxColumn result;
        private System.Windows.Forms.DataGridViewTextBoxColumn statusCode;
        private System.Windows.Forms.DataGridViewTextBoxColumn outSite;
        private System.Windows.Forms.DataGridViewTextBoxColumn errorMessage;
        private System.Windows.Forms.DataGridViewTextBoxColumn original;
        private System.Windows.Forms.DataGridViewLinkColumn convert;
        private System.Windows.Forms.DataGridViewLinkColumn page;
        private System.Windows.Forms.Button btnSaveCSV;
        private System.Windows.Forms.CheckBox ckbExternalSiteLink;
        private System.Windows.Forms.RadioButton rbShowAll;
        private System.Windows.Forms.RadioButton rbShowErrors;
    }
}
