/*
 * Edits a dotted four-part address in four three-digit masked boxes, laid out in a four-column
 * table with dot labels drawn over the gaps between them. The IP property joins the boxes into a
 * dotted string and splits such a string back into them, and Text simply forwards to IP. Each
 * box's TextChanged handler replaces an out-of-range number with "0" and raises IPAddressChanged.
 * Pressing '.' in a box moves focus to the next box through a Tag chain that wraps from the fourth
 * box back to the first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace JALVIRIO.Controls
{
    [DefaultProperty("IP")]
    public class IPAddressControl : UserControl
    {
        public delegate void IPAddressChangedHandler(object sender, EventArgs e);

        #region designer support
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel tlpMain;
        private System.Windows.Forms.MaskedTextBox mtbO3;
        private System.Windows.Forms.MaskedTextBox mtbO2;
        private System.Windows.Forms.MaskedTextBox mtbO1;
        private System.Windows.Forms.MaskedTextBox mtbO4;

        #endregion #designer support
        private Color _borderColor = Color.LightBlue;

        #region Events

        [Browsable(true)]
        [Description("Fires when the IP address or Text of the control changes")]
        public event IPAddressChangedHandler IPAddressChanged;

        private void fireIPAddressChanged()
        {
            if (IPAddressChanged != null)
                IPAddressChanged(this, new EventArgs());
        }

        #endregion #Events

        #region Public properties

        /// <summary>
        /// The MIN and MAX bounds are shared by all four boxes and are checked only in
        /// OnTextChanged. MIN starts at 0 because that is the int default.
        /// </summary>
        [Browsable(true)]
        [DefaultValue(0)]
        [Category("Behavior")]
        [Description("The minimum value for this octet (usually use 0 for mask, 1 for address)")]
        public int OctetValueMIN { get; set; }

        [Browsable(true)]
        [DefaultValue(255)]
        [Category("Behavior")]
        [Description("The maximum value for this octet (usually use 255 for mask, 254 for address)")]
        public int OctetValueMAX { get; set; }

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue(typeof(Color), "LightBlue")]
        [Description("The color of the border")]
        public Color BorderColor
        {
            get
            {
                return _borderColor;
            }
            set
            {
                _borderColor = value;
                // Invalidate makes OnPaint redraw the border in the new color.
                Invalidate();
            }
        }

        [Browsable(true)]
        [Category("Appearance")]
        [DefaultValue("")]
        [Description("The IP Address this control will display")]
        public string IP
        {
            get
            {
                string result = null;
                try
                {
                    result = String.Format("{0}.{1}.{2}.{3}",
                            int.Parse(mtbO1.Text),
                            int.Parse(mtbO2.Text),
                            int.Parse(mtbO3.Text),
                            int.Parse(mtbO4.Text));
                }
                catch
                {
                    // If any box fails to parse, such as a blank box, each box's raw text is
                    // left-padded with spaces to three characters instead.
                    result = String.Format("{0}.{1}.{2}.{3}",
                        mtbO1.Text.PadLeft(3, ' '),
                        mtbO2.Text.PadLeft(3, ' '),
                        mtbO3.Text.PadLeft(3, ' '),
                        mtbO4.Text.PadLeft(3, ' '));
                }
                return result;
            }
            set
            {
                // A null, empty or whitespace value keeps these blanks, which clears all four
                // boxes.
                string[] split = new string[] { "", "", "", "" };

                if (value != null && value.Trim().Length != 0)
                {
                    split = value.Split(new char[] { '.' });

                    // Only the count of parts is checked here. A value with anything other than
                    // three dots throws, and the range check happens per box in OnTextChanged as
                    // each Text is assigned below.
                    if (split.Length != 4)
                        throw new ArgumentException("Unable to set invalid IP address: " + value);
                }

                mtbO1.Text = split[0];
                mtbO2.Text = split[1];
                mtbO3.Text = split[2];
                mtbO4.Text = split[3];

                // Fires even when the boxes were cleared. Each non-blank box assignment above has
                // already fired the event once through OnTextChanged.
                if (IPAddressChanged != null)
                    IPAddressChanged(this, new EventArgs());
            }
        }

        public override string Text
        {
            get
            {
                return IP;
            }
            set
            {
                IP = value;
            }
        }

        #endregion #Public properties

        public IPAddressControl()
        {
            InitializeComponent();
            addDelimiters();

            // Keeps the runtime default in line with the DefaultValue(255) attribute.
            OctetValueMAX = 255;

            // Each box points to the next box for OnKeyPressed, and the last one wraps to the
            // first.
            mtbO1.Tag = mtbO2;
            mtbO2.Tag = mtbO3;
            mtbO3.Tag = mtbO4;
            mtbO4.Tag = mtbO1;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (BorderStyle == BorderStyle.None)
            {
                using (Pen pen = new Pen(BorderColor, 2.0f))
                    e.Graphics.DrawRectangle(pen, 0, 0, Bounds.Width, Bounds.Height);
            }
        }

        private void addDelimiters()
        {
            Label l1 = new Label();
            Label l2 = new Label();
            Label l3 = new Label();

            l1.Text = l2.Text = l3.Text = ".";

            this.Controls.AddRange(new Control[] { l1, l2, l3 });

            // Vertical offset for the dot labels. For example, a box height of 17 gives (int)6.8 -
            // 4 = 2. The labels are added to the control itself rather than to tlpMain, so
            // BringToFront keeps them above the table.
            int offset = ((int)(mtbO1.Height * 0.4)) - 4;

            l1.Show();
            l1.Enabled = true;
            l1.Height = mtbO1.Height + 4;
            l1.Width = 10;
            l1.Location = new Point(mtbO1.Location.X + mtbO1.Width, offset);
            l1.BringToFront();

            l2.Show();
            l2.AutoSize = true;
            l2.Enabled = true;
            l2.Location = new Point(mtbO2.Location.X + mtbO1.Width, offset);
            l2.BringToFront();

            l3.Show();
            l3.AutoSize = true;
            l3.Enabled = true;
            l3.Location = new Point(mtbO3.Location.X + mtbO1.Width, offset);
            l3.BringToFront();
        }

        private void OnMainFontChanged(object sender, EventArgs e)
        {
            // The font keeps the boxes' family but takes this control's point size. It is applied
            // to direct children and to the boxes, and then the control is resized to the table
            // plus a 4px margin.
            Font f = new Font(mtbO1.Font.FontFamily, Font.SizeInPoints);

            foreach (Control c in Controls)
                c.Font = f;

            foreach (Control c in tlpMain.Controls)
                c.Font = f;

            tlpMain.Location = new Point(1, 2);
            Size = new Size(tlpMain.Width + 4, tlpMain.Height + 4);
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            int modified = int.MinValue;
            MaskedTextBox mtb = sender as MaskedTextBox;

            // A blank box is left as it is and raises no event.
            if (mtb.Text == null || mtb.Text.Trim().Length == 0)
                return;

            int.TryParse(mtb.Text, out modified);

            // With MIN 1 and MAX 254, typing "255" resets the box to "0".
            if (modified == int.MinValue || modified < OctetValueMIN || modified > OctetValueMAX)
            {
                mtb.Text = "0";
            }

            fireIPAddressChanged();
        }

        private void OnEnterMTB(object sender, EventArgs e)
        {
            // SelectAll is deferred with BeginInvoke so it runs after the focus change has been
            // fully processed.
            this.BeginInvoke(new MethodInvoker(() => { (sender as MaskedTextBox).SelectAll(); }));
        }

        private void OnKeyPressed(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == '.')
                ((sender as MaskedTextBox).Tag as MaskedTextBox).Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tlpMain = new System.Windows.Forms.TableLayoutPanel();
            this.mtbO4 = new System.Windows.Forms.MaskedTextBox();
            this.mtbO2 = new System.Windows.Forms.MaskedTextBox();
            this.mtbO1 = new System.Windows.Forms.MaskedTextBox();
            this.mtbO3 = new System.Windows.Forms.MaskedTextBox();
            this.tlpMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // tlpMain
            // 
            this.tlpMain.ColumnCount = 4;
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpMain.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 25F));
            this.tlpMain.Controls.Add(this.mtbO4, 3, 0);
            this.tlpMain.Controls.Add(this.mtbO2, 1, 0);
            this.tlpMain.Controls.Add(this.mtbO1, 0, 0);
            this.tlpMain.Controls.Add(this.mtbO3, 2, 0);
            this.tlpMain.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tlpMain.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.tlpMain.Location = new System.Drawing.Point(1, 1);
            this.tlpMain.Margin = new System.Windows.Forms.Padding(1);
            this.tlpMain.Name = "tlpMain";
            this.tlpMain.RowCount = 1;
            this.tlpMain.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tlpMain.Size = new System.Drawing.Size(154, 22);
            this.tlpMain.TabIndex = 0;
            // 
            // mtbO4
            // 
            this.mtbO4.AsciiOnly = true;
            this.mtbO4.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mtbO4.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.mtbO4.HidePromptOnLeave = true;
            this.mtbO4.Location = new System.Drawing.Point(118, 1);
            this.mtbO4.Margin = new System.Windows.Forms.Padding(4, 1, 4, 1);
            this.mtbO4.Mask = "000";
            this.mtbO4.Name = "mtbO4";
            this.mtbO4.PromptChar = ' ';
            this.mtbO4.ResetOnPrompt = false;
            this.mtbO4.ResetOnSpace = false;
            this.mtbO4.Size = new System.Drawing.Size(32, 17);
            this.mtbO4.TabIndex = 3;
            this.mtbO4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.mtbO4.Enter += new System.EventHandler(this.OnEnterMTB);
            this.mtbO4.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPressed);
            this.mtbO4.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // mtbO2
            // 
            this.mtbO2.AsciiOnly = true;
            this.mtbO2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mtbO2.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.mtbO2.Location = new System.Drawing.Point(42, 1);
            this.mtbO2.Margin = new System.Windows.Forms.Padding(4, 1, 4, 1);
            this.mtbO2.Mask = "000";
            this.mtbO2.Name = "mtbO2";
            this.mtbO2.PromptChar = ' ';
            this.mtbO2.Size = new System.Drawing.Size(30, 17);
            this.mtbO2.TabIndex = 1;
            this.mtbO2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.mtbO2.Enter += new System.EventHandler(this.OnEnterMTB);
            this.mtbO2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPressed);
            this.mtbO2.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // mtbO1
            // 
            this.mtbO1.AsciiOnly = true;
            this.mtbO1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mtbO1.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.mtbO1.Location = new System.Drawing.Point(4, 1);
            this.mtbO1.Margin = new System.Windows.Forms.Padding(4, 1, 4, 1);
            this.mtbO1.Mask = "000";
            this.mtbO1.Name = "mtbO1";
            this.mtbO1.PromptChar = ' ';
            this.mtbO1.Size = new System.Drawing.Size(30, 17);
            this.mtbO1.TabIndex = 0;
            this.mtbO1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.mtbO1.Enter += new System.EventHandler(this.OnEnterMTB);
            this.mtbO1.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPressed);
            this.mtbO1.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // mtbO3
            // 
            this.mtbO3.AsciiOnly = true;
            this.mtbO3.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.mtbO3.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.mtbO3.Location = new System.Drawing.Point(80, 1);
            this.mtbO3.Margin = new System.Windows.Forms.Padding(4, 1, 4, 1);
            this.mtbO3.Mask = "000";
            this.mtbO3.Name = "mtbO3";
            this.mtbO3.PromptChar = ' ';
            this.mtbO3.Size = new System.Drawing.Size(30, 17);
            this.mtbO3.TabIndex = 2;
            this.mtbO3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.mtbO3.Enter += new System.EventHandler(this.OnEnterMTB);
            this.mtbO3.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPressed);
            this.mtbO3.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // IPAddressControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 18F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.tlpMain);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ForeColor = System.Drawing.Color.Black;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "IPAddressControl";
            this.Size = new System.Drawing.Size(156, 25);
            this.FontChanged += new System.EventHandler(this.OnMainFontChanged);
            this.tlpMain.ResumeLayout(false);
            this.tlpMain.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Only forwards to the base implementation. The per-box handler above is a separate
        /// overload.
        /// </summary>
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
        }
    }
}
