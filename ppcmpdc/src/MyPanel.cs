/*
 * Replaces Visible so that each set raises Activated on true and Deactivated on false, even when
 * the value does not change. Only sets made through a MyPanel-typed reference go through this
 * property.
 */
using System;
using System.Windows.Forms;
using GradientFill;

namespace ppcmpdc
{
	public class MyPanel : Panel
	{
		public delegate void MyPanelEventHandler(object source, EventArgs e);
		public event MyPanelEventHandler Activated;
		public event MyPanelEventHandler Deactivated;

		public MyPanel()
		{

		}
		
		public new bool Visible
		{
			set
			{
				base.Visible = value;
				if (value)
				{
					if (Activated != null)
					{
						Activated(this, new EventArgs());
					}
				}
				else
				{
					if (Deactivated != null)
					{
						Deactivated(this, new EventArgs());
					}
				}
			}
			get
			{
				return base.Visible;
			}
		}
	}
}
