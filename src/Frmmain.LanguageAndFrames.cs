/*
 * Handles the main form's device configuration and diagnostic actions. Most buttons turn text
 * boxes and combo selections into register arrays and write them to the slave whose address is
 * parsed from txtaddr, or read registers back into the same controls. The language menu items set
 * the thread's UI culture and then reload every caption through a ResourceManager. A raw-frame
 * panel appends a CRC to a typed hex frame, sends it over CurSerialPort and logs TX/RX lines to
 * listBox1. State shared across these methods includes the master, CurSerialPort, the mutex mut,
 * timer1 (which redraws doval, dival, aival and the counters) and rx_line, which log_linetxrx
 * advances and button24 resets.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.IO;                 //文件
using System.IO.Ports;            //串口
using System.Threading;          //线程
using System.Diagnostics;        //检测线程
using System.Text;               //编码
using Modbus;
using Modbus.Device;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using System.Resources;
using System.Security.Cryptography;
using System.Drawing.Drawing2D;

namespace Client
{
    public partial class Frmmain : Form
    {
        /// <summary>
        /// Writes textBox1_devsecret, converted by StringToUshort, to the mqtt_pass register block.
        /// It calls master directly, so no log entry is made. Any conversion or Modbus error
        /// appears only in a message box.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            try
            {
                // The text is converted before the address is parsed, so if both are bad, the
                // conversion error is the one reported.
                ushort[] senddata = StringToUshort(textBox1_devsecret.Text);
                // An address above 255 throws OverflowException, and the catch shows its message.
                byte id = System.Convert.ToByte(txtaddr.Text);
                //设备秘钥
                master.WriteMultipleRegisters(id, mqtt_pass, senddata);
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Same pattern as button4, writing textBox1_productkey to the mqtt_key block through
        /// master directly.
        /// </summary>
        private void button5_Click(object sender, EventArgs e)
        {
            try
            {
                ushort[] senddata = StringToUshort(textBox1_productkey.Text);
                byte id = System.Convert.ToByte(txtaddr.Text);
                //产品id
                master.WriteMultipleRegisters(id, mqtt_key, senddata);
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Same pattern, writing textBox1_sub to the mqtt_sub block through master directly.
        /// </summary>
        private void button6_Click(object sender, EventArgs e)
        {
            try
            {
                ushort[] senddata = StringToUshort(textBox1_sub.Text);
                byte id = System.Convert.ToByte(txtaddr.Text);
                master.WriteMultipleRegisters(id, mqtt_sub, senddata);
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Writes textBox1_publish to the mqtt_pub block. Unlike buttons 4, 5, 6 and 8, this one
        /// goes through WriteHold_WithLog instead of calling master.WriteMultipleRegisters
        /// directly.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            try
            {
                ushort[] senddata = StringToUshort(textBox1_publish.Text);
                byte id = System.Convert.ToByte(txtaddr.Text);
                WriteHold_WithLog(id, mqtt_pub, senddata);
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Same pattern, writing textBox1_mqttid to the mqtt_name block through master directly.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            try
            {
                ushort[] senddata = StringToUshort(textBox1_mqttid.Text);
                byte id = System.Convert.ToByte(txtaddr.Text);
                master.WriteMultipleRegisters(id, mqtt_name, senddata);
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        private void UpdateMainFormUILanguage()
        {
            // ResourceManager looks strings up using the current thread's CurrentUICulture, so
            // callers must set the culture before calling this, as the language menu handlers do.
            ResourceManager rm = new ResourceManager(typeof(Frmmain));
            UpdateMainFormMenuLanguage(rm);
            UpdateMainFormToolBarLanguage(rm);


        }

        /// <summary>
        /// Switches to the neutral "zh" culture and reloads every localized caption. Only the
        /// calling thread's UI culture changes.
        /// </summary>
        private void 中文ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("zh");
            UpdateMainFormUILanguage();
        }

        /// <summary>
        /// Each key is the control name plus the property, matching how the designer names form
        /// resources. GetString returns null for a key found in neither the chosen culture nor the
        /// neutral fallback.
        /// </summary>
        private void UpdateMainFormMenuLanguage(ResourceManager rm)
        {
            btnopen.Text = rm.GetString("btnopen.Text");

            label1.Text = rm.GetString("label1.Text");
            btnClear.Text = rm.GetString("btnClear.Text");
            btnCloseAll.Text = rm.GetString("btnCloseAll.Text");
            btnOpenAll.Text = rm.GetString("btnOpenAll.Text");
            button_close.Text = rm.GetString("button_close.Text");
            button_readlogic.Text = rm.GetString("button_readlogic.Text");
            button_readslave.Text = rm.GetString("button_readslave.Text");
            button_setlogic.Text = rm.GetString("button_setlogic.Text");
            button_writeslave.Text = rm.GetString("button_writeslave.Text");
            button10.Text = rm.GetString("button10.Text");
            button3.Text = rm.GetString("button3.Text");
            button9.Text = rm.GetString("button9.Text");
            Column1.HeaderText = rm.GetString("Column1.HeaderText");
            Column2.HeaderText = rm.GetString("Column2.HeaderText");
            Column3.HeaderText = rm.GetString("Column3.HeaderText");
            Column4.HeaderText = rm.GetString("Column4.HeaderText");

            groupBox1.Text = rm.GetString("groupBox1.Text");
            groupBox2.Text = rm.GetString("groupBox2.Text");
            groupBox3.Text = rm.GetString("groupBox3.Text");
            groupBox4.Text = rm.GetString("groupBox4.Text");
            groupBox5.Text = rm.GetString("groupBox5.Text");
            // groupBox6 is given groupBox1's string here, but a later line assigns it again from
            // its own key, so that later value is what shows.
            groupBox6.Text = rm.GetString("groupBox1.Text");


            label8.Text = rm.GetString("label8.Text");
            label1.Text = rm.GetString("label1.Text");
            label12.Text = rm.GetString("label12.Text");
            label13.Text = rm.GetString("label13.Text");
            label18.Text = rm.GetString("label18.Text");
            label19.Text = rm.GetString("label19.Text");
            label11.Text = rm.GetString("label11.Text");

            label5.Text = rm.GetString("label5.Text");
            label6.Text = rm.GetString("label6.Text");
            label7.Text = rm.GetString("label7.Text");
            label20.Text = rm.GetString("label20.Text");

            label21.Text = rm.GetString("label21.Text");
            label23.Text = rm.GetString("label23.Text");
            label29.Text = rm.GetString("label29.Text");
            label30.Text = rm.GetString("label30.Text");
            label33.Text = rm.GetString("label33.Text");
            label24_errinfo.Text = rm.GetString("label24_errinfo.Text");
            groupBox7.Text = rm.GetString("groupBox7.Text");
            label3.Text = rm.GetString("label3.Text");
            label22.Text = rm.GetString("label22.Text");
            label9.Text = rm.GetString("label9.Text");
            label10.Text = rm.GetString("label10.Text");

            label36.Text = rm.GetString("label36.Text");
            label37.Text = rm.GetString("label37.Text");
            label38.Text = rm.GetString("label38.Text");
            label39.Text = rm.GetString("label39.Text");
            label40.Text = rm.GetString("label40.Text");
            label41.Text = rm.GetString("label41.Text");
            label42.Text = rm.GetString("label42.Text");
            label4.Text = rm.GetString("label4.Text");
            label8__.Text = rm.GetString("label8__.Text");


            label89.Text = rm.GetString("label89.Text");
            label21.Text = rm.GetString("label21.Text");
            label23.Text = rm.GetString("label23.Text");
            label24_errinfo.Text = rm.GetString("label24_errinfo.Text");

            关于ToolStripMenuItem.Text = rm.GetString("关于ToolStripMenuItem.Text");



            button13.Text = rm.GetString("button13.Text");
            button15.Text = rm.GetString("button15.Text");
            button14.Text = rm.GetString("button14.Text");
            button21.Text = rm.GetString("button21.Text");
            button24.Text = rm.GetString("button24.Text");
            button20.Text = rm.GetString("button20.Text");
            button22.Text = rm.GetString("button22.Text");
            button23.Text = rm.GetString("button23.Text");
            button25.Text = rm.GetString("button25.Text");
            button26.Text = rm.GetString("button26.Text");
            button27.Text = rm.GetString("button27.Text");
            button16.Text = rm.GetString("button16.Text");
            button17.Text = rm.GetString("button17.Text");
            button18.Text = rm.GetString("button18.Text");
            button19.Text = rm.GetString("button19.Text");
            groupBox9.Text = rm.GetString("groupBox9.Text");
            groupBox10.Text = rm.GetString("groupBox10.Text");
            groupBox11.Text = rm.GetString("groupBox11.Text");
            groupBox12.Text = rm.GetString("groupBox12.Text");
            groupBox13.Text = rm.GetString("groupBox13.Text");
            groupBox14.Text = rm.GetString("groupBox14.Text");
            groupBox6.Text = rm.GetString("groupBox6.Text");
            // comboBox4 holds the sent-frame history, so only its displayed text changes here; its
            // items are left alone.
            comboBox4.Text = rm.GetString("comboBox4.Text");
            comboBox2.Text = rm.GetString("comboBox2.Text");

            // The items are rebuilt from keys "comboBox3.Items", "Items1" and "Items2" so the
            // entries follow the language. Resetting SelectedIndex to 0 drops any selection the
            // user or a device read had made.
            comboBox3.Items.Clear();
            comboBox3.Items.Add(rm.GetString("comboBox3.Items"));
            comboBox3.Items.Add(rm.GetString("comboBox3.Items1"));
            comboBox3.Items.Add(rm.GetString("comboBox3.Items2"));
            comboBox3.SelectedIndex = 0;
            // The six entries are rebuilt in resource-key order. button10 and button3 map
            // comboBox2's SelectedIndex to and from register 1003, so this order decides which
            // value each entry stands for.
            comboBox2.Items.Clear();
            comboBox2.Items.Add(rm.GetString("comboBox2.Items"));
            comboBox2.Items.Add(rm.GetString("comboBox2.Items1"));
            comboBox2.Items.Add(rm.GetString("comboBox2.Items2"));
            comboBox2.Items.Add(rm.GetString("comboBox2.Items3"));
            comboBox2.Items.Add(rm.GetString("comboBox2.Items4"));
            comboBox2.Items.Add(rm.GetString("comboBox2.Items5"));
            // This selection replaces the text assigned to comboBox2 just above. After a language
            // switch the combo shows entry 0, not the last value read from the device.
            comboBox2.SelectedIndex = 0;
            Column5.HeaderText = rm.GetString("Column5.HeaderText");
            Column6.HeaderText = rm.GetString("Column6.HeaderText");
            Column7.HeaderText = rm.GetString("Column7.HeaderText");
            Column8.HeaderText = rm.GetString("Column8.HeaderText");
            Column9.HeaderText = rm.GetString("Column9.HeaderText");


        }

        private void UpdateMainFormToolBarLanguage(ResourceManager rm)
        {

        }

        private void 退出ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }


        private void dataGridView2_ai_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }


        /// <summary>
        /// Copies the shared fields doval, dival, aival, comm_cnt, errmsg and err_cnt into the
        /// controls on every tick. The display therefore shows those values as they were at the
        /// last tick.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            ShowDO(doval);

            ShowDI(dival);
            ShowAI(aival);    //显示
            label24_commcnt.Text = System.Convert.ToString(comm_cnt);
            label24_errinfo.Text = errmsg;
            label25_errcnt.Text = System.Convert.ToString(err_cnt);
            // Update forces the invalidated areas to repaint now, instead of waiting for the
            // message loop.
            this.Update();
        }

        private void textBox1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Reads the serial relay settings: five holding registers starting at 1000, then register
        /// 1005 on its own. Both reads happen while mut is held.
        /// </summary>
        private void button10_Click(object sender, EventArgs e)
        {
            // Without an open port, the handler returns before taking mut, so the early exit needs
            // no release.
            if (!CurSerialPort.IsOpen)
            {
                MessageBox.Show("串口未打开！");

                return;
            }
            // ReleaseMutex sits after the catch, so the mutex is released even when a read or a UI
            // assignment throws.
            mut.WaitOne();
            try
            {
                ushort reg = 1000;
                ushort[] indata = new ushort[5];
                for (int i = 0; i < indata.Length; i++)
                {
                    indata[i] = 0;
                }
                // The zero-filled array is replaced by whatever ReadHold_WithLog returns; it only
                // fixes the requested count at 5.
                indata = ReadHold_WithLog(Convert.ToByte(txtaddr.Text), reg, Convert.ToUInt16(indata.Length));
                // Convert.ToBoolean of the length is true for any non-empty result. Index 0
                // (register 1000) goes to comboBox1, 1 to comboBox6_par, 2 to the relay address
                // box and 3 to comboBox2; index 4 is not shown. A value at or beyond a combo's
                // item count throws ArgumentOutOfRangeException, which skips the remaining
                // assignments.
                if (Convert.ToBoolean(indata.Length))
                {
                    comboBox1.SelectedIndex = indata[0];
                    textBox1_serialrelay_addr.Text = indata[2].ToString();
                    comboBox2.SelectedIndex = indata[3];
                    comboBox6_par.SelectedIndex = indata[1];
                }

                reg = 1005;
                ushort[] data_1005 = ReadHold_WithLog(Convert.ToByte(txtaddr.Text), reg, 1);
                // The value 0x55AA locks comboBox5 at its first entry. Otherwise bit 8 picks the
                // entry: 0x0101 has 0x0100 set and selects entry 1, while 0x0001 selects entry 0.
                if (data_1005[0] == 0x55AA)
                {
                    comboBox5.SelectedIndex = 0;
                    comboBox5.Enabled = false;
                }

                else
                {
                    comboBox5.Enabled = true;
                    comboBox5.SelectedIndex = (data_1005[0] & 0x0100) == 0x0100 ? 1 : 0;

                }


            }
            catch (System.Exception eq)
            {
                MessageBox.Show(eq.Message);
            }
            mut.ReleaseMutex();
        }

        /// <summary>
        /// Writes back the settings button10 reads, one register per request, in the order 1000,
        /// 1001, 1002, 1003 and then 1005 if allowed. Each write is followed by a 100 ms pause,
        /// which blocks the UI thread for about half a second in total.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            if (!CurSerialPort.IsOpen)
            {

                MessageBox.Show("串口未打开！");
                return;
            }
            try
            {
                ushort reg = 1000;
                ushort[] outdata = new ushort[1];
                // A SelectedIndex of -1 (nothing selected) makes Convert.ToUInt16 throw
                // OverflowException. Any later failure leaves the earlier registers already
                // written.
                outdata[0] = Convert.ToUInt16(comboBox1.SelectedIndex);

                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);
                System.Threading.Thread.Sleep(100);

                reg = 1001;
                outdata[0] = Convert.ToUInt16(comboBox6_par.SelectedIndex);
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);
                System.Threading.Thread.Sleep(100);

                reg = 1002;
                // The address text must parse as a number from 0 to 65535, or the remaining writes
                // are skipped.
                outdata[0] = Convert.ToUInt16(textBox1_serialrelay_addr.Text);
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);
                System.Threading.Thread.Sleep(100);

                reg = 1003;
                outdata[0] = Convert.ToUInt16(comboBox2.SelectedIndex);
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);
                System.Threading.Thread.Sleep(100);

                // Register 1005 is read again right before writing. The write happens only when
                // the device does not hold 0x55AA, so a locked value is never overwritten.
                if (comboBox5.Enabled)
                {
                    reg = 1005;
                    ushort[] data_1005 = ReadHold_WithLog(Convert.ToByte(txtaddr.Text), reg, 1);
                    System.Threading.Thread.Sleep(100);

                    if (data_1005[0] == 0x55AA)
                    {
                        comboBox5.SelectedIndex = 0;
                        comboBox5.Enabled = false;
                    }

                    else
                    {
                        comboBox5.Enabled = true;
                        reg = 1005;
                        // Entry 1 writes 0x0100 (256) and entry 0 writes 0. The whole register is
                        // replaced, so any other bits the device held there become 0.
                        outdata[0] = Convert.ToUInt16(comboBox5.SelectedIndex == 1 ? 0x0100 : 0);
                        WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);
                        System.Threading.Thread.Sleep(100);
                    }



                }
            }
            catch (System.Exception eq)
            {
                MessageBox.Show(eq.Message);
            }

        }

        private void button11_Click(object sender, EventArgs e)
        {

        }

        private void button12_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Tabs can be changed only while comboBox_model shows one of the eight listed models; any
        /// other model cancels the switch.
        /// </summary>
        private void tabControl1_Selecting(object sender, TabControlCancelEventArgs e)
        {
            switch (comboBox_model.SelectedItem.ToString())
            {
                case "IO222-E":
                case "IO222-C":
                case "CS-02TR-E":
                case "CS-02TR-C":
                case "IO444-E":
                case "IO444-C":
                case "CS-04TR-E":
                case "CS-04TR-C":
                    e.Cancel = false;
                    break;
                default:
                    e.Cancel = true;
                    break;

            }

            // This runs after the model check, so the first tab can always be selected whatever
            // model is chosen.
            if (e.TabPageIndex == 0)
            {
                e.Cancel = false;
            }

        }

        /// <summary>
        /// Re-enables the port controls on every change of the check state, whether the box was
        /// checked or cleared.
        /// </summary>
        private void checkBox1_eth_CheckedChanged(object sender, EventArgs e)
        {
            cbxPortNum.Enabled = true;
            cbxBaudRate.Enabled = true;
            comboBox_parity.Enabled = true;
        }

        private void comboBox_parity_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Same as the Chinese handler, but with the neutral "en" culture.
        /// </summary>
        private void 英文ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            UpdateMainFormUILanguage();
        }


        /// <summary>
        /// A count of 0 skips the read. A conversion or read error is shown, and the display stays
        /// as it was.
        /// </summary>
        private void button13_Click(object sender, EventArgs e)
        {
            try
            {
                if (Convert.ToInt16(txtDINum.Text) != 0)
                {
                    // The count is checked with ToInt16 but passed with ToUInt16, so a negative
                    // count passes the zero check and then throws in the read call. Reading always
                    // starts at discrete input 0.
                    bool[] data = ReadDI_WithLog(Convert.ToByte(txtaddr.Text), 0, Convert.ToUInt16(txtDINum.Text));
                    ShowDI(data);

                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Each byte becomes two uppercase hex digits and a space; {0x01, 0xAB} gives "01 AB " with
        /// a trailing space, and an empty array gives "".
        /// </summary>
        private string byteArraytoString(byte[] holddata)
        {
            string data_str = "";
            for (int n = 0; n < holddata.Length; n++)
            {
                data_str = data_str + string.Format("{0:X2} ", holddata[n]);
            }
            return data_str;

        }

        /// <summary>
        /// Packs the flags eight per byte, rounding up: 10 flags need 10/8 = 1 byte plus 1 for the
        /// remainder, so 2 bytes. An empty array returns an empty array.
        /// </summary>
        private byte[] boolarray2bytearray(bool[] coildata)
        {
            byte[] bytedata = new byte[coildata.Length / 8 + (coildata.Length % 8 > 0 ? 1 : 0)];

            int datatmp = 0;

            for (int i = 0; i < bytedata.Length; i++)
            {
                datatmp = 0;    //清除数值
                for (int j = 0; j < 8 && i * 8 + j < coildata.Length; j++)
                {
                    // Element i*8+j lands in bit j of byte i, least significant bit first. For
                    // example, {true, false, true} gives 1 + 4 = 0x05. The sum never exceeds 255,
                    // so ToByte cannot overflow.
                    datatmp = datatmp + ((coildata[i * 8 + j] ? 1 : 0) << j);//将bool值转换成01值，和移位，成为bit数据
                }

                bytedata[i] = Convert.ToByte(datatmp);
            }
            return bytedata;
        }
        /// <summary>
        /// Each 16-bit value is written high byte first, which is the byte order Modbus uses for
        /// registers. 0x1234 gives "12 34 ".
        /// </summary>
        private string U16ArraytoString(ushort[] holddata)
        {
            string data_str = "";
            for (int n = 0; n < holddata.Length; n++)
            {
                data_str = data_str + string.Format("{0:X2} ", ((holddata[n] >> 8) & 0xFF));
                data_str = data_str + string.Format("{0:X2} ", (holddata[n] & 0xFF));
            }
            return data_str;

        }

        /// <summary>
        /// Reads textBox_AInum input registers starting at address 0. A negative count makes the
        /// array allocation throw OverflowException, which the catch reports.
        /// </summary>
        private void button14_Click(object sender, EventArgs e)
        {
            try
            {
                if (Convert.ToInt16(textBox_AInum.Text) != 0)
                {
                    ushort[] data = new ushort[Convert.ToInt16(textBox_AInum.Text)];
                    for (int i = 0; i < data.Length; i++)
                    {
                        data[i] = 0;
                    }
                    // With the port closed, the zero-filled array is shown instead, so the analog
                    // display is cleared to zeros rather than left unchanged.
                    if (CurSerialPort.IsOpen)
                    {
                        data = ReadInput_WithLog(Convert.ToByte(txtaddr.Text), 0, Convert.ToUInt16(data.Length));
                    }
                    ShowAI(data);

                }
            }
            catch (System.Exception eq)
            {
                MessageBox.Show(eq.Message);
            }

        }

        private void textBox2_DoubleClick(object sender, EventArgs e)
        {

        }

        private void button15_Click(object sender, EventArgs e)
        {
            // Every later request parses txtaddr at call time, so this value becomes the slave
            // address for the following reads and writes.
            txtaddr.Text = "254";
        }

        private void richTextBox1_TextChanged(object sender, EventArgs e)
        {

        }

        private void richTextBox1_MouseDoubleClick(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Buttons 16 to 19 act as tabs: each brings its own group box to the front (16 for
        /// groupBox8, 17 for groupBox12, 18 for groupBox11, 19 for groupBox10). Each also paints
        /// itself dark blue with white text and resets the other three to white with black text.
        /// </summary>
        private void button17_Click(object sender, EventArgs e)
        {
            groupBox12.BringToFront();
            button17.BackColor = Color.FromArgb(49, 66, 108);
            button16.BackColor = Color.White;
            button18.BackColor = Color.White;
            button19.BackColor = Color.White;

            button17.ForeColor = Color.White;
            button16.ForeColor = Color.Black;
            button18.ForeColor = Color.Black;
            button19.ForeColor = Color.Black;
        }

        private void button19_Click(object sender, EventArgs e)
        {
            groupBox10.BringToFront();
            button19.BackColor = Color.FromArgb(49, 66, 108);
            button17.BackColor = Color.White;
            button18.BackColor = Color.White;
            button16.BackColor = Color.White;

            button19.ForeColor = Color.White;
            button17.ForeColor = Color.Black;
            button18.ForeColor = Color.Black;
            button16.ForeColor = Color.Black;
        }

        private void button18_Click(object sender, EventArgs e)
        {
            groupBox11.BringToFront();
            button18.BackColor = Color.FromArgb(49, 66, 108);
            button17.BackColor = Color.White;
            button16.BackColor = Color.White;
            button19.BackColor = Color.White;

            button18.ForeColor = Color.White;
            button17.ForeColor = Color.Black;
            button16.ForeColor = Color.Black;
            button19.ForeColor = Color.Black;
        }

        private void button16_Click(object sender, EventArgs e)
        {
            groupBox8.BringToFront();
            button16.BackColor = Color.FromArgb(49, 66, 108);
            button17.BackColor = Color.White;
            button18.BackColor = Color.White;
            button19.BackColor = Color.White;

            button16.ForeColor = Color.White;
            button17.ForeColor = Color.Black;
            button18.ForeColor = Color.Black;
            button19.ForeColor = Color.Black;
        }

        /// <summary>
        /// Reads ten holding registers, 1000 to 1009. Index 0 goes to comboBox_sbaud, 2 to
        /// textBox_swaddr, 3 to comboBox_bound, 5 to comboBox_mode, 7 to textBox_setupi and 9 to
        /// textBox_tout; the other registers are read but not shown.
        /// </summary>
        private void button25_Click(object sender, EventArgs e)   // load serial settings
        {
            if (!CurSerialPort.IsOpen)
            {

                MessageBox.Show("串口未打开！");
                return;
            }

            try
            {
                ushort reg = 1000;
                ushort[] outdata = new ushort[10];
                for (int i = 0; i < outdata.Length; i++)
                {
                    outdata[i] = 0;
                }
                outdata = ReadHold_WithLog(Convert.ToByte(txtaddr.Text), reg, Convert.ToUInt16(outdata.Length));
                // Same non-empty check as button10. An out-of-range index for any combo stops the
                // remaining assignments.
                if (Convert.ToBoolean(outdata.Length))
                {
                    textBox_swaddr.Text = outdata[2].ToString();
                    comboBox_sbaud.SelectedIndex = outdata[0];
                    comboBox_mode.SelectedIndex = outdata[5];
                    textBox_setupi.Text = outdata[7].ToString();
                    textBox_tout.Text = outdata[9].ToString();
                    comboBox_bound.SelectedIndex = outdata[3];

                }

            }
            catch (System.Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void groupBox5_Enter(object sender, EventArgs e)
        {

        }

        private void 英文ToolStripMenuItem_Click_1(object sender, EventArgs e)
        {

        }

        private void englishToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
            UpdateMainFormUILanguage();
        }



        /// <summary>
        /// Resetting rx_line makes the next logged line start numbering from 0.
        /// </summary>
        private void button24_Click(object sender, EventArgs e)
        {
            listBox1.Items.Clear();
            rx_line = 0;
        }

        /// <summary>
        /// The path is created for this single fill and disposed by the using block afterwards.
        /// </summary>
        public static void FillRoundRectangle(Graphics g, Brush brush, Rectangle rect, int cornerRadius)
        {
            using (GraphicsPath path = CreateRoundedRectanglePath(rect, cornerRadius))
            {
                g.FillPath(brush, path);
            }
        }

        /// <summary>
        /// Traces the outline clockwise from the top-left, using quarter arcs whose bounding
        /// squares are 2*cornerRadius on a side, at start angles 180, 270, 0 and 90. Straight lines
        /// join the arcs, and CloseFigure joins the last point back to the first. With the 40x20
        /// rectangle and radius 10 used below, the diameter equals the height, so the ends become
        /// semicircles. The caller must dispose the returned path.
        /// </summary>
        internal static GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
        {
            GraphicsPath roundedRect = new GraphicsPath();
            roundedRect.AddArc(rect.X, rect.Y, cornerRadius * 2, cornerRadius * 2, 180, 90);
            roundedRect.AddLine(rect.X + cornerRadius, rect.Y, rect.Right - cornerRadius * 2, rect.Y);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y, cornerRadius * 2, cornerRadius * 2, 270, 90);
            roundedRect.AddLine(rect.Right, rect.Y + cornerRadius * 2, rect.Right, rect.Y + rect.Height - cornerRadius * 2);
            roundedRect.AddArc(rect.X + rect.Width - cornerRadius * 2, rect.Y + rect.Height - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 0, 90);
            roundedRect.AddLine(rect.Right - cornerRadius * 2, rect.Bottom, rect.X + cornerRadius * 2, rect.Bottom);
            roundedRect.AddArc(rect.X, rect.Bottom - cornerRadius * 2, cornerRadius * 2, cornerRadius * 2, 90, 90);
            roundedRect.AddLine(rect.X, rect.Bottom - cornerRadius * 2, rect.X, rect.Y + cornerRadius * 2);
            roundedRect.CloseFigure();
            return roundedRect;
        }

        /// <summary>
        /// Owner-draws the check box as a fixed 40x20 pixel switch, whatever the control's size.
        /// When checked it draws a dark blue track with a white knob on the right. When not checked
        /// it draws a silver track with the knob on the left. The caption is drawn in white at (60,
        /// 6).
        /// </summary>
        private void RectangleCheckBoxButton(object sender, PaintEventArgs e)
        {
            CheckBox Cbk = (CheckBox)sender;

            Graphics g = e.Graphics;
            // BackColor here belongs to the form, not to the check box, because it is unqualified
            // inside Frmmain.
            g.Clear(BackColor);

            Rectangle r = new Rectangle(0, 0, 40, 20);

            g.SmoothingMode = SmoothingMode.AntiAlias;

            if (Cbk.Checked)
            {
                using (Brush brush = new SolidBrush(Color.FromArgb(49, 66, 108)))
                    FillRoundRectangle(g, brush, r, 10);
                using (Pen pen = new Pen(Color.FromArgb(255, 255, 255)))
                {
                    // The knob is 16x16 with radius 8, so it is a circle. At x = 22 it ends at 38,
                    // leaving a 2 px margin inside the 40 px track, the same inset as x = 2 on the
                    // left.
                    FillRoundRectangle(g, Brushes.White, new Rectangle(22, 2, 16, 16), 8);
                }
            }
            else
            {
                using (Pen pen = new Pen(Color.FromArgb(255, 255, 255)))
                {
                    FillRoundRectangle(g, Brushes.Silver, r, 10);
                    FillRoundRectangle(g, Brushes.White, new Rectangle(2, 2, 16, 16), 8);
                }
            }

            // The font is created and disposed for each paint, using the family name exactly as
            // written.
            using (Font fn = new Font("cablri", 12F))
                g.DrawString(((CheckBox)sender).Text, fn, Brushes.White, new PointF(60F, 6F));
        }

        private void button11_Click_1(object sender, EventArgs e)
        {

        }

        private void button11_Paint(object sender, PaintEventArgs e)
        {

        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {

        }

        private void checkBox1_Paint(object sender, PaintEventArgs e)
        {
            RectangleCheckBoxButton(sender, e);
        }

        /// <summary>
        /// The button's own caption is the state that log_linetxrx reads, toggled within whichever
        /// language is showing. The Chinese pair never matches the English test below, so only one
        /// of the two blocks changes the text.
        /// </summary>
        private void button20_Click(object sender, EventArgs e)
        {
            if (button20.Text == "显示行号")
            {
                button20.Text = "不显示行号";
            }
            else if (button20.Text == "不显示行号")
            {
                button20.Text = "显示行号";
            }

            if (button20.Text == "Show line number")
            {
                button20.Text = "Hide line number";
            }
            else if (button20.Text == "Hide line number")
            {
                button20.Text = "Show line number";
            }
        }

        /// <summary>
        /// Writes six registers one request at a time, in the order 1002, 1005, 1007, 1009, 1003,
        /// 1000, with no pause between them. A parse error or failed write stops the rest, and
        /// registers written before it keep their new values.
        /// </summary>
        private void button26_Click(object sender, EventArgs e)
        {
            try
            {
                ushort[] outdata = new ushort[1];
                ushort reg = 1002;
                outdata[0] = Convert.ToUInt16(textBox_swaddr.Text);
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);

                reg = 1005;
                outdata[0] = Convert.ToUInt16(comboBox_mode.SelectedIndex);
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);

                reg = 1007;
                outdata[0] = Convert.ToUInt16(textBox_setupi.Text);
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);

                reg = 1009;
                outdata[0] = Convert.ToUInt16(textBox_tout.Text);
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);

                reg = 1003;
                outdata[0] = Convert.ToUInt16(comboBox_bound.SelectedIndex);
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);

                reg = 1000;
                outdata[0] = Convert.ToUInt16(comboBox_sbaud.SelectedIndex);
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), reg, outdata);





            }
            catch (System.Exception eq)
            {
                MessageBox.Show(eq.Message);
            }



        }

        /// <summary>
        /// A non-numeric port, or one outside 0–65535, throws after the server address has
        /// already been written; the catch shows its message, and the writes after it are skipped.
        /// </summary>
        private void button27_Click(object sender, EventArgs e)
        {
            try
            {
                // Each WriteHold_WithLog call is a separate request to a register block named by
                // the fields mqtt_addr, mqtt_port, mqtt_name, mqtt_pass and mqtt_key.
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), mqtt_addr, StringToUshort(textBox1_serveraddr.Text));
                ushort[] senddata = new ushort[1];
                senddata[0] = Convert.ToUInt16(textBox1_serport.Text);
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), mqtt_port, senddata);


                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), mqtt_name, StringToUshort(textBox1_mqttid.Text));
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), mqtt_pass, StringToUshort(textBox1_devsecret.Text));
                WriteHold_WithLog(Convert.ToByte(txtaddr.Text), mqtt_key, StringToUshort(textBox1_productkey.Text));
            }
            catch (System.Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        private void groupBox3_Enter(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Builds the prefix for one log line. The line number is included when button20 shows its
        /// "show" caption, and the TX/RX tag when button21 shows its "show" caption. rx_line
        /// advances on every call even when the number is hidden. For example, with rx_line 3 and
        /// both options on, the result is "3 | TX | ".
        /// </summary>
        private string log_linetxrx(string rxtx)
        {
            string data_str = "";
            if (button20.Text == "显示行号" || button20.Text == "Show line number")
            {
                data_str += rx_line.ToString() + " | ";
            }
            if (button21.Text == "显示TX/RX" || button21.Text == "Show TX/RX")
            {
                data_str += rxtx + " | ";
            }
            rx_line++;
            return data_str;
        }

        /// <summary>
        /// Reopens the port with the settings currently in the UI, writes the hex frame from
        /// textBox3, and logs whatever reply has arrived 200 ms later. An exception from the baud
        /// rate parse, the parity parse, Open or Write is shown, and timer1 starts again.
        /// </summary>
        private void button22_Click(object sender, EventArgs e)  // send and receive
        {
            // The outer catch does not rethrow, so timer1 is always started again at the end, even
            // after an error.
            timer1.Stop();
            try
            {
                if (CurSerialPort.IsOpen)
                {
                    CurSerialPort.Close();
                }
                CurSerialPort.PortName = cbxPortNum.Text.Trim();
                CurSerialPort.BaudRate = int.Parse(cbxBaudRate.Text);
                CurSerialPort.DataBits = 8;
                // Enum.Parse matches the combo text against Parity member names such as None, Odd
                // or Even, case-sensitively by default. Any other text throws and cancels the
                // send.
                CurSerialPort.Parity = (Parity)Enum.Parse(typeof(Parity), comboBox_parity.Text);
                CurSerialPort.StopBits = StopBits.One;
                String sen = textBox3.Text;
                sen = sen.ToUpper();
                // Spaces are removed before conversion, so "01 03 00 00" becomes "01030000".
                string newString = sen.Replace(" ", "");
                byte[] outdata = StringToByteArray(newString);           //转数据
                CurSerialPort.Open();
                listBox1.Items.Add(log_linetxrx("TX") + textBox3.Text);
                this.Update();
                CurSerialPort.Write(outdata, 0, outdata.Length);         //发送数据
                // Only bytes that have arrived within this fixed 200 ms wait are read and logged.
                System.Threading.Thread.Sleep(200);
                try
                {
                    // If nothing has arrived, BytesToRead is 0, Read returns 0 and no RX line is
                    // added. Any error while reading or updating the history is silently ignored.
                    byte[] indata = new byte[CurSerialPort.BytesToRead];
                    if (CurSerialPort.Read(indata, 0, indata.Length) > 0)
                    {
                        listBox1.Items.Add(log_linetxrx("RX") + byteArraytoString(indata)); //显示
                    }
                    // The history is kept newest first. One insert per new frame followed by removing
                    // index 10 keeps it at most 10 entries.
                    if (!comboBox4.Items.Contains(sen))
                    {
                        // The history stores the uppercased text with its original spacing, so the
                        // same frame typed with different spaces is kept as a separate entry.
                        comboBox4.Items.Insert(0, sen);
                    }
                    if (comboBox4.Items.Count > 10)
                    {
                        comboBox4.Items.RemoveAt(10);
                    }
                }
                catch (Exception)
                {

                }
                //发送完成后关闭串口，再打开串口

                CurSerialPort.Close();
                // The port is left open with the settings just applied from the UI.
                CurSerialPort.Open();
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
            timer1.Start();
        }

        /// <summary>
        /// Uppercases the typed hex and strips its spaces, computes a CRC over the resulting bytes,
        /// appends the CRC low byte first, and rewrites the box with a space before every byte.
        /// </summary>
        private void button23_Click(object sender, EventArgs e) //add crc
        {
            string sen = textBox3.Text;
            sen = sen.ToUpper();
            sen = sen.Replace(" ", "");
            if ((sen.Length % 2) != 0)
            {
                // An odd digit count gets a trailing "0", so "ABC" becomes "ABC0" and the last
                // typed digit turns into a high nibble.
                sen = sen.Insert(sen.Length, "0");
            }
            byte[] sendarraydata = StringToByteArray(sen);           //转数据
            ushort crc_u16 = Cal_Crc16(sendarraydata, Convert.ToUInt16(sendarraydata.Length));      //需要校验的数据
            byte[] crcdata = new byte[2];
            // crcdata[0] holds the low byte and is appended first. For example, 0x1234 is appended
            // as "34 12 ".
            crcdata[1] = Convert.ToByte((crc_u16 >> 8) & 0xfF);
            crcdata[0] = Convert.ToByte(crc_u16 & 0xfF);

            sen = sen + byteArraytoString(crcdata);
            sen = sen.Replace(" ", "");
            // Counting down from the string length in steps of 2, a space is inserted at each even
            // offset, including 0. "0103" becomes "0103 ", then "01 03 ", then " 01 03 ", with a
            // leading and a trailing space.
            for (int i = sen.Length; i >= 0; i -= 2)
            {
                sen = sen.Insert(i, " ");
            }
            textBox3.Text = sen;
            this.Update();
        }

        /// <summary>
        /// Table-driven CRC starting from 0xFFFF, consuming len bytes from ptr[0]. For each byte,
        /// the low byte of crc XORed with the data byte indexes crc_table, and that entry is XORed
        /// with crc shifted right by 8. A len of 0 returns 0xFFFF, and a len larger than the array
        /// throws IndexOutOfRangeException.
        /// </summary>
        private ushort Cal_Crc16(byte[] ptr, ushort len)
        {
            ushort crc;
            int i = 0;
            crc = 0xFFFF;
            while (len-- > 0)
            {
                int index = (crc ^ ptr[i++]) & 0xFF;
                var a = crc_table[index];
                crc = Convert.ToUInt16(a ^ (crc >> 8));
            }

            return crc;
        }
    }
}
