// Stand-in for the KList list control, which can't be had from any registry: a list of rows of
// ItemHeight, each drawn by its item, that a tap selects, a second tap activates and a drag
// scrolls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace KList
{
    public class KListControl : Control
    {
        public delegate void OnSelectedItemChanged(object sender, KListSelectedItemChangedEventArgs e);
        public delegate void OnSelectedItemClicked(object sender, KListSelectedItemClickedEventArgs e);
        public event OnSelectedItemChanged SelectedItemChanged;
        public event OnSelectedItemClicked SelectedItemClicked;

        private List<IKListItem> items = new List<IKListItem>();
        private int selectedIndex = -1;
        // scroll position in pixels
        private int offset = 0;
        private bool updating = false;
        // where the pointer went down (-1 when it is up), and whether it has dragged since
        private int pressY = -1, pressOffset = 0;
        private bool dragged = false;

        public Color SelectedBackColor { get; set; }
        public Color SelectedForeColor { get; set; }
        public Color PointerColor { get; set; }
        public Color GradientBgColorTop { get; set; }
        public Color GradientBgColorBottom { get; set; }
        public bool UseGradientBg { get; set; }
        public int ItemHeight { get; set; }

        public KListControl()
        {
            ItemHeight = 40;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        public int Count
        {
            get { return items.Count; }
        }

        public IKListItem this[int index]
        {
            get { return items[index]; }
        }

        /// <summary>
        /// -1 when nothing is selected.
        /// </summary>
        public int SelectedIndex
        {
            get { return selectedIndex; }
        }

        public IKListItem SelectedItem
        {
            get { return selectedIndex > -1 ? items[selectedIndex] : null; }
        }

        /// <summary>
        /// Nothing repaints until EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
            updating = true;
        }

        public void EndUpdate()
        {
            updating = false;
            Invalidate();
        }

        public void Clear()
        {
            items.Clear();
            selectedIndex = -1;
            offset = 0;
            repaint();
        }

        public void AddItem(string text, object value)
        {
            AddItem(new KListItem(text, value));
        }

        public void AddItem(IKListItem item)
        {
            item.Parent = this;
            items.Add(item);
            raiseChanged(KListSelectedItemChangedEventArgs.StateChangeEvent.ADD_ITEM);
            repaint();
        }

        /// <summary>
        /// Selects row index, as a tap does, and scrolls it into view. An index past the list is
        /// ignored.
        /// </summary>
        public void SelectItem(int index)
        {
            if (index < 0 || index >= items.Count)
            {
                return;
            }
            select(index);
            scrollTo(Math.Max(Math.Min(offset, index * ItemHeight), (index + 1) * ItemHeight - ClientSize.Height));
        }

        /// <summary>
        /// Leave goes out while the old row is still selected, then FOCUS (Enter) for the new one.
        /// </summary>
        private void select(int index)
        {
            if (selectedIndex > -1)
            {
                items[selectedIndex].Selected = false;
                raiseChanged(KListSelectedItemChangedEventArgs.StateChangeEvent.Leave);
            }
            selectedIndex = index;
            items[index].Selected = true;
            raiseChanged(KListSelectedItemChangedEventArgs.StateChangeEvent.FOCUS);
            repaint();
        }

        private void raiseChanged(KListSelectedItemChangedEventArgs.StateChangeEvent stateChange)
        {
            if (SelectedItemChanged != null)
            {
                SelectedItemChanged(this, new KListSelectedItemChangedEventArgs(stateChange));
            }
        }

        private void scrollTo(int position)
        {
            offset = Math.Max(0, Math.Min(position, items.Count * ItemHeight - ClientSize.Height));
            repaint();
        }

        private void repaint()
        {
            if (!updating)
            {
                Invalidate();
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressY = e.Y;
            pressOffset = offset;
            dragged = false;
            base.OnMouseDown(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // A move of more than a few pixels while pressed is a drag, not a tap.
            if (pressY > -1 && (dragged || Math.Abs(e.Y - pressY) > 4))
            {
                dragged = true;
                scrollTo(pressOffset - (e.Y - pressY));
            }
            base.OnMouseMove(e);
        }

        /// <summary>
        /// A tap on a row selects it; a tap on the row already selected activates it.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            int index = (e.Y + offset) / ItemHeight;
            if (pressY > -1 && !dragged && e.Y >= 0 && index < items.Count)
            {
                if (index == selectedIndex)
                {
                    if (SelectedItemClicked != null)
                    {
                        SelectedItemClicked(this, new KListSelectedItemClickedEventArgs());
                    }
                }
                else
                {
                    select(index);
                }
            }
            pressY = -1;
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (UseGradientBg && ClientSize.Height > 0 && ClientSize.Width > 0)
            {
                using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, GradientBgColorTop, GradientBgColorBottom, LinearGradientMode.Vertical))
                {
                    e.Graphics.FillRectangle(brush, ClientRectangle);
                }
            }
            else
            {
                e.Graphics.Clear(BackColor);
            }
            for (int i = 0; i < items.Count; i++)
            {
                int y = i * ItemHeight - offset;
                if (y + ItemHeight > 0 && y < ClientSize.Height)
                {
                    items[i].Render(e.Graphics, new Rectangle(0, y, ClientSize.Width, ItemHeight));
                }
            }
            base.OnPaint(e);
        }
    }
}
