// Stand-in for the KList list control, which can't be had from any registry: the item interface,
// the plain text item that AddItem(text, value) makes, and the event arguments.
using System;
using System.Drawing;

namespace KList
{
    public interface IKListItem
    {
        KListControl Parent { get; set; }
        bool Selected { get; set; }
        string Text { get; set; }
        object Value { get; set; }
        void Render(Graphics g, Rectangle bounds);
    }

    /// <summary>
    /// Draws its Text in the control's colours: SelectedForeColor on SelectedBackColor when
    /// selected, else ForeColor over the list's background.
    /// </summary>
    public class KListItem : IKListItem
    {
        public KListControl Parent { get; set; }
        public bool Selected { get; set; }
        public string Text { get; set; }
        public object Value { get; set; }

        public KListItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public void Render(Graphics g, Rectangle bounds)
        {
            if (Selected)
            {
                using (SolidBrush bg = new SolidBrush(Parent.SelectedBackColor))
                {
                    g.FillRectangle(bg, bounds);
                }
            }
            using (SolidBrush fg = new SolidBrush(Selected ? Parent.SelectedForeColor : Parent.ForeColor))
            using (StringFormat sf = new StringFormat())
            {
                sf.LineAlignment = StringAlignment.Center;
                g.DrawString(Text, Parent.Font, fg, new Rectangle(bounds.X + 3, bounds.Y, bounds.Width - 3, bounds.Height), sf);
            }
        }
    }

    public class KListSelectedItemChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Enter is a second name of FOCUS: the row that gained the selection. Leave is the row
        /// that lost it.
        /// </summary>
        public enum StateChangeEvent { ADD_ITEM, FOCUS, Leave, Enter = FOCUS }

        public StateChangeEvent StateChange { get; private set; }

        public KListSelectedItemChangedEventArgs(StateChangeEvent stateChange)
        {
            StateChange = stateChange;
        }
    }

    public class KListSelectedItemClickedEventArgs : EventArgs
    {
    }
}
