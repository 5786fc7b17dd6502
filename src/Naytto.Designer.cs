namespace AlgeTimyUsb.Timy2ExTime
{
    partial class Naytto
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Naytto));
            this.ExTimeyhteys = new System.Windows.Forms.Button();
            this.Lista = new System.Windows.Forms.ListBox();
            this.menu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tyhjaaListaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.kirjoitaLokiinToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lahetäValittuExTimelleToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.lähetäKaikkiUudelleenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.poistaValittuToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.asetaTimynAikaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.DisconnectExTime = new System.Windows.Forms.Button();
            this.txtIpAddress = new System.Windows.Forms.TextBox();
            this.chkHeartbeat = new System.Windows.Forms.CheckBox();
            this.btnStop = new System.Windows.Forms.Button();
            this.btnStart = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.Loki = new System.Windows.Forms.CheckBox();
            this.juokseva = new System.Windows.Forms.TextBox();
            this.menu.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // ExTimeyhteys
            // 
            this.ExTimeyhteys.Location = new System.Drawing.Point(17, 12);
            this.ExTimeyhteys.Name = "ExTimeyhteys";
            this.ExTimeyhteys.Size = new System.Drawing.Size(118, 26);
            this.ExTimeyhteys.TabIndex = 0;
            this.ExTimeyhteys.Text = "Connect to ExTime";
            this.ExTimeyhteys.Click += new System.EventHandler(this.Connect2ExTime);
            // 
            // Lista
            // 
            this.Lista.ContextMenuStrip = this.menu;
            this.Lista.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.Lista.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Lista.FormattingEnabled = true;
            this.Lista.ItemHeight = 14;
            this.Lista.Location = new System.Drawing.Point(6, 46);
            this.Lista.Name = "Lista";
            this.Lista.Size = new System.Drawing.Size(242, 242);
            this.Lista.TabIndex = 1;
            this.Lista.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.Lista_DrawItem);
            // 
            // menu
            // 
            this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tyhjaaListaToolStripMenuItem,
            this.kirjoitaLokiinToolStripMenuItem,
            this.lahetäValittuExTimelleToolStripMenuItem,
            this.lähetäKaikkiUudelleenToolStripMenuItem,
            this.poistaValittuToolStripMenuItem,
            this.asetaTimynAikaToolStripMenuItem});
            this.menu.Name = "menu";
            this.menu.Size = new System.Drawing.Size(199, 136);
            this.menu.Opening += new System.ComponentModel.CancelEventHandler(this.menu_Opening);
            // 
            // tyhjaaListaToolStripMenuItem
            // 
            this.tyhjaaListaToolStripMenuItem.Name = "tyhjaaListaToolStripMenuItem";
            this.tyhjaaListaToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.tyhjaaListaToolStripMenuItem.Text = "Tyhjää lista";
            this.tyhjaaListaToolStripMenuItem.Click += new System.EventHandler(this.Tyhjaa_Lista);
            // 
            // kirjoitaLokiinToolStripMenuItem
            // 
            this.kirjoitaLokiinToolStripMenuItem.Name = "kirjoitaLokiinToolStripMenuItem";
            this.kirjoitaLokiinToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.kirjoitaLokiinToolStripMenuItem.Text = "Kirjoita lokiin";
            this.kirjoitaLokiinToolStripMenuItem.Click += new System.EventHandler(this.Vie_lokiin);
            // 
            // lahetäValittuExTimelleToolStripMenuItem
            // 
            this.lahetäValittuExTimelleToolStripMenuItem.Name = "lahetäValittuExTimelleToolStripMenuItem";
            this.lahetäValittuExTimelleToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.lahetäValittuExTimelleToolStripMenuItem.Text = "Lähetä valittu ExTimelle";
            this.lahetäValittuExTimelleToolStripMenuItem.Click += new System.EventHandler(this.LahetaValittu);
            // 
            // lähetäKaikkiUudelleenToolStripMenuItem
            // 
            this.lähetäKaikkiUudelleenToolStripMenuItem.Name = "lähetäKaikkiUudelleenToolStripMenuItem";
            this.lähetäKaikkiUudelleenToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.lähetäKaikkiUudelleenToolStripMenuItem.Text = "Lähetä kaikki uudelleen";
            this.lähetäKaikkiUudelleenToolStripMenuItem.Click += new System.EventHandler(this.LahetaKaikki);
            // 
            // poistaValittuToolStripMenuItem
            // 
            this.poistaValittuToolStripMenuItem.Name = "poistaValittuToolStripMenuItem";
            this.poistaValittuToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.poistaValittuToolStripMenuItem.Text = "Poista valittu";
            this.poistaValittuToolStripMenuItem.Click += new System.EventHandler(this.PoistaValittu);
            // 
            // asetaTimynAikaToolStripMenuItem
            // 
            this.asetaTimynAikaToolStripMenuItem.BackColor = System.Drawing.Color.Yellow;
            this.asetaTimynAikaToolStripMenuItem.ForeColor = System.Drawing.Color.DodgerBlue;
            this.asetaTimynAikaToolStripMenuItem.Name = "asetaTimynAikaToolStripMenuItem";
            this.asetaTimynAikaToolStripMenuItem.Size = new System.Drawing.Size(198, 22);
            this.asetaTimynAikaToolStripMenuItem.Text = "Aseta Timyn aika";
            this.asetaTimynAikaToolStripMenuItem.ToolTipText = "PC:n aika siirtyy Timylle";
            this.asetaTimynAikaToolStripMenuItem.Click += new System.EventHandler(this.Aseta_Timy_aikaan);
            // 
            // DisconnectExTime
            // 
            this.DisconnectExTime.Enabled = false;
            this.DisconnectExTime.Location = new System.Drawing.Point(154, 12);
            this.DisconnectExTime.Name = "DisconnectExTime";
            this.DisconnectExTime.Size = new System.Drawing.Size(118, 26);
            this.DisconnectExTime.TabIndex = 1;
            this.DisconnectExTime.Text = "Disconnect";
            this.DisconnectExTime.Click += new System.EventHandler(this.DisConnect2ExTime);
            // 
            // txtIpAddress
            // 
            this.txtIpAddress.Location = new System.Drawing.Point(6, 294);
            this.txtIpAddress.Name = "txtIpAddress";
            this.txtIpAddress.Size = new System.Drawing.Size(97, 20);
            this.txtIpAddress.TabIndex = 11;
            // 
            // chkHeartbeat
            // 
            this.chkHeartbeat.AutoSize = true;
            this.chkHeartbeat.Location = new System.Drawing.Point(122, 23);
            this.chkHeartbeat.Name = "chkHeartbeat";
            this.chkHeartbeat.Size = new System.Drawing.Size(73, 17);
            this.chkHeartbeat.TabIndex = 7;
            this.chkHeartbeat.Text = "Heartbeat";
            this.chkHeartbeat.UseVisualStyleBackColor = true;
            // 
            // btnStop
            // 
            this.btnStop.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnStop.Location = new System.Drawing.Point(67, 19);
            this.btnStop.Name = "btnStop";
            this.btnStop.Size = new System.Drawing.Size(46, 23);
            this.btnStop.TabIndex = 4;
            this.btnStop.Text = "Stop";
            this.btnStop.UseVisualStyleBackColor = true;
            this.btnStop.Click += new System.EventHandler(this.btnStop_Click);
            // 
            // btnStart
            // 
            this.btnStart.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnStart.Location = new System.Drawing.Point(8, 19);
            this.btnStart.Name = "btnStart";
            this.btnStart.Size = new System.Drawing.Size(46, 23);
            this.btnStart.TabIndex = 3;
            this.btnStart.Text = "Start";
            this.btnStart.UseVisualStyleBackColor = true;
            this.btnStart.Click += new System.EventHandler(this.btnStart_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.Loki);
            this.groupBox1.Controls.Add(this.juokseva);
            this.groupBox1.Controls.Add(this.Lista);
            this.groupBox1.Controls.Add(this.btnStart);
            this.groupBox1.Controls.Add(this.btnStop);
            this.groupBox1.Controls.Add(this.txtIpAddress);
            this.groupBox1.Controls.Add(this.chkHeartbeat);
            this.groupBox1.Location = new System.Drawing.Point(11, 44);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(261, 323);
            this.groupBox1.TabIndex = 10;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Timy Connection";
            this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
            // 
            // Loki
            // 
            this.Loki.AutoSize = true;
            this.Loki.Location = new System.Drawing.Point(201, 23);
            this.Loki.Name = "Loki";
            this.Loki.Size = new System.Drawing.Size(44, 17);
            this.Loki.TabIndex = 13;
            this.Loki.Text = "Log";
            this.Loki.UseVisualStyleBackColor = true;
            // 
            // juokseva
            // 
            this.juokseva.Font = new System.Drawing.Font("Courier New", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.juokseva.ForeColor = System.Drawing.Color.Brown;
            this.juokseva.Location = new System.Drawing.Point(151, 294);
            this.juokseva.Name = "juokseva";
            this.juokseva.Size = new System.Drawing.Size(97, 21);
            this.juokseva.TabIndex = 12;
            // 
            // Naytto
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnStop;
            this.ClientSize = new System.Drawing.Size(284, 375);
            this.ContextMenuStrip = this.menu;
            this.Controls.Add(this.ExTimeyhteys);
            this.Controls.Add(this.DisconnectExTime);
            this.Controls.Add(this.groupBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = System.Windows.Forms.ImeMode.Off;
            this.MaximizeBox = false;
            this.Name = "Naytto";
            this.Text = "Timy2ExTime, v 11.1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Naytto_FormClosing);
            this.Load += new System.EventHandler(this.Naytto_Load);
            this.menu.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button ExTimeyhteys;
        private System.Windows.Forms.ListBox Lista;
        private System.Windows.Forms.Button DisconnectExTime;
        private System.Windows.Forms.TextBox txtIpAddress;
        private System.Windows.Forms.ContextMenuStrip menu;
        private System.Windows.Forms.ToolStripMenuItem tyhjaaListaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem kirjoitaLokiinToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lahetäValittuExTimelleToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lähetäKaikkiUudelleenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem poistaValittuToolStripMenuItem;
        private System.Windows.Forms.CheckBox chkHeartbeat;
        private System.Windows.Forms.Button btnStop;
        private System.Windows.Forms.Button btnStart;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.ToolStripMenuItem asetaTimynAikaToolStripMenuItem;
        private System.Windows.Forms.TextBox juokseva;
        private System.Windows.Forms.CheckBox Loki;
    }
}
