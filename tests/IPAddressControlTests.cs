/*
 * xUnit tests that check IPAddressControl from outside by walking its child controls. These are a
 * single TableLayoutPanel of MaskedTextBox fields, plus Label dots placed directly in the control.
 * The helpers host the control on a form and return the fields in octet order or as trimmed texts.
 * The tests cover layout, writing and reading IP and Text, malformed and out-of-range parts,
 * IPAddressChanged counts, dot-key navigation, fonts, border painting and blank fields. Tests that
 * need focus, screen positions or drawing show the form; the others only host it.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace JALVIRIO.Controls.Tests
{
    public class IPAddressControlTests
    {
        #region helpers

        /// <summary>
        /// Showing and pumping messages with DoEvents lets handles, layout and focus settle before
        /// asserts run. The form is returned so that each test's using block disposes it together
        /// with the control.
        /// </summary>
        private static Form Host(IPAddressControl control, bool show)
        {
            Form form = new Form();
            form.Controls.Add(control);
            if (show)
            {
                form.Show();
                Application.DoEvents();
            }
            return form;
        }

        private static TableLayoutPanel Table(IPAddressControl control)
        {
            return control.Controls.OfType<TableLayoutPanel>().Single();
        }

        private static MaskedTextBox[] Fields(IPAddressControl control)
        {
            // Ordering by TabIndex rather than by collection order makes index i the i-th octet,
            // provided tab order follows octet order.
            return Table(control).Controls.OfType<MaskedTextBox>().OrderBy(f => f.TabIndex).ToArray();
        }

        private static string[] Texts(IPAddressControl control)
        {
            // Trimming drops spaces that the masked text may carry, so comparisons see only the
            // digits.
            return Fields(control).Select(f => f.Text.Trim()).ToArray();
        }

        #endregion #helpers

        #region jobs

        [Fact]
        public void Show_FourFieldsOnWhiteWithDotsBetween()
        {
            IPAddressControl control = new IPAddressControl();
            using (Host(control, true))
            {
                MaskedTextBox[] fields = Fields(control);
                // The dots are children of the control, not of the table, and sorting by Left
                // makes dot i the one between field i and field i + 1.
                Label[] dots = control.Controls.OfType<Label>().OrderBy(l => l.Left).ToArray();

                Assert.Equal(Color.White.ToArgb(), control.BackColor.ToArgb());
                Assert.Equal(4, fields.Length);
                Assert.All(fields, f => Assert.True(f.Visible));
                Assert.Equal(3, dots.Length);
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal(".", dots[i].Text);
                    Assert.True(dots[i].Visible);
                    // Both positions are mapped through screen coordinates into the control's
                    // client space, because the fields sit inside the table and have a different
                    // origin. The dot must lie right of field i's left edge and not past field i +
                    // 1's.
                    int dotX = control.PointToClient(dots[i].PointToScreen(Point.Empty)).X;
                    Assert.InRange(dotX,
                        control.PointToClient(fields[i].PointToScreen(Point.Empty)).X + 1,
                        control.PointToClient(fields[i + 1].PointToScreen(Point.Empty)).X);
                }
            }
        }

        [Fact]
        public void WriteAndRead_FillsFieldsAndReadsPartsAsNumbers()
        {
            IPAddressControl control = new IPAddressControl();
            using (Host(control, false))
            {
                // The field keeps the leading zero as typed, but IP reads each part as a number,
                // so "010" comes back as "10". Text must behave as an alias of IP.
                control.IP = "010.1.2.3";

                Assert.Equal(new[] { "010", "1", "2", "3" }, Texts(control));
                Assert.Equal("10.1.2.3", control.IP);

                control.Text = "4.5.6.7";
                Assert.Equal("4.5.6.7", control.IP);
                Assert.Equal("4.5.6.7", control.Text);
            }
        }

        [Fact]
        public void MalformedAddress_ThrowsAndLeavesFields()
        {
            IPAddressControl control = new IPAddressControl();
            using (Host(control, false))
            {
                control.IP = "1.2.3.4";

                // "1.2.3" has only three parts, so the exact message is checked and the fields
                // must still hold the previous address.
                ArgumentException error = Assert.Throws<ArgumentException>(() => control.IP = "1.2.3");
                Assert.Equal("Unable to set invalid IP address: 1.2.3", error.Message);
                Assert.Equal(new[] { "1", "2", "3", "4" }, Texts(control));
            }
        }

        [Fact]
        public void PartOutOfRange_IsReplacedWithZero()
        {
            IPAddressControl control = new IPAddressControl();
            using (Host(control, false))
            {
                // 256 is out of range and reads as 0. After OctetValueMIN rises to 10, typing 9
                // into field 1 also reads as 0.
                control.IP = "1.2.3.256";
                Assert.Equal("1.2.3.0", control.IP);

                control.OctetValueMIN = 10;
                Fields(control)[1].Text = "9";
                Assert.Equal("1.0.3.0", control.IP);
            }
        }

        [Fact]
        public void IPAddressChanged_ForEachNonBlankFieldAndOnceAfterIP()
        {
            IPAddressControl control = new IPAddressControl();
            using (Host(control, false))
            {
                int raised = 0;
                control.IPAddressChanged += (sender, e) => { Assert.Same(control, sender); raised++; };

                control.IP = "1.2.3.4";
                Assert.Equal(5, raised);

                raised = 0;
                Fields(control)[2].Text = "7";
                Assert.Equal(1, raised);

                raised = 0;
                control.IP = "";
                Assert.Equal(1, raised);
            }
        }

        [Fact]
        public void DotKey_MovesFocusAlongTagChainAndSelectsAll()
        {
            IPAddressControl control = new IPAddressControl();
            using (Host(control, true))
            {
                control.IP = "1.22.3.4";
                MaskedTextBox[] fields = Fields(control);
                // OnKeyPressed is non-public, so it is fetched by reflection and invoked with a
                // field as sender to simulate a keypress without a keyboard.
                MethodInfo onKeyPressed = typeof(IPAddressControl).GetMethod("OnKeyPressed",
                    BindingFlags.Instance | BindingFlags.NonPublic);

                for (int i = 0; i < 4; i++)
                {
                    MaskedTextBox next = fields[(i + 1) % 4];
                    onKeyPressed.Invoke(control, new object[] { fields[i], new KeyPressEventArgs('.') });
                    Application.DoEvents();

                    Assert.True(next.Focused);
                    Assert.Equal(0, next.SelectionStart);
                    // Selecting either the trimmed digits or the whole mask width both count as
                    // select-all.
                    Assert.InRange(next.SelectionLength, next.Text.Trim().Length, next.Mask.Length);
                }

                // A digit must not move focus. After the wrap-around, field 0 holds focus.
                onKeyPressed.Invoke(control, new object[] { fields[0], new KeyPressEventArgs('5') });
                Assert.True(fields[0].Focused);
            }
        }

        [Fact]
        public void Font_SizesDotsAndFieldsAndControlEnclosesTable()
        {
            IPAddressControl control = new IPAddressControl();
            using (Host(control, true))
            {
                // The family is recorded first because the new font's size must reach the fields
                // while their family stays unchanged.
                string family = Fields(control)[0].Font.FontFamily.Name;

                control.Font = new Font(FontFamily.GenericSerif, 20f);

                Assert.All(Fields(control), f =>
                {
                    Assert.Equal(20f, f.Font.SizeInPoints);
                    Assert.Equal(family, f.Font.FontFamily.Name);
                });
                Assert.All(control.Controls.OfType<Label>(), l => Assert.Equal(20f, l.Font.SizeInPoints));
                TableLayoutPanel table = Table(control);
                // A larger font enlarges the table, and the control must grow to enclose it.
                Assert.True(control.Width >= table.Right && control.Height >= table.Bottom);
            }
        }

        [Fact]
        public void Border_DrawnInBorderColorOnlyWithBorderStyleNone()
        {
            IPAddressControl control = new IPAddressControl();
            using (Host(control, true))
            {
                int invalidated = 0;
                // Changing BorderColor must invalidate the control so that the border is
                // repainted.
                control.Invalidated += (sender, e) => invalidated++;
                control.BorderColor = Color.Red;
                Assert.True(invalidated > 0);

                using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
                {
                    control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
                    // The left edge at mid-height is sampled, where a border drawn with
                    // BorderStyle None must appear in red.
                    Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(0, control.Height / 2).ToArgb());
                }

                control.BorderStyle = BorderStyle.FixedSingle;
                using (Bitmap bitmap = new Bitmap(control.Width, control.Height))
                {
                    control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
                    // With FixedSingle, no pixel anywhere may be red, so the custom border is
                    // expected only with None.
                    for (int x = 0; x < bitmap.Width; x++)
                        for (int y = 0; y < bitmap.Height; y++)
                            Assert.NotEqual(Color.Red.ToArgb(), bitmap.GetPixel(x, y).ToArgb());
                }
            }
        }

        #endregion #jobs

        #region rules

        [Fact]
        public void NullOrEmpty_ClearsAllFields()
        {
            IPAddressControl control = new IPAddressControl();
            using (Host(control, false))
            {
                control.IP = "1.2.3.4";
                // Both null through IP and an empty string through Text must blank all four
                // fields.
                control.IP = null;
                Assert.Equal(new[] { "", "", "", "" }, Texts(control));

                control.IP = "1.2.3.4";
                control.Text = "";
                Assert.Equal(new[] { "", "", "", "" }, Texts(control));
            }
        }

        [Fact]
        public void BlankField_ReadsRawTextsPaddedToThree()
        {
            IPAddressControl control = new IPAddressControl();
            using (Host(control, false))
            {
                // With a blank fourth field, IP returns the raw field texts padded to three
                // characters rather than numbers, so the parts are trimmed before comparing.
                control.IP = "1.22.33.";
                string[] parts = control.IP.Split('.');

                Assert.Equal(4, parts.Length);
                Assert.All(parts, p => Assert.Equal(3, p.Length));
                Assert.Equal(new[] { "1", "22", "33", "" }, parts.Select(p => p.Trim()).ToArray());
            }
        }

        #endregion #rules
    }
}
