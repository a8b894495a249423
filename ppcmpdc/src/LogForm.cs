/*
 * A form with one multiline text box that shows the text of Log; the box starts empty and is
 * filled only through the refresh menu item.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using zmpclientlib;

namespace ppcmpdc
{
	public class LogForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.TextBox textBox1;
		private System.Windows.Forms.MenuItem menuItem1;
		
		public LogForm()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Appends a separator line to the log before copying it, so each refresh leaves a mark
		/// between the entries already seen and later ones.
		/// </summary>
		private void menuItem1_Click(object sender, EventArgs e)
		{
	        Log.appendln("--------------------");
	        textBox1.Text = Log.text;
	    }
	    
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		
		void InitializeComponent()
		{
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.textBox1 = new System.Windows.Forms.TextBox();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.Add(this.menuItem1);
			// 
			// textBox1
			// 
			this.textBox1.AcceptsReturn = true;
			this.textBox1.AcceptsTab = true;
			this.textBox1.Location = new System.Drawing.Point(3, 3);
			this.textBox1.MaxLength = 65536;
			this.textBox1.Multiline = true;
			this.textBox1.Name = "textBox1";
			this.textBox1.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox1.Size = new System.Drawing.Size(234, 262);
			this.textBox1.TabIndex = 0;
			this.textBox1.WordWrap = false;
			// 
			// menuItem1
			// 
			this.menuItem1.Text = "refresh";
			this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
			// 
			// LogForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.AutoScroll = true;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.textBox1);
			this.Menu = this.mainMenu1;
			this.Name = "LogForm";
			this.Text = "LogForm";
			this.ResumeLayout(false);
		}
	}
}
