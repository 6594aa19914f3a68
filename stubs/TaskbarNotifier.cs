/*
 * Stand-in for the outside TaskbarNotifier popup control, which no package registry serves.
 * Only the members that ed2sender/ed2service.cs calls: a borderless topmost form in the
 * corner of the screen that draws the background and close bitmaps, the title and the content,
 * raises TitleClick, ContentClick and CloseClick on a click in their areas, and hides itself once
 * timeToShow + timeToStay milliseconds have passed.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ed2sender
{
    public class TaskbarNotifier : Form
    {
        public Rectangle TitleRectangle, ContentRectangle;
        public bool CloseClickable = true, TitleClickable, ContentClickable = true;
        public bool EnableSelectionRectangle, KeepVisibleOnMousOver, ReShowOnMouseOver;
        public event EventHandler TitleClick, ContentClick, CloseClick;

        Bitmap background, closeBitmap;
        Point closeLocation;
        string titleText = "", contentText = "";
        readonly Timer hideTimer = new Timer();

        public TaskbarNotifier()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            TopMost = true;
            Size = new Size(320, 110);
            hideTimer.Tick += delegate { hideTimer.Stop(); Hide(); };
            // The handle is made now, on the creating thread, so that InvokeRequired tells the
            // exchange thread to marshal Show back here.
            CreateHandle();
        }

        public void SetBackgroundBitmap(Image image, Color transparencyColor)
        {
            background = new Bitmap(image);
            background.MakeTransparent(transparencyColor);
            Size = background.Size;
        }

        public void SetCloseBitmap(Image image, Color transparencyColor, Point position)
        {
            closeBitmap = new Bitmap(image);
            closeBitmap.MakeTransparent(transparencyColor);
            closeLocation = position;
        }

        public void Show(string strTitle, string strContent, int nTimeToShow, int nTimeToStay, int nTimeToHide)
        {
            titleText = strTitle;
            contentText = strContent;
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width, area.Bottom - Height);
            Show();
            Invalidate();
            hideTimer.Interval = Math.Max(1, nTimeToShow + nTimeToStay);
            hideTimer.Start();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (background != null)
                e.Graphics.DrawImage(background, 0, 0, background.Width, background.Height);
            if (closeBitmap != null)
                e.Graphics.DrawImage(closeBitmap, closeLocation);
            e.Graphics.DrawString(titleText, Font, Brushes.Black, TitleRectangle);
            e.Graphics.DrawString(contentText, Font, Brushes.Blue, ContentRectangle);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            Rectangle closeArea = new Rectangle(closeLocation, closeBitmap == null ? Size.Empty : closeBitmap.Size);
            if (CloseClickable && closeArea.Contains(e.Location))
            {
                Hide();
                if (CloseClick != null) CloseClick(this, EventArgs.Empty);
            }
            else if (TitleClickable && TitleRectangle.Contains(e.Location))
            {
                if (TitleClick != null) TitleClick(this, EventArgs.Empty);
            }
            else if (ContentClickable && ContentRectangle.Contains(e.Location))
            {
                if (ContentClick != null) ContentClick(this, EventArgs.Empty);
            }
        }
    }
}
