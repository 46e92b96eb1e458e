namespace datamove
{
    partial class DatamoveForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器方法 - 不要修改此方法的内容
        ///
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatamoveForm));
            this.btnMove = new System.Windows.Forms.Button();
            this.lvSource = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.lvDestination = new System.Windows.Forms.ListView();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.btnLtoR = new System.Windows.Forms.Button();
            this.btnRtoL = new System.Windows.Forms.Button();
            this.lvResult = new System.Windows.Forms.ListView();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader5 = new System.Windows.Forms.ColumnHeader();
            this.label1 = new System.Windows.Forms.Label();
            this.btnLtoRALL = new System.Windows.Forms.Button();
            this.btnRtoLALL = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // btnMove
            // 
            this.btnMove.Location = new System.Drawing.Point(350, 424);
            this.btnMove.Name = "btnMove";
            this.btnMove.Size = new System.Drawing.Size(75, 23);
            this.btnMove.TabIndex = 4;
            this.btnMove.Text = "数据迁移";
            this.btnMove.UseVisualStyleBackColor = true;
            this.btnMove.Click += new System.EventHandler(this.btnMove_Click);
            // 
            // lvSource
            // 
            this.lvSource.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.lvSource.FullRowSelect = true;
            this.lvSource.GridLines = true;
            this.lvSource.Location = new System.Drawing.Point(12, 30);
            this.lvSource.Name = "lvSource";
            this.lvSource.Size = new System.Drawing.Size(147, 382);
            this.lvSource.TabIndex = 4;
            this.lvSource.UseCompatibleStateImageBehavior = false;
            this.lvSource.View = System.Windows.Forms.View.Details;
            this.lvSource.DoubleClick += new System.EventHandler(this.lvSource_DoubleClick);
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "源数据库表";
            this.columnHeader1.Width = 121;
            // 
            // lvDestination
            // 
            this.lvDestination.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader2});
            this.lvDestination.FullRowSelect = true;
            this.lvDestination.GridLines = true;
            this.lvDestination.Location = new System.Drawing.Point(284, 30);
            this.lvDestination.Name = "lvDestination";
            this.lvDestination.Size = new System.Drawing.Size(151, 382);
            this.lvDestination.TabIndex = 5;
            this.lvDestination.UseCompatibleStateImageBehavior = false;
            this.lvDestination.View = System.Windows.Forms.View.Details;
            this.lvDestination.DoubleClick += new System.EventHandler(this.lvDestination_DoubleClick);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "进行数据迁移的表";
            this.columnHeader2.Width = 126;
            // 
            // btnLtoR
            // 
            this.btnLtoR.Location = new System.Drawing.Point(191, 105);
            this.btnLtoR.Name = "btnLtoR";
            this.btnLtoR.Size = new System.Drawing.Size(59, 23);
            this.btnLtoR.TabIndex = 0;
            this.btnLtoR.Text = ">";
            this.btnLtoR.UseVisualStyleBackColor = true;
            this.btnLtoR.Click += new System.EventHandler(this.btnLtoR_Click);
            // 
            // btnRtoL
            // 
            this.btnRtoL.Location = new System.Drawing.Point(191, 148);
            this.btnRtoL.Name = "btnRtoL";
            this.btnRtoL.Size = new System.Drawing.Size(59, 23);
            this.btnRtoL.TabIndex = 1;
            this.btnRtoL.Text = "<";
            this.btnRtoL.UseVisualStyleBackColor = true;
            this.btnRtoL.Click += new System.EventHandler(this.btnRtoL_Click);
            // 
            // lvResult
            // 
            this.lvResult.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader3,
            this.columnHeader4,
            this.columnHeader5});
            this.lvResult.GridLines = true;
            this.lvResult.Location = new System.Drawing.Point(15, 480);
            this.lvResult.Name = "lvResult";
            this.lvResult.Size = new System.Drawing.Size(420, 131);
            this.lvResult.TabIndex = 6;
            this.lvResult.UseCompatibleStateImageBehavior = false;
            this.lvResult.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "表名";
            this.columnHeader3.Width = 185;
            // 
            // columnHeader4
            // 
            this.columnHeader4.Text = "总数据";
            this.columnHeader4.Width = 105;
            // 
            // columnHeader5
            // 
            this.columnHeader5.Text = "成功迁移数据";
            this.columnHeader5.Width = 109;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(13, 435);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 12);
            this.label1.TabIndex = 9;
            // 
            // btnLtoRALL
            // 
            this.btnLtoRALL.Location = new System.Drawing.Point(191, 232);
            this.btnLtoRALL.Name = "btnLtoRALL";
            this.btnLtoRALL.Size = new System.Drawing.Size(59, 23);
            this.btnLtoRALL.TabIndex = 2;
            this.btnLtoRALL.Text = ">>";
            this.btnLtoRALL.UseVisualStyleBackColor = true;
            this.btnLtoRALL.Click += new System.EventHandler(this.btnLtoRALL_Click);
            // 
            // btnRtoLALL
            // 
            this.btnRtoLALL.Location = new System.Drawing.Point(191, 287);
            this.btnRtoLALL.Name = "btnRtoLALL";
            this.btnRtoLALL.Size = new System.Drawing.Size(59, 23);
            this.btnRtoLALL.TabIndex = 3;
            this.btnRtoLALL.Text = "<<";
            this.btnRtoLALL.UseVisualStyleBackColor = true;
            this.btnRtoLALL.Click += new System.EventHandler(this.btnRtoLALL_Click);
            // 
            // DatamoveForm
            // 
            this.AcceptButton = this.btnMove;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(457, 630);
            this.Controls.Add(this.btnRtoLALL);
            this.Controls.Add(this.btnLtoRALL);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lvResult);
            this.Controls.Add(this.btnRtoL);
            this.Controls.Add(this.btnLtoR);
            this.Controls.Add(this.lvDestination);
            this.Controls.Add(this.lvSource);
            this.Controls.Add(this.btnMove);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatamoveForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "数据迁移";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private System.Windows.Forms.Button btnMove;
        private System.Windows.Forms.ListView lvSource;
        private System.Windows.Forms.ListView lvDestination;
        private System.Windows.Forms.Button btnLtoR;
        private System.Windows.Forms.Button btnRtoL;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ListView lvResult;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;
        private System.Windows.Forms.ColumnHeader columnHeader5;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnLtoRALL;
        private System.Windows.Forms.Button btnRtoLALL;


    }
}
