// Stands in for the tabs, panels, buttons and their collections of the outside Ribbon control.
// Every change that alters what the ribbon shows makes the owning Ribbon lay itself out again.
namespace System.Windows.Forms
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Drawing;

    /// <summary>
    /// What tabs, panels and buttons share: a name, a text and the element (or Ribbon) holding it.
    /// </summary>
    public abstract class RibbonElement
    {
        private string text;

        public string Name { get; set; }

        public string Text
        {
            get => this.text;
            set
            {
                this.text = value;
                this.Changed();
            }
        }

        internal object Parent { get; set; }

        internal Ribbon Owner => OwnerOf(this.Parent);

        internal static Ribbon OwnerOf(object parent) => parent as Ribbon ?? (parent as RibbonElement)?.Owner;

        protected void Changed() => this.Owner?.Relayout();
    }

    public class RibbonCollection<T> : Collection<T> where T : RibbonElement
    {
        private readonly object owner;

        internal RibbonCollection(object owner)
        {
            this.owner = owner;
        }

        public void AddRange(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                this.Add(item);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            item.Parent = this.owner;
            base.InsertItem(index, item);
            RibbonElement.OwnerOf(this.owner)?.Relayout();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            RibbonElement.OwnerOf(this.owner)?.Relayout();
        }

        protected override void ClearItems()
        {
            foreach (var item in this)
            {
                item.Parent = null;
            }

            base.ClearItems();
            RibbonElement.OwnerOf(this.owner)?.Relayout();
        }
    }

    public sealed class RibbonTabCollection : RibbonCollection<RibbonTab>
    {
        internal RibbonTabCollection(Ribbon owner) : base(owner)
        {
        }
    }

    public sealed class RibbonPanelCollection : RibbonCollection<RibbonPanel>
    {
        internal RibbonPanelCollection(RibbonTab owner) : base(owner)
        {
        }
    }

    public sealed class RibbonItemCollection : RibbonCollection<RibbonButton>
    {
        internal RibbonItemCollection(RibbonElement owner) : base(owner)
        {
        }
    }

    public class RibbonTab : RibbonElement
    {
        public RibbonTab()
        {
            this.Panels = new RibbonPanelCollection(this);
        }

        public RibbonPanelCollection Panels { get; }
    }

    public class RibbonPanel : RibbonElement
    {
        public RibbonPanel()
        {
            this.Items = new RibbonItemCollection(this);
        }

        public RibbonItemCollection Items { get; }

        /// <summary>
        /// In this stub the two flags are only stored, and the panel has no ButtonMoreClick event;
        /// in the Ribbon control, a panel shows a "more" button that raises that event.
        /// </summary>
        public bool ButtonMoreEnabled { get; set; }

        public bool ButtonMoreVisible { get; set; }
    }

    public class RibbonButton : RibbonElement
    {
        private bool enabled = true;
        private Image image;
        private Image largeImage;
        private Image smallImage;

        public RibbonButton()
        {
            this.DropDownItems = new RibbonItemCollection(this);
        }

        public event EventHandler Click;

        /// <summary>
        /// The items a DropDown style button lists when it is clicked.
        /// </summary>
        public RibbonItemCollection DropDownItems { get; }

        public RibbonButtonStyle Style { get; set; }

        public RibbonElementSizeMode MaxSizeMode { get; set; }

        public Size MinimumSize { get; set; }

        public RibbonArrowDirection DropDownArrowDirection { get; set; }

        public bool DrawDropDownIconsBar { get; set; }

        public string AltKey { get; set; }

        public bool Enabled
        {
            get => this.enabled;
            set
            {
                this.enabled = value;
                this.Owner?.UpdateEnabled(this);
            }
        }

        public Image Image
        {
            get => this.image;
            set
            {
                this.image = value;
                this.Changed();
            }
        }

        public Image LargeImage
        {
            get => this.largeImage;
            set
            {
                this.largeImage = value;
                this.Changed();
            }
        }

        public Image SmallImage
        {
            get => this.smallImage;
            set
            {
                this.smallImage = value;
                this.Changed();
            }
        }

        /// <summary>
        /// Clicks the button as a user would: raises Click only while the button is enabled.
        /// </summary>
        public void PerformClick()
        {
            if (this.Enabled)
            {
                this.Click?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The orb's menu; the forms hide the orb and only set its designer values.
    /// </summary>
    public class RibbonOrbDropDown
    {
        public string Name { get; set; }

        public Point Location { get; set; }

        public Size Size { get; set; }

        public int TabIndex { get; set; }

        public int BorderRoundness { get; set; }
    }
}
