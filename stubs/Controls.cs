// Stand-ins for the host's control set (ZM and Flex controls, RoundForm, MDIClientForm,
// DisplayMessage, DataGridFlatTextBoxColumn): thin subclasses of the Windows Forms controls
// that keep the properties the plug-in sets.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CyreZo
{
    public class ZMLabel : Label { }
    public class ZMTextBox : TextBox { }
    public class ZMCheckBox : CheckBox { }
    public class ZMPanel : Panel { }
    public class ZMSplitter : Splitter { }

    /// <summary>
    /// A DataGrid that binds the columns added to a table style after the style was added, as the
    /// grid of Windows does (Mono's binds them only when the style itself is added), and that forgets
    /// its selected rows when its data source changes, as that grid does (Mono's keeps them, and its
    /// next mouse-down or arrow key indexes them in the new, maybe shorter, list of rows). With no
    /// data source it does nothing on entering, leaving and its dialog keys, as that grid does (Mono's
    /// still edits, moves or ends the edit of rows that don't exist), and paints its whole client area
    /// as background, as that grid does (Mono's leaves the band of its default column headers unpainted,
    /// so the rows drawn there before stay).
    /// </summary>
    public class ZMDataGrid : DataGrid
    {
        private bool rebinding;

        public new object DataSource
        {
            get { return base.DataSource; }
            set
            {
                ResetSelection();
                base.DataSource = value;
            }
        }

        public ZMDataGrid()
        {
            TableStyles.CollectionChanged += delegate (object sender, CollectionChangeEventArgs e)
            {
                DataGridTableStyle style = (DataGridTableStyle)e.Element;
                if (e.Action == CollectionChangeAction.Add && !rebinding)
                    style.GridColumnStyles.CollectionChanged += delegate { Rebind(style); };
            };
        }

        protected override void OnEnter(EventArgs e)
        {
            if (ListManager != null)
                base.OnEnter(e);
        }

        protected override void OnLeave(EventArgs e)
        {
            if (ListManager != null)
                base.OnLeave(e);
        }

        protected override bool ProcessDialogKey(Keys keyData)
        {
            return ListManager != null && base.ProcessDialogKey(keyData);
        }

        protected override void OnPaint(PaintEventArgs pe)
        {
            if (ListManager == null)
                pe.Graphics.Clear(BackgroundColor);
            base.OnPaint(pe);
        }

        private void Rebind(DataGridTableStyle style)
        {
            if (rebinding || style.GridColumnStyles.Count == 0 || !TableStyles.Contains(style))
                return;
            rebinding = true;
            TableStyles.Remove(style);
            TableStyles.Add(style);
            rebinding = false;
        }
    }

    /// <summary>A dialog of the host's.</summary>
    public class RoundForm : Form { }

    public enum MDIClientFormShape { Round }
    public enum MDIClientCaptionProperty { SimpleCaption }

    /// <summary>A window the host shows inside its main window.</summary>
    public class MDIClientForm : Form
    {
        public MDIClientFormShape MdiClientFormShape;
        public MDIClientCaptionProperty MdiCaptionProperty;
        public Color ClientRegionColor, CaptionBackgroundColor, CaptionTextColor;
        public Font ClientCaptionFont;

        public string CaptionText
        {
            get { return Text; }
            set { Text = value; }
        }
    }

    /// <summary>A button whose Caption is the text it shows.</summary>
    public class ImgButton : Button
    {
        private Image imageOff;

        public ImgButton() { }

        public ImgButton(string caption, Image imageOff, Image imageOn)
        {
            Caption = caption;
            ImageOff = imageOff;
            ImageOn = imageOn;
        }

        public event EventHandler Load;
        public Image ImageOn;
        public bool ShowFocusRect;

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public bool CaptionAtBottom
        {
            get { return TextImageRelation == TextImageRelation.ImageAboveText; }
            set { TextImageRelation = value ? TextImageRelation.ImageAboveText : TextImageRelation.Overlay; }
        }

        public Image ImageOff
        {
            get { return imageOff; }
            set { imageOff = Image = value; }
        }

        protected override bool ShowFocusCues
        {
            get { return ShowFocusRect; }
        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
            if (Load != null)
                Load(this, EventArgs.Empty);
        }
    }

    public enum CaptionDirection { Left }

    public class FlexButton : Button
    {
        public Color ActiveBorderColor;
        public CaptionDirection Direction;
        public new int Margin;

        public string Caption
        {
            get { return Text; }
            set { Text = value; }
        }

        public Image CaptionImage
        {
            get { return Image; }
            set { Image = value; }
        }
    }

    public enum FlexPanelShape { Square, Round }

    public class FlexPanel : Panel
    {
        public Color BorderColor;
        public FlexPanelShape PanelShape;

        public Image DrawImage
        {
            get { return BackgroundImage; }
            set { BackgroundImage = value; }
        }
    }

    public enum FlexListBoxSelMode { Text }

    public class FlexListItem
    {
        public readonly string Text, ItemValue;
        public readonly Image Image;

        public FlexListItem(string text, string value, Image image)
        {
            Text = text;
            ItemValue = value;
            Image = image;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>A combo box of FlexListItems, drawn by itself.</summary>
    public class FlexComboBox : ComboBox
    {
        public Color BackGroundColorDropDown, BackGroundColorDropDownTwo, BorderColor, DefaultBGColor, DefaultSelColor, ForeSelColor, IndicatorColor;
        public Image CaptionImage;
        public int HorizontalItemMargin, VerticalItemMargin, ImageWidth;
        public FlexListBoxSelMode ItemSelectionMode;

        protected override void OnMeasureItem(MeasureItemEventArgs e)
        {
            e.ItemHeight = Font.Height + 2;
            base.OnMeasureItem(e);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
                using (Brush brush = new SolidBrush(e.ForeColor))
                    e.Graphics.DrawString(Items[e.Index].ToString(), Font, brush, e.Bounds);
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }
    }

    public class DataGridFlatTextBoxEventArgs : EventArgs
    {
        public readonly int Row;
        /// <summary>The font the cell is painted with; null keeps the grid's.</summary>
        public Font CellFont;

        public DataGridFlatTextBoxEventArgs(int row)
        {
            Row = row;
        }
    }

    public delegate void FormatCellDelegate(object sender, DataGridFlatTextBoxEventArgs e);

    /// <summary>A grid column that asks, for each cell it paints, which font to paint it with.</summary>
    public class DataGridFlatTextBoxColumn : DataGridTextBoxColumn
    {
        public event FormatCellDelegate FormatCellEvent;

        public DataGridFlatTextBoxColumn(int index, string mappingName, string header, int width, Color backColor)
        {
            MappingName = mappingName;
            HeaderText = header;
            Width = width;
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            if (DataGridTableStyle.DataGrid.DataSource == null)
                return;     // Mono's grid still paints the old rows after its data is taken away; Windows' does not
            DataGridFlatTextBoxEventArgs e = new DataGridFlatTextBoxEventArgs(rowNum);
            if (FormatCellEvent != null)
                FormatCellEvent(this, e);
            if (e.CellFont == null)
            {
                base.Paint(g, bounds, source, rowNum, backBrush, foreBrush, alignToRight);
                return;
            }
            g.FillRectangle(backBrush, bounds);
            object value = GetColumnValueAtRow(source, rowNum);
            g.DrawString(value == null || value is DBNull ? NullText : value.ToString(), e.CellFont, foreBrush, bounds);
        }
    }

    /// <summary>The host's message box. A test may answer it through Answer instead of a user.</summary>
    public static class DisplayMessage
    {
        public static Func<string, MessageBoxButtons, DialogResult> Answer;

        public static DialogResult Show(string text, string caption, Form owner, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            if (Answer != null)
                return Answer(text, buttons);
            return MessageBox.Show(owner, text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, Form owner, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(text, "CyreZo", owner, buttons, icon);
        }

        public static DialogResult Show(string text, Form owner)
        {
            return Show(text, owner, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}

namespace MelsatiaGUILib
{
    public class ZMTreeView : System.Windows.Forms.TreeView { }
}
