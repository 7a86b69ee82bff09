/*
 * Handles the main form's window resizing, its log list box menu, a one-off read into
 * label14_caddr and the background poll that fills doval, dival and aival. PollLoop runs on a task
 * started by StartPolling and, while it holds the shared mutex mut, reads counts and a station
 * address from text boxes. It then updates comm_cnt, err_cnt and errmsg, and label8_Click_1 sets
 * both counters back to zero. Resizing scales controls by the ratio of the new client size to
 * beforedialog, which must then be set to the new size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Media;

namespace Client
{
    public partial class Frmmain : Form
    {
        /// <summary>
        /// Scales each control by how much the client area changed since the last resize. For
        /// example, going from 800 to 1000 wide gives wscale 1.25, so a control at Left 80 with
        /// Width 99 moves to 100 and becomes 123, because the int cast drops the .75. DataGridViews
        /// are skipped, and only controls up to two GroupBox levels deep are scaled.
        /// </summary>
        private void Frmmain_ResizeEnd(object sender, EventArgs e)
        {
            System.Drawing.Size s = this.ClientSize;
            float wscale = ((float)s.Width) / ((float)this.beforedialog.Width);//计算 宽度 缩放比例
            float hscale = ((float)s.Height) / ((float)this.beforedialog.Height);//计算 高度 缩放比例
            foreach (Control ctl in this.Controls)
            {     //窗口中控件来回遍历。
                if (ctl is DataGridView) continue;

                ctl.Width = (int)(ctl.Width * wscale);//宽度 缩放

                ctl.Height = (int)(ctl.Height * hscale);//高度缩放

                ctl.Left = (int)(ctl.Left * wscale);//距左 缩放

                ctl.Top = (int)(ctl.Top * hscale);//距上 缩放                                                  
                if (ctl is GroupBox)
                {//判断当前控件是否属于GroupBox，如果属于，该控件 中的控件也 要遍历。
                    foreach (Control ctlin in ctl.Controls)
                    {//针对GroupBox中的控件。
                        ctlin.Width = (int)(ctlin.Width * wscale);//宽度 缩放

                        ctlin.Height = (int)(ctlin.Height * hscale);//高度缩放

                        ctlin.Left = (int)(ctlin.Left * wscale);//距左 缩放

                        ctlin.Top = (int)(ctlin.Top * hscale);//距上 缩放 
                        if (ctlin is GroupBox)
                        {//判断当前控件是否属于GroupBox，如果属于，该控件 中的控件也 要遍历。
                            foreach (Control ctlin1 in ctlin.Controls)
                            {//针对GroupBox中的控件。
                                ctlin1.Width = (int)(ctlin1.Width * wscale);//宽度 缩放

                                ctlin1.Height = (int)(ctlin1.Height * hscale);//高度缩放

                                ctlin1.Left = (int)(ctlin1.Left * wscale);//距左 缩放

                                ctlin1.Top = (int)(ctlin1.Top * hscale);//距上 缩放 
                            }
                        }
                    }
                }

            }
            // The next resize computes its ratios against this size, so without this step each
            // resize would scale from the first size again.
            beforedialog = this.ClientSize;//不要忘记修改beforedialog为当前对话框的Size。
        }
        private void comboBox4_SelectedIndexChanged(object sender, EventArgs e)
        {
            textBox3.Text = comboBox4.SelectedItem.ToString();

        }

        private void button21_Click(object sender, EventArgs e)
        {
            // Toggles between the show and hide captions in whichever language the button
            // currently uses. After the first pair changes the text, the second pair's checks
            // cannot match, so at most one change happens per click.
            if (button21.Text == "显示TX/RX")
                button21.Text = "不显示TX/RX";
            else if (button21.Text == "不显示TX/RX")
            {
                button21.Text = "显示TX/RX";
                button21.TextAlign = ContentAlignment.MiddleCenter;
                this.Update();
            }

            if (button21.Text == "Show TX/RX")
                button21.Text = "Hide TX/RX";
            else if (button21.Text == "Hide TX/RX")
                button21.Text = "Show TX/RX";
            
        }
        private void cbxBaudRate_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
        private void label8_Click_1(object sender, EventArgs e)
        {
            // Resets the communication and error counters that PollLoop increments.
            comm_cnt = 0;
            err_cnt = 0;
        }
        private void contextMenuStrip1_MouseClick(object sender, MouseEventArgs e)
        {
        }
        private void contextMenuStrip1_Click(object sender, EventArgs e)
        {
        }
        private void 复制报文ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Joins every selected log line, each ending in a newline, and puts the text on the
            // clipboard. Nothing is copied when no line is selected.
            if (listBox1.Items.Count > 0)
            {
                if (listBox1.SelectedIndex >= 0)
                {
                    string sres = "";
                    for (int i = 0; i < listBox1.SelectedItems.Count; i++)
                    {
                        sres += listBox1.SelectedItems[i].ToString();
                        sres += "\n";
                    }
                    Clipboard.SetDataObject(sres);
                }

            }
        }

        private void 删除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listBox1.Items.Count > 0)
            {
                // SelectedItem is only the first selected line, so with several lines selected
                // just that one is removed.
                listBox1.Items.Remove(listBox1.SelectedItem);
            }
        }

        private void 删除全部ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            listBox1.Items.Clear();

        }

        private void 全选ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < listBox1.Items.Count; i++)
            {
                listBox1.SetSelected(i, true);
            }
        }

        private void button100_Click(object sender, EventArgs e)
        {
            // The read needs an open port, so the user is told and nothing is sent otherwise.
            if (false == CurSerialPort.IsOpen)
            {
                MessageBox.Show("串口未打开！");
                return;
            }

            try
            {
                ushort[] addr = new ushort[1];
                for (int n = 0; n < addr.Length; n++)
                {
                    addr[n] = 0;
                }
                // The one-element array only supplies the count of 1. It is then replaced by
                // whatever ReadInput_WithLog returns.
                addr = ReadInput_WithLog(254, 1000, Convert.ToUInt16(addr.Length));
                // ToBoolean of the length is true for any non-zero length, so the label changes
                // only when at least one value came back.
                if (Convert.ToBoolean(addr.Length) == true)
                {
                    label14_caddr.Text = addr[0].ToString();
                }
            }
            catch (Exception ex)
            {
                // Any failure in the read or the conversion is shown to the user instead of being
                // thrown out of the click handler.
                MessageBox.Show(ex.Message);
            }
        }

        private void label17_Click(object sender, EventArgs e)
        {

        }

        private void label38_Click(object sender, EventArgs e)
        {
            // Each click flips groupBox3 between shown and hidden.
            if (true == groupBox3.Visible)
            {
                groupBox3.Visible = false;
            }
            else
            {
                groupBox3.Visible = true;
            }
        }
        private async void StartPolling(object sender, EventArgs e)
        {

            // The polling loop runs as a task so its sleeps do not block the UI thread; the await
            // never finishes because PollLoop never returns.
            Task<int> t1 = new Task<int>(() =>
            {
                PollLoop();
                return 0;
            });
            //开始任务t1
            t1.Start();
            await t1;
        }
        public void PollLoop()
        {
            {
                // Runs once a second for the life of the task. It polls only while the port is
                // open and button16's back colour is anything but white.
                while (true)
                {
                    Thread.Sleep(1000);
                    if (CurSerialPort.IsOpen)
                    {
                        if (button16.BackColor != Color.White)
                        {
                            try
                            {
                                // Holding mut keeps the three reads and the count update together
                                // with any other code that takes the same mutex.
                                mut.WaitOne();
                                comm_cnt += 1;
                                // A count of zero skips that read and leaves the earlier array in
                                // place. For example, a txtDONum of "8" reads 8 coils starting at
                                // 0 from the station in txtaddr.
                                if (Convert.ToInt16(txtDONum.Text) != 0)
                                {
                                    bool[] tmp = master.ReadCoils(Convert.ToByte(txtaddr.Text), 0, Convert.ToUInt16(txtDONum.Text));
                                    doval = tmp;
                                }
                                if (Convert.ToInt16(txtDINum.Text) != 0)
                                {
                                    bool[] tmp = master.ReadInputs(Convert.ToByte(txtaddr.Text), 0, Convert.ToUInt16(txtDINum.Text));
                                    dival = tmp;
                                }
                                if (Convert.ToInt16(textBox_AInum.Text) != 0)
                                {
                                    ushort[] tmp = master.ReadInputRegisters(Convert.ToByte(txtaddr.Text), 0, Convert.ToUInt16(textBox_AInum.Text));
                                    aival = tmp;
                                }
                                // Both the success path and the catch path release the mutex. This
                                // matters because every exception in this block is thrown after
                                // WaitOne has returned.
                                mut.ReleaseMutex();
                                errmsg = "";
                            }
                            catch (Exception ex)
                            {
                                err_cnt += 1;
                                // The latest error text stays in errmsg until the next fully
                                // successful poll clears it.
                                errmsg = ex.Message;
                                mut.ReleaseMutex();
                            }

                        }
                    }
                }
            }

        }
        private void timer2_Tick(object sender, EventArgs e)
        {

        }

        private void button2_Click_4(object sender, EventArgs e)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // The components container is disposed only on an explicit Dispose, not during
            // finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
