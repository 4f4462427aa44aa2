// Stand-in for FarsiLibrary.Win's FATabStrip and FATabStripItem (a third-party WinForms tab
// strip that no registry here serves): the members OutlookView uses. The strip draws one
// header per item and shows the selected item below the headers.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FarsiLibrary.Win
{
    /// <summary>
    /// A strip of tabs; its Controls hold only its items.
    /// </summary>
    public class FATabStrip : ContainerControl, ISupportInitialize
    {
        private const int HEADER_WIDTH = 160;
        private FATabStripItem m_objSelectedItem;

        public FATabStrip()
        {
            Padding = new Padding(0, 24, 0, 0);
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public Color BackGroundColor
        {
            get { return BackColor; }
            set { BackColor = value; }
        }

        /// <summary>
        /// The shown item; setting it hides the others.
        /// </summary>
        public FATabStripItem SelectedItem
        {
            get { return m_objSelectedItem; }
            set
            {
                m_objSelectedItem = value;
                foreach (Control l_objItem in Controls)
                {
                    l_objItem.Visible = l_objItem == value;
                }
                if (value != null)
                {
                    value.BringToFront();
                }
                Invalidate();
            }
        }

        public void AddTab(FATabStripItem p_objItem, bool p_blAutoSelect)
        {
            Controls.Add(p_objItem);
            if (p_blAutoSelect || m_objSelectedItem == null)
            {
                SelectedItem = p_objItem;
            }
            else
            {
                p_objItem.Visible = false;
            }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(true);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            for (int l_intIndex = 0; l_intIndex < Controls.Count; l_intIndex++)
            {
                FATabStripItem l_objItem = (FATabStripItem)Controls[l_intIndex];
                Rectangle l_objHeader = new Rectangle(l_intIndex * HEADER_WIDTH, 0, HEADER_WIDTH - 2, Padding.Top - 1);
                e.Graphics.FillRectangle(l_objItem == m_objSelectedItem ? SystemBrushes.Window : SystemBrushes.Control, l_objHeader);
                e.Graphics.DrawRectangle(SystemPens.ControlDark, l_objHeader);
                int l_intTextLeft = l_objHeader.Left + 4;
                if (l_objItem.Image != null)
                {
                    e.Graphics.DrawImage(l_objItem.Image, l_intTextLeft, 4, 16, 16);
                    l_intTextLeft += 20;
                }
                TextRenderer.DrawText(e.Graphics, l_objItem.Title, Font,
                    new Rectangle(l_intTextLeft, 0, l_objHeader.Right - l_intTextLeft, l_objHeader.Height), ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int l_intIndex = e.X / HEADER_WIDTH;
            if (e.Y < Padding.Top && l_intIndex < Controls.Count)
            {
                SelectedItem = (FATabStripItem)Controls[l_intIndex];
            }
        }
    }

    /// <summary>
    /// One tab: a panel with a title and an image.
    /// </summary>
    public class FATabStripItem : Panel
    {
        public FATabStripItem()
        {
        }

        public FATabStripItem(string p_strCaption, Control p_objDisplayControl)
        {
            Title = p_strCaption;
            if (p_objDisplayControl != null)
            {
                Controls.Add(p_objDisplayControl);
            }
        }

        public string Title { get; set; }

        public Image Image { get; set; }
    }
}
