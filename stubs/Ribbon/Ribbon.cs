// Stands in for the outside Ribbon control (System.Windows.Forms.Ribbon) that the program's
// windows build their command bars from. It draws the tab headers and the selected tab's panel
// captions, and shows each panel's buttons as real WinForms buttons: text, image and enabled
// state. A DropDown style button lists its DropDownItems in a menu; a click raises Click on the
// clicked RibbonButton.
namespace System.Windows.Forms
{
    using System.Collections.Generic;
    using System.Drawing;

    public class Ribbon : Control
    {
        private const int MediumRows = 3;
        private const int Gap = 2;
        private const TextFormatFlags Centered = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine;

        private readonly Dictionary<RibbonButton, Button> buttons = new Dictionary<RibbonButton, Button>();
        private readonly List<Rectangle> tabBounds = new List<Rectangle>();
        private readonly List<KeyValuePair<RibbonPanel, Rectangle>> panelBounds = new List<KeyValuePair<RibbonPanel, Rectangle>>();
        private readonly ContextMenuStrip dropDown = new ContextMenuStrip();
        private int selectedTab;
        private int laidOutHeight;

        public Ribbon()
        {
            this.Tabs = new RibbonTabCollection(this);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            this.Dock = DockStyle.Top;
            this.Height = 120;
        }

        public RibbonTabCollection Tabs { get; }

        public RibbonOrbDropDown OrbDropDown { get; } = new RibbonOrbDropDown();

        /// <summary>
        /// OrbStyle, OrbVisible, BorderMode, ThemeColor and CaptionBarVisible are only stored and
        /// never read in this stub, and nothing here opens OrbDropDown, so no orb, caption bar or
        /// theme colors are ever drawn; the real Ribbon draws the orb and caption bar and takes its
        /// colors from these settings.
        /// </summary>
        public RibbonOrbStyle OrbStyle { get; set; }

        public bool OrbVisible { get; set; }

        public RibbonWindowMode BorderMode { get; set; }

        public RibbonTheme ThemeColor { get; set; }

        public bool CaptionBarVisible { get; set; }

        /// <summary>
        /// Shows only the tab headers, without the selected tab's panels.
        /// </summary>
        public bool Minimized { get; set; }

        public Font RibbonTabFont { get; set; } = Control.DefaultFont;

        public Padding TabsMargin { get; set; }

        public int TabSpacing { get; set; }

        internal void Relayout()
        {
            if (this.IsHandleCreated)
            {
                this.LayoutItems();
            }
        }

        internal void UpdateEnabled(RibbonButton item)
        {
            if (this.buttons.TryGetValue(item, out var button))
            {
                button.Enabled = item.Enabled;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            this.LayoutItems();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (this.Height != this.laidOutHeight)
            {
                this.Relayout();
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int index = this.tabBounds.FindIndex(bounds => bounds.Contains(e.Location));
            if (index >= 0 && index != this.selectedTab)
            {
                this.selectedTab = index;
                this.LayoutItems();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var graphics = e.Graphics;
            int panelTop = this.tabBounds.Count > 0 ? this.tabBounds[0].Bottom : this.TabsMargin.Top;
            if (!this.Minimized)
            {
                graphics.FillRectangle(SystemBrushes.ControlLightLight, 0, panelTop, this.Width, this.Height - panelTop);
            }

            graphics.DrawLine(SystemPens.ControlDark, 0, panelTop, this.Width, panelTop);
            for (int i = 0; i < this.tabBounds.Count; i++)
            {
                var bounds = this.tabBounds[i];
                if (i == this.selectedTab)
                {
                    graphics.FillRectangle(SystemBrushes.ControlLightLight, bounds.X, bounds.Y, bounds.Width, bounds.Height + 1);
                    graphics.DrawLines(SystemPens.ControlDark, new[] { new Point(bounds.Left, bounds.Bottom), bounds.Location, new Point(bounds.Right, bounds.Top), new Point(bounds.Right, bounds.Bottom) });
                }

                TextRenderer.DrawText(graphics, this.Tabs[i].Text ?? string.Empty, this.RibbonTabFont, bounds, this.ForeColor, Centered);
            }

            foreach (var pair in this.panelBounds)
            {
                var bounds = pair.Value;
                var caption = new Rectangle(bounds.X, bounds.Bottom - this.Font.Height - 2, bounds.Width, this.Font.Height + 2);
                TextRenderer.DrawText(graphics, pair.Key.Text ?? string.Empty, this.Font, caption, SystemColors.GrayText, Centered);
                graphics.DrawLine(SystemPens.ControlDark, bounds.Right + Gap, bounds.Top + 2, bounds.Right + Gap, bounds.Bottom - 2);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.dropDown.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Measures the tab headers and places a button for each item of the selected tab's panels:
        /// large items side by side (image above text), medium ones up to three in a column.
        /// </summary>
        private void LayoutItems()
        {
            this.SuspendLayout();
            foreach (var button in this.buttons.Values)
            {
                button.Dispose();
            }

            this.buttons.Clear();
            this.tabBounds.Clear();
            this.panelBounds.Clear();
            this.laidOutHeight = this.Height;

            int x = this.TabsMargin.Left;
            int tabHeight = this.RibbonTabFont.Height + 6;
            foreach (var tab in this.Tabs)
            {
                int width = TextRenderer.MeasureText(tab.Text ?? string.Empty, this.RibbonTabFont).Width + 16;
                this.tabBounds.Add(new Rectangle(x, this.TabsMargin.Top, width, tabHeight));
                x += width + this.TabSpacing;
            }

            if (!this.Minimized && this.selectedTab < this.Tabs.Count)
            {
                int top = this.TabsMargin.Top + tabHeight + 3;
                int height = this.Height - top - this.Font.Height - 6;
                x = this.TabsMargin.Left;
                foreach (var panel in this.Tabs[this.selectedTab].Panels)
                {
                    int left = x;
                    int row = 0;
                    int columnWidth = 0;
                    foreach (var item in panel.Items)
                    {
                        bool medium = item.MaxSizeMode == RibbonElementSizeMode.Medium;
                        if (columnWidth > 0 && (!medium || row == MediumRows))
                        {
                            x += columnWidth + Gap;
                            columnWidth = 0;
                            row = 0;
                        }

                        var button = this.AddButton(item, medium);
                        if (medium)
                        {
                            button.SetBounds(x, top + (row * height / MediumRows), button.Width, height / MediumRows);
                            columnWidth = Math.Max(columnWidth, button.Width);
                            row++;
                        }
                        else
                        {
                            button.SetBounds(x, top, button.Width, height);
                            x += button.Width + Gap;
                        }
                    }

                    x += columnWidth;
                    int panelWidth = Math.Max(x - left, TextRenderer.MeasureText(panel.Text ?? string.Empty, this.Font).Width + 8);
                    this.panelBounds.Add(new KeyValuePair<RibbonPanel, Rectangle>(panel, new Rectangle(left, top, panelWidth, this.Height - top - 2)));
                    x = left + panelWidth + (3 * Gap) + 1;
                }
            }

            this.ResumeLayout();
            this.Invalidate();
        }

        private Button AddButton(RibbonButton item, bool medium)
        {
            var image = Fit(medium ? item.SmallImage ?? item.Image : item.LargeImage ?? item.Image, medium ? 16 : 32);
            var text = item.Style == RibbonButtonStyle.DropDown ? item.Text + " \u25BC" : item.Text;
            var button = new Button
            {
                Text = text,
                Image = image,
                Enabled = item.Enabled,
                FlatStyle = FlatStyle.Flat,
                BackColor = SystemColors.ControlLightLight,
                TextImageRelation = medium ? TextImageRelation.ImageBeforeText : TextImageRelation.ImageAboveText,
                ImageAlign = medium ? ContentAlignment.MiddleLeft : ContentAlignment.TopCenter,
                TextAlign = medium ? ContentAlignment.MiddleLeft : ContentAlignment.BottomCenter,
            };
            button.FlatAppearance.BorderSize = 0;
            int textWidth = TextRenderer.MeasureText(text ?? string.Empty, this.Font).Width + 12;
            button.Width = medium
                ? textWidth + (image?.Width ?? 0) + 4
                : Math.Max(Math.Max(textWidth, (image?.Width ?? 0) + 12), Math.Max(item.MinimumSize.Width, 40));
            button.Click += (sender, e) =>
            {
                if (item.Style == RibbonButtonStyle.DropDown)
                {
                    this.ShowDropDown(item, button);
                }
                else
                {
                    item.PerformClick();
                }
            };
            this.buttons[item] = button;
            this.Controls.Add(button);
            return button;
        }

        private void ShowDropDown(RibbonButton item, Button button)
        {
            this.dropDown.Items.Clear();
            foreach (var child in item.DropDownItems)
            {
                var menuItem = new ToolStripMenuItem(child.Text, Fit(child.SmallImage ?? child.Image, 16)) { Enabled = child.Enabled };
                menuItem.Click += (sender, e) => child.PerformClick();
                this.dropDown.Items.Add(menuItem);
            }

            this.dropDown.Show(button, new Point(0, button.Height));
        }

        /// <summary>
        /// Scales an image down to the given height so that large resource images keep the layout.
        /// </summary>
        private static Image Fit(Image image, int size)
        {
            return image == null || image.Height <= size ? image : new Bitmap(image, Math.Max(1, size * image.Width / image.Height), size);
        }
    }
}
