/*
 * Handlers and helpers of the main form that read and write a Modbus device over the serial port
 * and show its data in checkboxes, buttons and grids. Reads go through the *_WithLog wrappers,
 * which log the request, hold the shared mutex only around the master call, log the reply and
 * rethrow failures so each button handler's catch can show a message box. Most handlers first
 * check CurSerialPort.IsOpen, take the station number from txtaddr, and then either fill controls
 * from holding registers or pack grid cells into a register array for WriteHold_WithLog. The logic
 * table and the slave-node table use fixed records of 7 and 3 registers per row, floats span two
 * registers with the low word first, and text is packed two bytes per register. Choosing a model
 * sets the DO, DI and AI counts in text boxes, and the display helpers read those counts back from
 * there.
 */
using MSScriptControl;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Client
{
    public partial class Frmmain : Form
    {

        /// <summary>
        /// Reads discrete inputs with function 0x02, writing a TX log entry before the request and
        /// an RX entry with the returned bits after it. The mutex is held only for the master call,
        /// so other code waiting on mut is kept out while the request is in progress.
        /// </summary>
        private bool[] ReadDI_WithLog(byte id, ushort saddr, ushort readlen)
        {
            try
            {
                Log_Process("TX", id, 0x02, saddr, readlen);
                mut.WaitOne();
                bool[] rst = master.ReadInputs(id, saddr, readlen);
                mut.ReleaseMutex();
                Log_Process("RX", id, 0x02, saddr, readlen, null, rst);
                return rst;
            }
            catch (Exception ex) 
            {
                mut.ReleaseMutex();
                // A bare throw keeps the original exception and stack, so the calling handler
                // decides how the failure is shown.
                throw;
            }
        }
        /// <summary>
        /// Same wrapper pattern for holding registers with function 0x03; the reply goes to
        /// Log_Process in the register-array position rather than the bit-array one.
        /// </summary>
        private ushort[] ReadHold_WithLog(byte id, ushort saddr, ushort len)
        {
            try
            {
                Log_Process("TX", id, 0x03, saddr, len);
                mut.WaitOne();
                ushort[] rst = master.ReadHoldingRegisters(Convert.ToByte(txtaddr.Text), saddr, len);
                mut.ReleaseMutex();
                Log_Process("RX", id, 0x03, saddr, len, rst);
                return rst;
            }
            catch (Exception ex) 
            {
                mut.ReleaseMutex();
                throw;
            }
        }

        /// <summary>
        /// Input registers with function 0x04; unlike the other two wrappers, a failure also adds a
        /// line to listBox1 before it is rethrown.
        /// </summary>
        private ushort[] ReadInput_WithLog(byte id, ushort saddr, ushort len)
        {
            try
            {
                Log_Process("TX", id, 0x04, saddr, len);
                mut.WaitOne();
                ushort[] rst = master.ReadInputRegisters(id, saddr, len);
                mut.ReleaseMutex();
                Log_Process("RX", id, 0x04, saddr, len,rst);
                return rst;
            }
            catch (Exception ex) 
            {
                mut.ReleaseMutex();
                listBox1.Items.Add(" ***读取失败！");
                throw;
            }
        }

        /// <summary>
        /// Switches every output on: builds an all-true array sized by txtDONum and writes it from
        /// coil 0 in a single call. For example, "8" writes true to coils 0 through 7. A
        /// non-numeric count throws inside the try and appears in a message box.
        /// </summary>
        private void btnOpenAll_Click(object sender, EventArgs e)
        {

            if (!CurSerialPort.IsOpen)
            {
                MessageBox.Show("串口未打开！"); return;
            }
            try
            {
                ushort startaddr = 0;
                bool[] Status = new bool[Convert.ToInt16(txtDONum.Text)];
                for (int i = 0; i < Status.Length; i++)
                {
                    Status[i] = true;
                }
                WriteCoil_WithLog(Convert.ToByte(txtaddr.Text), startaddr, Status);
                // doval and the checkboxes are updated only after the write returns, so a failed
                // write leaves both as they were.
                doval = Status;
                ShowDO(Status);
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }
        /// <summary>
        /// Packs booleans into bytes eight per byte, with item 0 in bit 0, and rounds the byte
        /// count up. {true,false,true} gives one byte 0x05; nine items give two bytes, and item 8
        /// sets bit 0 of the second byte. Null or empty input returns null, not an empty array.
        /// </summary>
        public static byte[] BitArraytoByte(bool[] array)
        {
            if (array == null || array.Length == 0) return null;

            byte[] outBytes = new byte[array.Length / 8 + (array.Length % 8 == 0 ? 0 : 1)];
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i])
                    outBytes[i / 8] += (byte)(1 << (i % 8));
            }

            return outBytes;
        }

        /// <summary>
        /// Shows the first txtDONum checkboxes, hides the rest, then copies rst into Checked for
        /// the shorter of rst and that count.
        /// </summary>
        private void ShowDO(bool[] rst)
        {
            if (rst == null) return;

            CheckBox[] chks = {   checkBox1,checkBox2, checkBox3, checkBox4, checkBox5,checkBox6,checkBox7,checkBox8,
                            checkBox9,checkBox10,checkBox11,checkBox12,checkBox13, checkBox14,checkBox15,checkBox16,
							checkBox17, checkBox18, checkBox19, checkBox20, checkBox21, checkBox22, checkBox23, checkBox24,
                            checkBox25, checkBox26, checkBox27, checkBox28, checkBox29, checkBox30, checkBox31, checkBox32     };
            // An empty or unfinished count shows nothing until it is a number again. The checkbox
            // array has 32 entries, so txtDONum above 32 throws at the visibility loop.
            UInt16 len;
            if (!UInt16.TryParse(txtDONum.Text, out len)) return;
            for (int i = 0; i < len; i++)
            {
                chks[i].Visible = true;
            }
            for (int i = len; i < 32; i++)
            {
                chks[i].Visible = false;
            }

            for (int i = 0; i < rst.Length && i < Convert.ToUInt16(txtDONum.Text); i++)
            {
                chks[i].Refresh();
                chks[i].Checked = rst[i];
            }
        }

        /// <summary>
        /// Same visibility rule for the 32 DI buttons; the state is shown through ImageIndex, 1 for
        /// on and 0 for off.
        /// </summary>
        private void ShowDI(bool[] rst)
        {
            if (rst == null) return;
            Button[] chks = {   btnDI1,btnDI2,btnDI3,btnDI4,btnDI5,btnDI6,btnDI7,btnDI8,
                             btnDI9,btnDI10,btnDI11,btnDI12,btnDI13,btnDI14,btnDI15,btnDI16,
                             btnDI17,btnDI18,btnDI19,btnDI20,btnDI21,btnDI22,btnDI23,btnDI24,
                             btnDI25,btnDI26,btnDI27,btnDI28,btnDI29,btnDI30,btnDI31,btnDI32     };
            UInt16 len;
            if (!UInt16.TryParse(txtDINum.Text, out len)) return;
            //显示DI数量
            for (int i = 0; i < len; i++)
            {
                chks[i].Visible = true;
            }
            for (int i = len; i < 32; i++)
            {
                chks[i].Visible = false;
            }

            //按DI长度显示
            if (len % 8 != 0)
                len = Convert.ToUInt16(len / 8 + 1);
            else
                len = Convert.ToUInt16(len / 8);
            // The loop bound parses txtDINum again to get the item count, because len now holds a
            // byte count (10 inputs gives 2).
            for (int i = 0; i < rst.Length && i < Convert.ToUInt16(txtDINum.Text); i++)
            {
                if (rst[i])
                    chks[i].ImageIndex = 1;
                else
                    chks[i].ImageIndex = 0;
            }
        }

        /// <summary>
        /// For each of textBox_AInum rows, puts the raw register into column 1. It then replaces
        /// "%s" in the column 3 expression with that raw text, evaluates the result as JavaScript
        /// and writes it to column 2. With "%s/10" and a raw value of 235, "235/10" is evaluated
        /// and 23.5 is shown. The grid must already have that many rows and rst that many entries,
        /// otherwise an index exception is thrown.
        /// </summary>
        private void ShowAI(ushort[] rst)
        {
            if (rst == null)
                return;
            ushort count;
            if (!UInt16.TryParse(textBox_AInum.Text, out count)) return;
            for (ushort i = 0; i < count; i++)
            {
                dataGridView2_ai.Rows[i].Cells[1].Value = rst[i].ToString();
                // A new script engine is created for every row, so no variables carry over from
                // one row's expression to the next.
                ScriptControl js = new ScriptControl();
                js.Language = "javascript";   // 使用javascript脚本
                string script = dataGridView2_ai.Rows[i].Cells[3].Value.ToString();
                script = script.Replace("%s", dataGridView2_ai.Rows[i].Cells[1].Value.ToString());
                object value = js.Eval(script);
                dataGridView2_ai.Rows[i].Cells[2].Value = value.ToString();
            }
        }


        /// <summary>
        /// Formats bytes as two-digit uppercase hex followed by a space; a len of 0 means the whole
        /// array. {0x01,0x03} with "RX" gives "RX:01 03 \r\n".
        /// </summary>
        private void DebugInfo(string infotxt, byte[] info, int len = 0)
        {
            StringBuilder sb = new StringBuilder();
            if (info != null)
            {
                if (len == 0)
                    len = info.Length;
                for (int k = 0; k < len; k++)
                {
                    sb.Append(info[k].ToString("X2") + " ");
                }
            }
            string resss = string.Format("{0}:{1}\r\n", infotxt, sb.ToString());
            sb.Clear();

            this.Invoke(new EventHandler(delegate
            {
            }));

        }

        private void ClearLedMode()
        {

        }
        private void label8_Click(object sender, EventArgs e)
        {

        }

        private void label11_Click(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// Reads 10 holding registers from 1000 and maps them by offset: 0 to the baud combo index,
        /// 2 to the address text, 3 to comboBox_bound, 5 to mode, 7 to setupi and 9 to tout.
        /// Offsets 3, 7 and 9 are the registers written by button_bound_Click, button_setupi_Click
        /// and button_settout_Click.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (!CurSerialPort.IsOpen)
            {
                MessageBox.Show("串口未打开！"); return;
            }
            try
            {
                UInt16 startaddr = 1000;
                // This zeroed array only fixes the requested length of 10; the read result
                // replaces it.
                ushort[] rst = new ushort[10];
                for (int i = 0; i < rst.Length; i++)
                {
                    rst[i] = 0;
                }
                byte id = Convert.ToByte(txtaddr.Text);

                if (CurSerialPort.IsOpen)
                {
                    rst = ReadHold_WithLog(id, startaddr, Convert.ToUInt16(rst.Length));
                }
                // A failed read throws, and the catch shows its message.
                if (Convert.ToBoolean(rst.Length))
                {
                    textBox_swaddr.Text = rst[2].ToString();
                    // Register values are used directly as combo indexes, so a value past the item
                    // count throws ArgumentOutOfRangeException, which the catch shows.
                    comboBox_sbaud.SelectedIndex = rst[0];
                    comboBox_mode.SelectedIndex = rst[5];
                    textBox_setupi.Text = rst[7].ToString();
                    textBox_tout.Text = rst[9].ToString();
                    comboBox_bound.SelectedIndex = rst[3];

                }

            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }
        private void button2_Click(object sender, EventArgs e)
        {
        }

        private void label15_Click(object sender, EventArgs e)
        {

        }

        private void comboBox_mode_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void button_setaddr_Click(object sender, EventArgs e)
        {

        }

        private void button_setmode_Click(object sender, EventArgs e)
        {

        }

        private void comboBox_model_SelectedIndexChanged(object sender, EventArgs e)
        {
            groupBox6.Visible = true;
            // dolist, ailist, dilist and netlist are indexed in parallel by the model index, so
            // they must all have at least as many entries as comboBox_model has items.
            int idx = comboBox_model.SelectedIndex;
            txtDONum.Text = dolist.ElementAt(idx).Trim();
            textBox_AInum.Text = ailist.ElementAt(idx).Trim();
            txtDINum.Text = dilist.ElementAt(idx).Trim();
            //网关 隐藏 串口3配置项
            groupBox6.Visible =  !netlist.ElementAt(idx);
            // With groupBox6 visible, button16 is enabled and buttons 17 to 19 are disabled; with
            // it hidden, 17 to 19 are enabled and button16 keeps its current state.
            if (groupBox6.Visible)
            {
                button16.Enabled = true;
                button17.Enabled = false; button18.Enabled = false; button19.Enabled = false;
            }
            else
            {
                button17.Enabled = true; 
                button18.Enabled = true; button19.Enabled = true;
            }
            for (int i = 0; i < dataGridView2_ai.RowCount; i++)
            {
                dataGridView2_ai.Rows.Clear();
            }
            // Height restarts at the header plus 2 pixels and grows by one row height per added
            // row, so every AI row fits without scrolling.
            dataGridView2_ai.Height = dataGridView2_ai.ColumnHeadersHeight + 2;
            for (ushort i = 0; i < Convert.ToUInt16(textBox_AInum.Text); i++)
            {
                DataGridViewRow row1 = new DataGridViewRow();
                DataGridViewTextBoxCell cell1 = new DataGridViewTextBoxCell();
                cell1.Value = "AD Input-" + (i + 1).ToString();
                row1.Cells.Add(cell1);
                DataGridViewTextBoxCell cell2 = new DataGridViewTextBoxCell();
                cell2.Value = "--";
                row1.Cells.Add(cell2);
                DataGridViewTextBoxCell cell3 = new DataGridViewTextBoxCell();
                cell3.Value = "--";
                row1.Cells.Add(cell3);
                DataGridViewTextBoxCell cell4 = new DataGridViewTextBoxCell();
                // aistr supplies the default expression for each row, so it needs at least as many
                // entries as the AI count.
                cell4.Value = aistr[i];
                row1.Cells.Add(cell4);
                dataGridView2_ai.Rows.Add(row1);
                dataGridView2_ai.Height = dataGridView2_ai.Height + row1.Height;
            }
            this.Update();
            refresh_model();
        }

        private void toolStripComboBox1_Click(object sender, EventArgs e)
        {

        }

        private void guanyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // ShowDialog is modal and blocks this handler until the box closes.
            AboutBox2 f = new AboutBox2();
            f.ShowDialog();
        }

        private void btnDI1_Click(object sender, EventArgs e)
        {

        }

        private void wwwhy3iotcomToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://www.vendor.example");
            }
            catch (System.ComponentModel.Win32Exception)
            {
                // Mono on Linux does not hand an address to the desktop's opener, so xdg-open is asked.
                System.Diagnostics.Process.Start("xdg-open", "http://www.vendor.example");
            }
        }

        private void btnDI8_Click(object sender, EventArgs e)
        {

        }

        private void label24_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reads the logic table: 7 holding registers per DO channel starting at logic_addr, so 4
        /// channels read 28 registers. In each record, word 0 holds the mode index in its low byte,
        /// words 1 and 2 are plain numbers, words 3-4 hold one float and words 5-6 hold another.
        /// </summary>
        private void button_readlogic_Click(object sender, EventArgs e)
        {
            if (!CurSerialPort.IsOpen)
            {
                MessageBox.Show("串口未打开！"); return;
            }
            try
            {
                UInt16 startaddr = logic_addr;
                UInt16 each = 7;
                UInt16 DOCount = Convert.ToUInt16(txtDONum.Text);
                ushort[] rst = new ushort[each * DOCount];

                byte id = Convert.ToByte(txtaddr.Text);
                master.Transport.ReadTimeout = Convert.ToUInt16(label28_timeout.Text);
                // Retries set to 0 means a device that does not answer fails after a single
                // timeout taken from label28_timeout.
                master.Transport.Retries = 0;
                master.Transport.WriteTimeout = Convert.ToUInt16(label28_timeout.Text);

                rst = ReadHold_WithLog(id, startaddr, Convert.ToUInt16(rst.Length));
                
                if (Convert.ToBoolean(rst.Length))
                {
                    //先清空
                    int rownum = dataGridView2.RowCount;
                    if (rownum > 0)
                    {
                        for (int i = 0; i < rownum; i++)
                        {
                            dataGridView2.Rows.Clear();
                        }
                    }
                    int height = dataGridView2.ColumnHeadersHeight;
                    for (UInt16 i = 0; i < DOCount; i++)
                    {
                        DataGridViewRow row1 = new DataGridViewRow();
                        DataGridViewTextBoxCell cell1 = new DataGridViewTextBoxCell();
                        cell1.Value = "通道-" + (i + 1).ToString();
                        row1.Cells.Add(cell1);
                        DataGridViewComboBoxCell cell2 = new DataGridViewComboBoxCell();
                        cell2.Items.Clear();
                        List<string> list = new List<string>();
                        {
                            list.Add("不使用联动"); list.Add("输入闭合时，输出闭合"); list.Add("输入闭合时，输出断开");
                            list.Add("输出闭合一定时间，然后断开"); list.Add("输出做开闭循环"); list.Add("大于上限闭合，小于下限断开"); list.Add("大于上限断开，小于下限闭合"); list.Add("大于阈值，输出闭合"); list.Add("大于阈值，输出断开"); list.Add("点动输入，控制输出");
                        }
                        cell2.DataSource = list;
                        // Only the low byte of word 0 selects the mode; a value above 9 is out of
                        // range for the 10-item list and ends in the catch's fixed "读取失败" message.
                        cell2.Value = list[rst[i * each] & 0xff];
                        row1.Cells.Add(cell2);

                        DataGridViewTextBoxCell cell3 = new DataGridViewTextBoxCell();
                        cell3.Value = rst[i * each + 1].ToString();
                        row1.Cells.Add(cell3);
                        DataGridViewTextBoxCell cell4 = new DataGridViewTextBoxCell();
                        cell4.Value = rst[i * each + 2].ToString();
                        row1.Cells.Add(cell4);
                        DataGridViewTextBoxCell cell5 = new DataGridViewTextBoxCell();
                        // Bytes are arranged as low and high byte of word 3, then low and high
                        // byte of word 4, so word 3 is the low half of the float on a
                        // little-endian host. For 1.0f (0x3F800000), word 3 is 0x0000 and word 4
                        // is 0x3F80.
                        byte[] tmparr = new byte[4] { 0, Convert.ToByte((rst[i * each + 3] >> 8)), 0, 0 };
                        tmparr[0] = Convert.ToByte((rst[i * each + 3] & 0xff));
                        tmparr[3] = Convert.ToByte((rst[i * each + 4] >> 8));
                        tmparr[2] = Convert.ToByte((rst[i * each + 4] & 0xff));
                        float f = System.BitConverter.ToSingle(tmparr, 0);
                        cell5.Value = f.ToString();
                        row1.Cells.Add(cell5);
                        DataGridViewTextBoxCell cell6 = new DataGridViewTextBoxCell();
                        byte[] tmparr2 = new byte[4] { 0, Convert.ToByte((rst[i * each + 5] >> 8)), 0, 0 };
                        tmparr2[0] = Convert.ToByte((rst[i * each + 5] & 0xff));
                        tmparr2[3] = Convert.ToByte((rst[i * each + 6] >> 8));
                        tmparr2[2] = Convert.ToByte((rst[i * each + 6] & 0xff));
                        float f2 = System.BitConverter.ToSingle(tmparr2, 0);
                        cell6.Value = f2.ToString();
                        row1.Cells.Add(cell6);
                        dataGridView2.Rows.Add(row1);
                        height += dataGridView2.Rows[i].Height;
                    }
                    height += dataGridView2.Rows[0].Height;
                    dataGridView2.Height = height + 2;
                }
            }
            catch (System.Exception ex)
            { MessageBox.Show("读取失败"); }
        }

        private void comboBox_outaddr2_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reverses button_readlogic_Click: each grid row becomes a 7-word record, and the whole
        /// block is written to logic_addr. The block size follows RowCount, but the loop fills
        /// every row except the last, so the final seven words are sent as zeros.
        /// </summary>
        private void button_setlogic_Click(object sender, EventArgs e)
        {
            if (!CurSerialPort.IsOpen)
            {
                MessageBox.Show("串口未打开！"); return;
            }
            try
            {
                UInt16 startaddr = logic_addr;
                UInt16 each = 7;
                UInt16 DOCount = Convert.ToUInt16(dataGridView2.RowCount);
                ushort[] rst = new ushort[each * DOCount];
                int num = dataGridView2.RowCount;
                if (num > 0)
                {
                    for (int i = 0; i < num && i < (num - 1); i++)
                    {
                        DataGridViewRow row = dataGridView2.Rows[i];
                        DataGridViewComboBoxCell cbx = (DataGridViewComboBoxCell)row.Cells[1];
                        List<string> list = new List<string>();
                        {
                            list.Add("不使用联动"); list.Add("输入闭合时，输出闭合"); list.Add("输入闭合时，输出断开");
                            list.Add("输出闭合一定时间，然后断开"); list.Add("输出做开闭循环"); list.Add("大于上限闭合，小于下限断开"); list.Add("大于上限断开，小于下限闭合"); list.Add("大于阈值，输出闭合"); list.Add("大于阈值，输出断开"); list.Add("点动输入，控制输出");
                        }
                        // IndexOf returns -1 for text not in the list, and Convert.ToUInt16(-1)
                        // throws OverflowException, which the catch shows.
                        int idx = list.IndexOf(cbx.Value.ToString());
                        rst[i * each] += Convert.ToUInt16(idx);

                        byte[] t1 = BitConverter.GetBytes(Convert.ToSingle(row.Cells[4].Value.ToString()));//float
                        byte[] t2 = BitConverter.GetBytes(Convert.ToSingle(row.Cells[5].Value.ToString()));//float

                        // Columns 2 and 3 must parse as 0 to 65535, otherwise the conversion
                        // throws and nothing is written.
                        rst[i * each + 1] = Convert.ToUInt16(row.Cells[2].Value.ToString());
                        rst[i * each + 2] = Convert.ToUInt16(row.Cells[3].Value.ToString());
                        // BitConverter.GetBytes splits each float low word first, mirroring the
                        // read decoding: 1.0f gives word 3 = 0x0000 and word 4 = 0x3F80.
                        rst[i * each + 3] = Convert.ToUInt16(Convert.ToUInt16(t1[1]) << 8 | t1[0]);
                        rst[i * each + 4] = Convert.ToUInt16(Convert.ToUInt16(t1[3]) << 8 | t1[2]);
                        rst[i * each + 5] = Convert.ToUInt16(Convert.ToUInt16(t2[1]) << 8 | t2[0]);
                        rst[i * each + 6] = Convert.ToUInt16(Convert.ToUInt16(t2[3]) << 8 | t2[2]);
                    }
                }
                byte id = Convert.ToByte(txtaddr.Text);
                WriteHold_WithLog(id, startaddr, rst);

            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Reads 24 slave-node records of 3 registers each, 72 registers, from node_addr. Word 0
        /// holds the slave station in its high byte and a function index (0 None to 4 InputReg) in
        /// its low byte; words 1 and 2 are shown as numbers.
        /// </summary>
        private void button_readslave_Click(object sender, EventArgs e)
        {
            //从机节点列表
            if (!CurSerialPort.IsOpen)
            {
                MessageBox.Show("串口未打开！"); return;
            }
            try
            {
                UInt16 startaddr = node_addr;
                UInt16 each = 3;
                UInt16 len = 24;
                ushort[] rst = new ushort[each * len];
                byte id = Convert.ToByte(txtaddr.Text);
                rst = ReadHold_WithLog(id, startaddr, Convert.ToUInt16(rst.Length));
                if (Convert.ToBoolean(rst.Length))
                {
                    //先清空
                    int rownum = dataGridView1.RowCount;
                    if (rownum > 0)
                    {
                        for (int i = 0; i < rownum; i++)
                        {
                            dataGridView1.Rows.Clear();
                        }
                    }
                    
                    for (UInt16 i = 0; i < len; i++)
                    {
                        DataGridViewRow row1 = new DataGridViewRow();
                        DataGridViewTextBoxCell cell1 = new DataGridViewTextBoxCell();
                        cell1.Value = "SlaveNode-" + (i + 1).ToString();
                        row1.Cells.Add(cell1);
                        DataGridViewTextBoxCell cell2 = new DataGridViewTextBoxCell();
                        cell2.Value = ((rst[i * each]>>8) & 0xff).ToString();
                        row1.Cells.Add(cell2);
                        DataGridViewComboBoxCell cell3 = new DataGridViewComboBoxCell();
                        cell3.Items.Clear();
                        List<string> list = new List<string>();
                        {
                            list.Add("None"); list.Add("Coil[01]"); list.Add("DiscreteInput[02]");
                            list.Add("HoldingReg[03]"); list.Add("InputReg[04]") ;
                        }
                        cell3.DataSource = list;
                        // A low byte above 4 is out of range for the 5-item list and throws, which
                        // the catch shows.
                        cell3.Value = list[rst[i * each] & 0xff];
                        row1.Cells.Add(cell3);
                        DataGridViewTextBoxCell cell4 = new DataGridViewTextBoxCell();
                        cell4.Value = rst[i * each + 1].ToString();
                        row1.Cells.Add(cell4);
                        DataGridViewTextBoxCell cell5 = new DataGridViewTextBoxCell();
                        cell5.Value = rst[i * each + 2].ToString();
                        row1.Cells.Add(cell5);
                        dataGridView1.Rows.Add(row1);
                    }
                }

                // Sorting is turned off so that row i always stays record i, the order
                // button_writeslave_Click writes back.
                for (ushort i = 0; i < dataGridView1.Columns.Count; i++)
                {
                    dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
                  }
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Packs the 24 rows back into 72 registers at node_addr. Once any row exists, all 24 must
        /// exist, or Rows[i] throws. An empty grid sends 72 zeros. A row with station 5 and
        /// HoldingReg gives word 0 = 0x0503.
        /// </summary>
        private void button_writeslave_Click(object sender, EventArgs e)
        {
            if (!CurSerialPort.IsOpen)
            {
                MessageBox.Show("串口未打开！"); return;
            }
            try
            {
                UInt16 startaddr = node_addr;
                UInt16 each = 3;
                UInt16 len = 24;
                ushort[] rst = new ushort[each * len];

                if (dataGridView1.RowCount > 0)
                {
                    for (int i = 0; i < len; i++)
                    {
                        DataGridViewRow row = dataGridView1.Rows[i];
                        // The cast to ushort keeps only 16 bits: station 300 shifted by 8 is
                        // 76800, which becomes 0x2C00, so the station stored is 0x2C.
                        rst[i * each] =(ushort) ( Convert.ToUInt16(row.Cells[1].Value.ToString()) << 8);
                        DataGridViewComboBoxCell cbx = (DataGridViewComboBoxCell)row.Cells[2];
                        List<string> list = new List<string>();
                        {
                            list.Add("None"); list.Add("Coil[01]"); list.Add("DiscreteInput[02]");
                            list.Add("HoldingReg[03]"); list.Add("InputReg[04]");
                        }
                        int idx = list.IndexOf(cbx.Value.ToString());
                        rst[i * each] += Convert.ToUInt16(idx);
                        rst[i * each + 1] = Convert.ToUInt16(row.Cells[3].Value.ToString());
                        rst[i * each + 2] = Convert.ToUInt16(row.Cells[4].Value.ToString());

                    }
                }
                byte id = Convert.ToByte(txtaddr.Text);
                WriteHold_WithLog(id, startaddr, rst);

            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Writes one register at 1007, the register button1_Click reads into textBox_setupi;
        /// non-numeric text or values above 65535 throw and are shown.
        /// </summary>
        private void button_setupi_Click(object sender, EventArgs e)
        {
            try
            {
                ushort startaddr = 1007;
                ushort[] tmp = new ushort[1];
                tmp[0] = Convert.ToUInt16(textBox_setupi.Text);
                byte id = Convert.ToByte(txtaddr.Text);
                WriteHold_WithLog(id, startaddr, tmp);

            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        private void button_settout_Click(object sender, EventArgs e)
        {
            try
            {
                // Register 1009 is offset 9 of the block button1_Click reads into textBox_tout.
                ushort startaddr = 1009;
                ushort[] tmp = new ushort[1];
                tmp[0] = Convert.ToUInt16(textBox_tout.Text);
                byte id = Convert.ToByte(txtaddr.Text);
                WriteHold_WithLog(id, startaddr, tmp);

            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        private void combox_logicmode_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void tabPage2_Click(object sender, EventArgs e)
        {

        }

        private void textBox_AInum_TextChanged(object sender, EventArgs e)
        {
        }

        private void cbxPortNum_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Closes the port and re-enables the connection and model controls. It then calls
        /// checkBox1_eth_CheckedChanged with the same sender and args, and stops timer1 so it no
        /// longer ticks.
        /// </summary>
        private void button_close_Click(object sender, EventArgs e)
        {
            try
            {
                CurSerialPort.Close();
                btnopen.Enabled = true;
                button_close.Enabled = false;
                cbxPortNum.Enabled = true;
                cbxBaudRate.Enabled = true; comboBox_parity.Enabled = true; txtaddr.Enabled = true;
                comboBox_model.Enabled = true;
                checkBox1_eth_CheckedChanged(sender, e);
                timer1.Stop();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        private void label7_Click(object sender, EventArgs e)
        {

        }

        private void btnDI2_Click(object sender, EventArgs e)
        {

        }

        private void comboBox_infunc_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        private void button_bound_Click(object sender, EventArgs e)
        {
            try
            {
                ushort startaddr = 1003;
                ushort[] tmp = new ushort[1];
                // With nothing selected, SelectedIndex is -1, so Convert.ToUInt16 throws
                // OverflowException and no write is made.
                tmp[0] = Convert.ToUInt16(comboBox_bound.SelectedIndex);
                byte id = Convert.ToByte(txtaddr.Text);
                WriteHold_WithLog(id, startaddr, tmp);

            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        private void button1_Click_1(object sender, EventArgs e)
        {

        }

        private void label3_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Rebuilds the port list on every click. Array.Sort uses culture string order, so "COM10"
        /// comes before "COM2".
        /// </summary>
        private void cbxPortNum_Click(object sender, EventArgs e)
        {
            //扫描串口
            string[] allport = System.IO.Ports.SerialPort.GetPortNames();

            System.Array.Sort(allport);
            cbxPortNum.Items.Clear();
            for (int i = 0; i < allport.Length; i++)
            {
                cbxPortNum.Items.Add(allport[i]);
            }
        }

        private void label6_Click(object sender, EventArgs e)
        {
 
        }

        //ushort数组转成string
        public string UshortToString(ushort[] uarray)
        {
            // Each register becomes two bytes through BitConverter, low byte first on a
            // little-endian host, and the bytes are decoded as UTF-8. 0x6261 gives bytes 61 62,
            // which is "ab". Zero registers become '\0' characters and are not trimmed.
            byte[] data = new byte[uarray.Length * 2];
            for (UInt16 i = 0; i < uarray.Length; i++)
            {
                byte[] tmp = BitConverter.GetBytes(uarray[i]);
                data[i * 2] = tmp[0];
                data[i * 2 + 1] = tmp[1];
            }
            return Encoding.UTF8.GetString(data);
        }

        public ushort[] StringToUshort(string str)
        {
            ushort len;
            // The array always has one more word than the byte count divided by two. "abc" (61 62
            // 63) gives [0x6261, 0x0063], and "ab" gives [0x6261, 0x0000]. Bytes come from
            // Encoding.Default while UshortToString decodes UTF-8, so the two agree only where
            // both encodings give the same bytes, as for ASCII.
            ushort[] tmparp = new ushort[Encoding.Default.GetByteCount(str) / 2 + 1];
            byte[] data = Encoding.Default.GetBytes(str);
            for (len = 0; len < tmparp.Length && len < data.Length / 2; len++)
            {
                tmparp[len] = Convert.ToUInt16((Convert.ToUInt16(data[len * 2 + 1]) << 8) + data[len * 2]);
            }
            if (data.Length % 2 != 0)
            {
                tmparp[len] = data[len * 2];
            }
            return tmparp;
        }
        /// <summary>
        /// Turns pairs of hex characters into bytes after upper-casing. Characters outside 0-9 and
        /// A-F count as 0, and an odd final character is dropped: "1a" gives 0x1A, and "G1" gives
        /// 0x01.
        /// </summary>
        public byte[] StringToByteArray(string str)
        {
            UInt16 k = 0;
            int value = 0;
            str = str.ToUpper();
            byte[] data = Encoding.Default.GetBytes(str);
            byte[] tmparp = new byte[str.Length / 2];
            for (k = 0; k < tmparp.Length; k++)
            {
                value = 0;
                if (data[k * 2] >= 0x41 && data[k * 2] <= 0x46)
                {
                    value = data[k * 2] - 0x41 + 10;
                }
                else if (data[k * 2] >= 0x30 && data[k * 2] <= 0x39)
                {
                    value = data[k * 2] - 0x30;
                }
                value <<= 4;
                if (data[k * 2 + 1] >= 0x41 && data[k * 2 + 1] <= 0x46)
                {
                    value += data[k * 2 + 1] - 0x41 + 10;
                }
                else if (data[k * 2 + 1] >= 0x30 && data[k * 2 + 1] <= 0x39)
                {
                    value += data[k * 2 + 1] - 0x30;
                }

                tmparp[k] = Convert.ToByte(value & 0xff);
            }
            return tmparp;
        }

        /// <summary>
        /// Reads the MQTT settings in order: server address (mqtt_len*2 registers), port (1
        /// register), then id, secret and key (mqtt_len registers each). Each text is decoded with
        /// UshortToString. The first read that throws skips all the later ones.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            if (!CurSerialPort.IsOpen)
            {
                MessageBox.Show("串口未打开！"); return;
            }
            try
            {
                master.Transport.ReadTimeout = Convert.ToUInt16(label28_timeout.Text);
                master.Transport.WriteTimeout = Convert.ToUInt16(label28_timeout.Text);
                master.Transport.Retries = 0;
                ushort[] rsp1 = ReadHold_WithLog(Convert.ToByte(txtaddr.Text), mqtt_addr, Convert.ToUInt16(mqtt_len * 2));/////服务器地址
                if (Convert.ToBoolean(rsp1.Length))
                {
                    textBox1_serveraddr.Text = UshortToString(rsp1);
                }
                ushort[] rsp2 = ReadHold_WithLog(Convert.ToByte(txtaddr.Text), mqtt_port, 1);///服务器端口
                if (Convert.ToBoolean(rsp2.Length))
                {
                    textBox1_serport.Text = rsp2[0].ToString();
                }
                ushort[] rsp3 = ReadHold_WithLog(Convert.ToByte(txtaddr.Text), mqtt_name, mqtt_len);/////mqtt id
                if (Convert.ToBoolean(rsp3.Length))
                {
                    textBox1_mqttid.Text = UshortToString(rsp3);
                }
                // These last two reads call master directly, so they write no TX/RX log entries.
                ushort[] rsp4 = master.ReadHoldingRegisters(Convert.ToByte(txtaddr.Text), mqtt_pass, mqtt_len);/////mqtt pass
                if (Convert.ToBoolean(rsp4.Length))
                {
                    textBox1_devsecret.Text = UshortToString(rsp4);
                }
                ushort[] rsp5 = master.ReadHoldingRegisters(Convert.ToByte(txtaddr.Text), mqtt_key, mqtt_len);/////mqtt key
                if (Convert.ToBoolean(rsp5.Length))
                {
                    textBox1_productkey.Text = UshortToString(rsp5);
                }
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Writes the server address text as registers starting at mqtt_addr; any conversion or
        /// write failure is shown in a message box.
        /// </summary>
        private void button1_Click_2(object sender, EventArgs e)
        {
            try
            {
                //server addr
                // Writes one register per two bytes of the text, plus one, so the text alone decides
                // how many registers are sent. A 20-character ASCII host takes 11.
                ushort[] tmp1 = StringToUshort(textBox1_serveraddr.Text);/////服务器地址
                byte id = Convert.ToByte(txtaddr.Text);
                WriteHold_WithLog(id, mqtt_addr, tmp1);
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        private void button2_Click_3(object sender, EventArgs e)
        {
            try
            {
                //server port
                ushort[] tmp1 = new ushort[1];
                // Writes the port to the single register at mqtt_port, which button9_Click reads
                // back into textBox1_serport; non-numeric text or values above 65535 throw.
                tmp1[0] = Convert.ToUInt16(textBox1_serport.Text);
                byte id = Convert.ToByte(txtaddr.Text);
                WriteHold_WithLog(id, mqtt_port, tmp1);
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }
    }
}
