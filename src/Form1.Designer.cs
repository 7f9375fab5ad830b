namespace RZYoutubeService
{
    partial class Form1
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timerAppStart = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // timerAppStart
            // 
            this.timerAppStart.Enabled = true;
            this.timerAppStart.Interval = 1000;
            this.timerAppStart.Tick += new System.EventHandler(this.timerAppStart_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "Form1";
            this.Text = "Form1";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Timer timerAppStart;
    }
}
