/*
 * Builds a form holding an IPAddressControl that draws a red border because its BorderStyle is
 * None. The label is refreshed from IP whenever IPAddressChanged fires, and an optional first
 * command-line argument is written into IP at startup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using JALVIRIO.Controls;

namespace JALVIRIO.Controls.Example
{
    /// <summary>
    /// Shows one IPAddressControl and, in a label below it, the address it holds.
    /// </summary>
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Form form = new Form();
            form.Text = "IPAddressControl";

            IPAddressControl ipControl = new IPAddressControl();
            ipControl.BorderStyle = BorderStyle.None;
            ipControl.BorderColor = Color.Red;
            ipControl.Location = new Point(10, 10);

            Label lblIP = new Label();
            lblIP.AutoSize = true;
            lblIP.Location = new Point(10, 50);

            // The handler is attached before the command-line address is assigned, so that first
            // assignment already fills the label.
            ipControl.IPAddressChanged += (sender, e) => { lblIP.Text = ipControl.IP; };
            if (args.Length > 0)
                ipControl.IP = args[0];

            form.Controls.Add(ipControl);
            form.Controls.Add(lblIP);
            Application.Run(form);
        }
    }
}
