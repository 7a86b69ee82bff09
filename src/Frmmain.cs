/*
 * A Windows Forms window that drives a Modbus RTU device over a serial port and logs each frame it
 * sends as hex text. Frmmain_Load fills the port list, calls GetJsonParam to load config.json and
 * then builds the DO check boxes, DI buttons and AI grid from those settings. btnopen_Click
 * configures and opens CurSerialPort, which master has wrapped since the constructor, then saves
 * the chosen settings and starts timer1. Clicks on DO boxes go through btnDO_Click to OpenDO or
 * CloseDO, which write coils or holding registers. Coil writes pass through WriteCoil_WithLog,
 * which holds mut around the bus call and adds TX and RX lines to listBox1 by way of Log_Process.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.IO;
using System.Linq;
using System.IO.Ports;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using Modbus.Device;
using Newtonsoft.Json.Linq;
using Modbus.IO;
using System.Diagnostics.Eventing.Reader;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms.VisualStyles;
using System.Runtime.CompilerServices;
using System.Runtime.Hosting;
using System.Data.Common;
using System.Net.Sockets;
using Newtonsoft.Json;
using MSScriptControl;
using System.Runtime.ConstrainedExecution;
using System.Xml.Linq;

namespace Client
{
    public partial class Frmmain : Form
    {
        //串口和Modbus主站
        private SerialPort CurSerialPort = new SerialPort();
        /// <summary>
        /// Created once in the constructor over CurSerialPort, before the port has a name or is
        /// open; btnopen_Click later configures and opens that same port object and then sets this
        /// master's transport timeouts.
        /// </summary>
        private ModbusSerialMaster master;
        // Taken around every master call of the polling loop and of the *_WithLog methods.
        private Mutex mut = new Mutex();
        //轮询结果，由定时器显示 (DO starts all off, as Frmmain_Load shows it)
        private bool[] doval = new bool[32];
        private bool[] dival;
        private ushort[] aival;
        private int comm_cnt = 0;
        private int err_cnt = 0;
        private string errmsg = "";
        /// <summary>
        /// Counts the lines Log_Process has added to listBox1, TX and RX alike; it is shown as a
        /// prefix when line numbers are enabled and is never reset here.
        /// </summary>
        private int rx_line = 0;
        /// <summary>
        /// Captured as the window's ClientSize at the end of Frmmain_Load.
        /// </summary>
        private Size beforedialog;
        //config.json中的寄存器地址
        private UInt16 mqtt_addr, mqtt_port, mqtt_name, mqtt_pass, mqtt_key, mqtt_sub, mqtt_pub, mqtt_len, node_addr, logic_addr;
        //AI转换公式
        private string[] aistr = new string[4];
        //硬件型号列表
        private List<string> namelist = new List<string>();
        /// <summary>
        /// These lists run parallel by index to namelist and to the items of comboBox_model, so
        /// index k in each refers to the same ModelList entry; each keeps one comma field as
        /// trimmed text.
        /// </summary>
        private List<string> dolist = new List<string>();
        private List<string> ailist = new List<string>();
        private List<string> dilist = new List<string>();
        private List<string> aolist = new List<string>();
        /// <summary>
        /// True when the sixth field of a ModelList entry contains "net".
        /// </summary>
        private List<bool> netlist = new List<bool>();
        // CRC-16/Modbus table, reflected polynomial 0xA001: entry n is the CRC of the byte n.
        private static readonly ushort[] crc_table = Enumerable.Range(0, 256).Select(n =>
        {
            int crc = n;
            for (int bit = 0; bit < 8; bit++)
            {
                // Each of the eight steps shifts right and XORs in 0xA001 when the bit shifted out
                // was 1; for n = 1 the value goes A001, F001, D801, CC01, C601, C301, C181 and
                // ends at C0C1.
                crc = ((crc & 1) != 0) ? (crc >> 1) ^ 0xA001 : crc >> 1;
            }
            return (ushort)crc;
        }).ToArray();

        public Frmmain()
        {
            InitializeComponent();
            // The RTU master is bound to the port object only; nothing is sent until btnopen_Click
            // has opened the port.
            master = ModbusSerialMaster.CreateRtu(CurSerialPort);
        }

        /// <summary>
        /// 获取JSON参数
        /// </summary>
        public void GetJsonParam()
        {
            //1.使用StreamReader类来读取文件
            try {
                // Any exception in the body, whether a missing file, bad JSON or a missing key,
                // lands in the catch below, which shows the message; settings after the failing
                // line keep their previous values.
                StreamReader reader = File.OpenText("config.json");
                //2.使用Newtonsoft.Json直接反序列化
                JObject jsonn = (JObject)JToken.ReadFrom(new JsonTextReader(reader));
                reader.Close();

                // The port list is filled in Frmmain_Load before this call, so the saved port name
                // can be matched against the ports present now.
                cbxPortNum.SelectedItem = jsonn["com"].ToString();
                cbxBaudRate.SelectedItem = jsonn["baudl"].ToString();
                txtaddr.Text = jsonn["addr"].ToString();
                // The label holds the timeout text that btnopen_Click later reads as milliseconds
                // for the transport's read and write timeouts.
                label28_timeout.Text = jsonn["timeout"].ToString();

                // Each key holds a register address as text; a key that is absent gives a null
                // token, and the resulting exception ends the load here.
                mqtt_addr = Convert.ToUInt16(jsonn["mqtt_addr"].ToString());
                mqtt_port = Convert.ToUInt16(jsonn["mqtt_port"].ToString());
                mqtt_name = Convert.ToUInt16(jsonn["mqtt_name"].ToString());
                mqtt_pass = Convert.ToUInt16(jsonn["mqtt_pass"].ToString());
                mqtt_key = Convert.ToUInt16(jsonn["mqtt_key"].ToString());
                mqtt_sub = Convert.ToUInt16(jsonn["mqtt_sub"].ToString());
                mqtt_pub = Convert.ToUInt16(jsonn["mqtt_pub"].ToString());
                mqtt_len = Convert.ToUInt16(jsonn["mqtt_len"].ToString());
                node_addr = Convert.ToUInt16(jsonn["node_addr"].ToString());
                logic_addr = Convert.ToUInt16(jsonn["logic_addr"].ToString());


                //AI转换格式
                for (UInt16 i = 0; i < 4; i++)
                {
                    // The keys read are aiformat1 to aiformat4, which fill aistr[0] to aistr[3].
                    aistr[i] = jsonn["aiformat" + (i+1).ToString()].ToString();
                }
                //读取硬件列表
                comboBox_model.Items.Clear();
                namelist.Clear();
                dolist.Clear();
                ailist.Clear();
                dilist.Clear();
                aolist.Clear();
                netlist.Clear();
                // ModelList is treated as an object whose keys are "0", "1", "2" and so on; the
                // loop counts its children and then looks each one up by index, so the keys must
                // run without gaps from "0".
                for (UInt16 i = 0; i < jsonn["ModelList"].ToList().Count; i++)
                {
                    // An entry such as "M1, 8, 4, 8, 2, net" splits into name M1, DO 8, AI 4, DI
                    // 8, AO 2 and a net flag of true; an entry with fewer than six fields raises
                    // IndexOutOfRangeException.
                    string[] temp = jsonn["ModelList"][i.ToString()].ToString().Split(',');
                    namelist.Add(temp[0].Trim());
                    dolist.Add(temp[1].Trim());
                    ailist.Add(temp[2].Trim());
                    dilist.Add(temp[3].Trim());
                    aolist.Add(temp[4].Trim());

                    if (temp[5].Trim().Contains("net"))
                    {
                        netlist.Add(true);
                    }
                    else
                    {
                        netlist.Add(false);
                    }
                    
                    comboBox_model.Items.Add(temp[0].Trim());
                }
                // Sets the saved model name as the combo text; Frmmain_Load then runs
                // comboBox_model_SelectedIndexChanged.
                comboBox_model.Text = jsonn["model"].ToString();
                //模式转换
                comboBox2.Items.Clear();
                // 工作模式 uses the same numbered-key layout as ModelList, and its values become the
                // items of comboBox2.
                for (UInt16 i = 0; i < jsonn["工作模式"].ToList().Count; i++)
                {
                    comboBox2.Items.Add(jsonn["工作模式"][i.ToString()].ToString());
                }

                //暂时的中英切换
                if (jsonn["lang"].ToString()=="en")
                {
                    // The UI culture is changed on the current thread before
                    // UpdateMainFormUILanguage is called.
                    Thread.CurrentThread.CurrentUICulture = new CultureInfo("en");
                    UpdateMainFormUILanguage();
                    toolStripMenuItem1.Visible = false;
                    englishToolStripMenuItem.Visible = false;
                    关于ToolStripMenuItem.Visible = false;
                }
            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// 保存JSON参数: the settings a user changes in the window; every other key stays.
        /// </summary>
        public void WriteJsonParam()
        {
            // Reads, changes and rewrites the whole file; exceptions are not caught here, and
            // btnopen_Click calls this inside its own try.
            JObject jsonn = JObject.Parse(File.ReadAllText("config.json"));
            jsonn["com"] = cbxPortNum.Text.Trim();
            jsonn["baudl"] = cbxBaudRate.Text;
            jsonn["addr"] = txtaddr.Text;
            jsonn["model"] = comboBox_model.Text;
            // JObject.ToString writes indented JSON, so the file is reformatted on every save.
            File.WriteAllText("config.json", jsonn.ToString());
        }

        /// <summary>
        /// 更新产品型号列表
        /// </summary>
        public void refresh_model()
        {
           

        }
        /// <summary>
        /// 窗体事件回调
        /// </summary>
        private void Frmmain_Load(object sender, EventArgs e)
        {
            //串口下拉菜单初始化
            string[] ports = SerialPort.GetPortNames();
            // Ports are sorted by name, for example COM1, COM10, COM3, before they become combo
            // items.
            Array.Sort(ports);
            cbxPortNum.Items.AddRange(ports);
             
            // Must come before the AI grid is built, because the grid reads aistr and the DO and
            // DI setup assumes the combos are filled.
            GetJsonParam();

            // The title is tested for "VELBEVEX-IO" further down to choose the report modes in
            // comboBox_mode.
            this.Text = "VELBEVEX-IO V" + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            //初始化DO按键的Tag
            CheckBox[] cbs = { checkBox1, checkBox2, checkBox3, checkBox4, checkBox5, checkBox6, checkBox7, checkBox8, checkBox9, checkBox10,
                checkBox11, checkBox12, checkBox13, checkBox14, checkBox15, checkBox16, checkBox17, checkBox18, checkBox19, checkBox20,
                checkBox21, checkBox22, checkBox23, checkBox24, checkBox25, checkBox26, checkBox27, checkBox28, checkBox29, checkBox30,
                checkBox31, checkBox32 };
            // Tags hold 0 to 31; btnDO_Click adds 1 to get channel 1 to 32.
            for (int i = 0; i < 32; i++)
            {
                cbs[i].Tag = i.ToString();
                // MouseClick fires only for mouse clicks, so setting Checked in code, as ShowDO is
                // given the values to do, sends nothing to the device.
                cbs[i].MouseClick += new MouseEventHandler(btnDO_Click);
            }

            //初始化DO和DI
            bool[] dobuff = new bool[32];
            // A new bool array is already all false; the loop only restates that.
            for (int i = 0; i < dobuff.Length; i++)
            {
                dobuff[i] = false;
            }
            // The same all-off array is passed for both DO and DI.
            ShowDO(dobuff);
            ShowDI(dobuff);

            //设置groupbox位置
            Point boxlocation = new Point(groupBox8.Location.X, groupBox8.Location.Y);
            // The four group boxes share one position, and BringToFront on groupBox8 decides which
            // of them is visible at start.
            groupBox10.Location = boxlocation;
            groupBox11.Location = boxlocation;
            groupBox12.Location = boxlocation;
            groupBox8.BringToFront();

            // Column sorting is turned off so that row order always matches channel order.
            for (UInt16 i = 0; i < dataGridView1.Columns.Count; i++)
            {
                dataGridView1.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            }
            for (UInt16 i = 0; i < dataGridView2.Columns.Count; i++)
            {
                dataGridView2.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            // The running height starts at the header height and grows by each row added below.
            int height_total_ai = dataGridView2_ai.ColumnHeadersHeight;
            for (int i = 0; i < dataGridView2_ai.RowCount; i++)
            {
                dataGridView2_ai.Rows.Clear();
            }
            // textBox_AInum must hold a number from 0 to 4, since each row reads aistr[i] and
            // aistr has four entries.
            for (UInt16 i = 0; i < Convert.ToUInt16(textBox_AInum.Text); i++)
            {
                DataGridViewRow tempRow = new DataGridViewRow();
                DataGridViewTextBoxCell tempCell = new DataGridViewTextBoxCell();

                tempCell.Value = "AD Input-"+(i + 1).ToString();
                tempRow.Cells.Add(tempCell);

                tempCell = new DataGridViewTextBoxCell();
                tempCell.Value = "--";
                tempRow.Cells.Add(tempCell);

                tempCell = new DataGridViewTextBoxCell();
                tempCell.Value = "--";
                tempRow.Cells.Add(tempCell);

                tempCell = new DataGridViewTextBoxCell();
                // The fourth cell shows the AI conversion formula read from config.json for that
                // channel.
                tempCell.Value = aistr[i];
                tempRow.Cells.Add(tempCell);

                dataGridView2_ai.Rows.Add(tempRow);
                height_total_ai += dataGridView2_ai.Rows[i].Height;
            }
            // For example, a 23-pixel header and four 22-pixel rows give 23 + 88 + 2 = 113, so
            // every row shows without a scroll bar.
            dataGridView2_ai.Height = height_total_ai + 2;

            for (UInt16 i = 0; i < dataGridView2_ai.Columns.Count; i++)
            {
                dataGridView2_ai.Columns[i].SortMode = DataGridViewColumnSortMode.NotSortable;
            }

            int height_total = dataGridView2.ColumnHeadersHeight;
            // Holds only the header height plus 2, which leaves no room for rows.
            dataGridView2.Height = height_total + 2;

            // SelectedIndex = 0 throws when a combo has no items, and this handler has no try;
            // comboBox2 gets its items from 工作模式 in config.json.
            comboBox3.SelectedIndex = 0;
            comboBox1.SelectedIndex = 0;
            comboBox2.SelectedIndex = 0;
            // Called directly so that the model-dependent setup runs once at start without a user
            // selection.
            comboBox_model_SelectedIndexChanged(sender, e);

            checkBox1_eth_CheckedChanged(sender, e);

            dataGridView2_ai.Font = label36.Font;
            dataGridView1.Font = label36.Font;

            // Recorded after the layout changes above, so it keeps the window's fitted size.
            beforedialog = this.ClientSize;

            // Polling is started here even though the port is still closed; the port only opens in
            // btnopen_Click.
            StartPolling(sender, e);

            
            comboBox_mode.Items.Clear();
            // The title tested here is the one set earlier in this method.
            if (this.Text.Contains("VELBEVEX-IO"))
            {
                comboBox_mode.Items.Add("主动上报-关闭");
                comboBox_mode.Items.Add("主动上报-小智物联云");
            }
            else
            {
                comboBox_mode.Items.Add("使能MQTT");
                comboBox_mode.Items.Add("使能小智物联云");
                comboBox_mode.Items.Add("使能有人云");
                comboBox_mode.Items.Add("使能点点控");
            }
        }

        /// <summary>
        /// 打开串口按钮回调
        /// </summary>
        private void btnopen_Click(object sender, EventArgs e)
        {
            try
            {
                //1判断下拉菜单是否为空，获取串口名
                try
                {
                    // Any exception from the PortName setter is reported as an empty port name and
                    // ends the handler before the port is opened.
                    CurSerialPort.PortName = cbxPortNum.Text.Trim();
                }
                catch (Exception)
                {//没有串口
                    MessageBox.Show("串口号为空！");
                    return;
                }
                //2获取波特率
                try
                {
                    // int.Parse rejects empty or non-numeric text, and that is reported as a bad
                    // baud rate.
                    CurSerialPort.BaudRate = int.Parse(cbxBaudRate.Text);
                }
                catch (Exception)
                {
                    MessageBox.Show("波特率错误！");
                    return;
                }
                //3获取数据格式
                CurSerialPort.DataBits = 8;
                try
                {
                    String s = comboBox_parity.Text;
                    // The combo text must be a Parity enum name such as None, Odd or Even;
                    // Enum.Parse matches case-sensitively here.
                    CurSerialPort.Parity = (Parity)Enum.Parse(typeof(Parity), s);
                    
                }
                catch (Exception)
                {
                    MessageBox.Show("校验错误！");
                    return;
                }
                // Together with DataBits = 8 this fixes the frame at 8 data bits and one stop bit;
                // only parity can be chosen.
                CurSerialPort.StopBits = StopBits.One;
                //4打开串口
                if (CurSerialPort.IsOpen)
                {
                    // An already open port is reported, and the setup below still runs.
                    MessageBox.Show("串口已打开！");
                }
                else
                {
                    // Open throws if the port is missing or in use, and the outer catch shows that
                    // message.
                    CurSerialPort.Open();
                }
                //5设置基本属性
                master.Transport.ReadTimeout = Convert.ToUInt16(label28_timeout.Text);
                // Timeouts are taken from label28_timeout in milliseconds, and Convert.ToUInt16
                // limits them to 0 to 65535; with zero retries every failed request throws at once
                // to its caller.
                master.Transport.Retries = 0;
                master.Transport.WriteTimeout = Convert.ToUInt16(label28_timeout.Text);
                // Runs the model setup again now that the port is open.
                comboBox_model_SelectedIndexChanged(sender, e);
                // Settings are saved only after the port has opened without an exception.
                WriteJsonParam();
                //7 设置交互界面
                btnopen.Enabled = false;
                // The controls for port, baud rate, parity, address and model are then locked
                // until button_close is used, and timer1 starts last.
                btnopen.ForeColor = Color.White;
                button_close.Enabled = true;
                cbxPortNum.Enabled = false;
                cbxBaudRate.Enabled = false;
                comboBox_parity.Enabled = false;
                txtaddr.Enabled = false;
                comboBox_model.Enabled = false;
                //6 开定时器
                timer1.Start();
            }
            catch (Exception ex)
            { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// 清除RTU数据记录
        /// </summary>
        private void btnClear_Click(object sender, EventArgs e)
        {
            textBox3.Clear();
        }

        /// <summary>
        /// 窗体关闭，关定时器
        /// </summary>
        private void Frmmain_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Stopping timer1 before the port closes keeps its ticks from running on a closed
                // port.
                timer1.Stop();
                timer1.Enabled = false;
                if (CurSerialPort.IsOpen)
                {
                    CurSerialPort.Close();
                }
                
            }
            catch (Exception ex)
            {
                Close();
            }
        }

        /// <summary>
        /// 设置DO数量
        /// </summary>
        private void txtDONum_TextChanged(object sender, EventArgs e)
        {
            // Counts above 32 are rewritten to "32" and the method returns; setting Text raises
            // TextChanged again, and that second pass shows all 32 boxes.
            Int16 number;
            // An empty, unfinished or negative count leaves the boxes as they are.
            if (!Int16.TryParse(txtDONum.Text, out number) || number < 0)
                return;
            if (number > 32)
            {
                txtDONum.Text = "32";
                return;
            }
            CheckBox[] cbs = { checkBox1, checkBox2, checkBox3, checkBox4, checkBox5, checkBox6, checkBox7, checkBox8, checkBox9, checkBox10,
                checkBox11, checkBox12, checkBox13, checkBox14, checkBox15, checkBox16, checkBox17, checkBox18, checkBox19, checkBox20,
                checkBox21, checkBox22, checkBox23, checkBox24, checkBox25, checkBox26, checkBox27, checkBox28, checkBox29, checkBox30,
                checkBox31, checkBox32 };
            // Boxes 1 to number are shown and the rest hidden, so 0 hides them all and 8 shows
            // checkBox1 to checkBox8.
            for (int i = 0; i < number; i++)
            {
                cbs[i].Visible = true;
            }
            for (int i = number; i < 32; i++)
            {
                cbs[i].Visible = false;
            }
        }

        /// <summary>
        /// 设置DI数量
        /// </summary>
        private void txtDINum_TextChanged(object sender, EventArgs e)
        {
            Int16 number;
            // Text that does not parse, such as an empty box, leaves the buttons unchanged; over
            // 32 is rewritten and handled on the next TextChanged.
            if (!Int16.TryParse(txtDINum.Text, out number))
                return;
            if (number > 32)
            {
                txtDINum.Text = "32";
                return;
            }

            Button[] dibuttons = { btnDI1, btnDI2, btnDI3, btnDI4, btnDI5, btnDI6, btnDI7, btnDI8, btnDI9, btnDI10,
                btnDI11, btnDI12, btnDI13, btnDI14, btnDI15, btnDI16, btnDI17, btnDI18, btnDI19, btnDI20,
                btnDI21, btnDI22, btnDI23, btnDI24, btnDI25, btnDI26, btnDI27, btnDI28, btnDI29, btnDI30,
                btnDI31, btnDI32 };
            for (int i = 0; i < number; i++)
            {
                dibuttons[i].Visible = true;
            }
            for (int i = number; i < 32; i++)
            {
                dibuttons[i].Visible = false;
            }
        }

        /// <summary>
        /// 打开DO的一个开关
        /// </summary>
        private void OpenDO(int io)
        {
            CheckBox[] cbs = { checkBox1, checkBox2, checkBox3, checkBox4, checkBox5, checkBox6, checkBox7, checkBox8, checkBox9, checkBox10,
                checkBox11, checkBox12, checkBox13, checkBox14, checkBox15, checkBox16, checkBox17, checkBox18, checkBox19, checkBox20,
                checkBox21, checkBox22, checkBox23, checkBox24, checkBox25, checkBox26, checkBox27, checkBox28, checkBox29, checkBox30,
                checkBox31, checkBox32 };

            //置位寄存器式
            if (comboBox3.SelectedIndex == 1)
            {
                // Each channel owns five registers, and the write starts at offset 3 of its block:
                // channel 1 writes registers 3 and 4, and channel 2 writes 8 and 9.
                UInt16 cur_addr = Convert.ToUInt16((io * 5) - 2);
                UInt16[] holdData = new UInt16[2];
                holdData[0] = 4;
                // The first register holds the mode value (4 here, 2 in the next branch) and the
                // second holds the number from textBox1; non-numeric text throws to btnDO_Click.
                holdData[1] = Convert.ToUInt16(textBox1.Text);
                byte id = Convert.ToByte(txtaddr.Text);
                if (CurSerialPort.IsOpen)
                {
                    // Register writes go straight to master, without mut or a log line, and leave
                    // doval unchanged.
                    master.WriteMultipleRegisters(id, cur_addr, holdData);
                }
                return;
            }
            //双稳态
            if (comboBox3.SelectedIndex == 2)
            {
                UInt16 cur_addr = Convert.ToUInt16((io * 5) - 2);
                UInt16[] holdData = new UInt16[2];
                holdData[0] = 2;
                holdData[1] = Convert.ToUInt16(textBox1.Text);
                byte id = Convert.ToByte(txtaddr.Text);
                if (CurSerialPort.IsOpen)
                {
                    master.WriteMultipleRegisters(id, cur_addr, holdData);
                }
                return;
            }
            //断线保持式
            {
                // Coil mode: channel io maps to coil io - 1, so channel 1 is coil 0.
                UInt16 cur_addr = Convert.ToUInt16(io - 1);
                Boolean[] coilData = new Boolean[1];
                coilData[0] = true;
                byte id = Convert.ToByte(txtaddr.Text);
                if (CurSerialPort.IsOpen)
                {
                    WriteCoil_WithLog(id, cur_addr, coilData);
                    // doval changes only after WriteCoil_WithLog returns; if it throws, the
                    // exception reaches btnDO_Click and doval keeps its old value. A closed port
                    // sends nothing and also leaves doval unchanged.
                    doval[cur_addr] = coilData[0];
                }
            }
        }
        /// <summary>
        /// 关闭DO的一个开关
        /// </summary>
        private void CloseDO(int io)
        {
            //置位寄存器式
            if (comboBox3.SelectedIndex == 1)
            {
                // In both register modes this writes the same two registers with the same values
                // that OpenDO writes.
                UInt16 cur_addr = Convert.ToUInt16((io * 5) - 2);
                UInt16[] holdData = new UInt16[2];
                holdData[0] = 4;
                holdData[1] = Convert.ToUInt16(textBox1.Text);
                byte id = Convert.ToByte(txtaddr.Text);
                if (CurSerialPort.IsOpen)
                {
                    master.WriteMultipleRegisters(id, cur_addr, holdData);
                }
                return;
            }
            //双稳态
            if (comboBox3.SelectedIndex == 2)
            {
                UInt16 cur_addr = Convert.ToUInt16((io * 5) - 2);
                UInt16[] holdData = new UInt16[2];
                holdData[0] = 2;
                holdData[1] = Convert.ToUInt16(textBox1.Text);
                byte id = Convert.ToByte(txtaddr.Text);
                if (CurSerialPort.IsOpen)
                {
                    master.WriteMultipleRegisters(id, cur_addr, holdData);
                }
                return;
            }
            {
                // Coil mode clears coil io - 1 through the logged write, like OpenDO with false.
                UInt16 cur_addr = Convert.ToUInt16(io - 1);
                Boolean[] coilData = new Boolean[1];
                coilData[0] = false;
                byte id = Convert.ToByte(txtaddr.Text);
                if (CurSerialPort.IsOpen)
                {
                    WriteCoil_WithLog(id, cur_addr, coilData);
                    doval[cur_addr] = coilData[0];
                }
            }
        }
        /// <summary>
        /// DO按钮回调
        /// </summary>
        private void btnDO_Click(object sender, MouseEventArgs e)
        {
            CheckBox button = sender as CheckBox;
            // A CheckBox toggles Checked on the click before MouseClick is raised, so Checked
            // already holds the state the user asked for.
            int io = Convert.ToInt32(button.Tag) + 1;
            try
            {
                //关
                if (!button.Checked)
                {
                    // Exceptions from either branch are shown in a message box, and the box keeps
                    // its new check state.
                    CloseDO(io);
                    return;
                }
                //开
                OpenDO(io);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        
        /// <summary>
        /// 全关按钮回调
        /// </summary>
        private void btnCloseAll_Click(object sender, EventArgs e)
        {
            // Coil writes below need an open port, so the handler stops here when it is closed.
            if (!CurSerialPort.IsOpen)
            {
                MessageBox.Show("串口未打开！");
                return;
            }
            try
            {
                UInt16 cur_addr = 0;
                // One false value for each visible DO, starting at coil 0; "8" gives coils 0 to 7
                // in a single function-15 write.
                bool[] coilData = new bool[Convert.ToInt16(txtDONum.Text)];
                for (int i = 0; i < coilData.Length; i++)
                {
                    coilData[i] = false;
                }
                byte id = Convert.ToByte(txtaddr.Text);
                //write
                if (CurSerialPort.IsOpen)
                {
                    WriteCoil_WithLog(id, cur_addr, coilData);
                }

                // doval and the display are updated only when the write did not throw; on failure
                // the catch shows the message and both stay as they were.
                doval = coilData;
                ShowDO(coilData);
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// bool[]转string
        /// </summary>
        private string BoolArraytoString(bool[] coildata)
        {
            string str = "";
            for (int i = 0; i < coildata.Length; i++)
            {
                // Each value becomes "01 " or "00 ", so { true, false } gives "01 00 ".
                str += string.Format("{0:X2} ", coildata[i] ? 1 : 0);
            }
            return str;
        }

        /// <summary>
        /// 功能码日志处理
        /// </summary>
        /// <param name="rxtx">TX/RX</param>
        /// <param name="id"></param>
        /// <param name="func"></param>
        /// <param name="saddr"></param>
        /// <param name="slen"></param>
        /// <param name="holddata"></param>
        /// <param name="coildata"></param>
        private void Log_Process(string rxtx,byte id, byte func, ushort saddr, ushort slen, UInt16[] holddata = null, bool[] coildata = null)
        {
            // buff receives the frame's bytes in wire order without the CRC, and cIndex is how
            // many are filled; str receives the same bytes as hex text.
            byte[] buff = new byte[256];
            UInt16 cIndex = 0;
            string str = "";
            // The prefixes depend on the current captions of button20 and button21, in either
            // language.
            if (button20.Text== "显示行号" || button20.Text == "Show line number")
            {
                str += rx_line.ToString() +" | ";
            }
            
            if (button21.Text == "显示TX/RX" || button21.Text == "Show TX/RX")
            {
                str += rxtx+" | ";
            }
            // Every line starts with the slave id and function code, each as two hex digits.
            str += string.Format("{0:X2} ", id) + string.Format("{0:X2} ", func);
            buff[cIndex++] = id;
            buff[cIndex++] = func;
            // For TX the line is the request frame that the function code defines, built from the
            // arguments.
            if (rxtx == "TX")
            {
                switch (func)
                {
                    // Read requests carry the start address and quantity, each as two bytes high
                    // first; start 0x0010 with quantity 8 gives 00 10 00 08.
                    case 1:
                    case 2:
                        buff[cIndex++] = Convert.ToByte((saddr >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((saddr) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen) & 0XFF);
                        str += string.Format("{0:X2} ", (saddr >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", saddr & 0XFF);
                        str += string.Format("{0:X2} ", (slen >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", slen & 0XFF);
                        break;
                    case 3:
                    case 4:
                        buff[cIndex++] = Convert.ToByte((saddr >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((saddr) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen) & 0XFF);
                        str += string.Format("{0:X2} ", (saddr >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", saddr & 0XFF);
                        str += string.Format("{0:X2} ", (slen >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", slen & 0XFF);
                        break;
                    // A single-coil write carries FF 00 for on and 00 00 for off.
                    case 5:
                        buff[cIndex++] = Convert.ToByte((saddr >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((saddr) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((coildata[0])?255:0);
                        buff[cIndex++] = Convert.ToByte(0);
                        str += string.Format("{0:X2} ", (saddr >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", saddr & 0XFF);
                        str += string.Format("{0:X2} ", Convert.ToByte(coildata[0] ? 255 : 0));
                        str += string.Format("{0:X2} ", 0);
                        break;
                    case 15:
                        str += string.Format("{0:X2} ", (saddr >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", saddr & 0XFF);
                        str += string.Format("{0:X2} ", (slen >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", slen & 0XFF);
                        // The byte count rounds the coil count up to whole bytes: 10 coils give 10
                        // / 8 + 1 = 2, and 16 give exactly 2.
                        str += string.Format("{0:X2} ", ((slen / 8) + (((slen % 8) == 0) ? 0 : 1)) & 0XFF);
                        // The packed coil bytes follow the byte count in both the text and buff.
                        byte[] bytetemp = boolarray2bytearray(coildata);
                        str += byteArraytoString(bytetemp);

                        buff[cIndex++] = Convert.ToByte((saddr >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((saddr) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen / 8) + (((slen % 8) == 0) ? 0 : 1));
                        for (int i = 0; i <bytetemp.Length; i++)
                        {
                            buff[cIndex++] = bytetemp[i];
                        }
                        break;
                    case 16:
                        str += string.Format("{0:X2} ", (saddr >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", saddr & 0XFF);
                        str += string.Format("{0:X2} ", (slen >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", slen & 0XFF);
                        // Byte count is two per register.
                        str += string.Format("{0:X2} ", (slen * 2) & 0XFF);
                        str += U16ArraytoString(holddata);

                        buff[cIndex++] = Convert.ToByte((saddr >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((saddr) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen * 2) & 0XFF);
                        // Each register is sent high byte first, so 0x1234 becomes 12 34; the byte
                        // count above is masked to one byte and wraps to 00 at 128 registers.
                        for (int i = 0; i < holddata.Length; i++)
                        {
                            buff[cIndex++] = Convert.ToByte((holddata[i] >> 8) & 0XFF);
                            buff[cIndex++] = Convert.ToByte((holddata[i]) & 0XFF);
                        }
                        break;
                    // Function 6 adds no payload, so its line holds only id, function and the
                    // value returned for those two bytes.
                    case 6:

                        break;
                }
            }
            else
            {
                //触发帧后续补齐
                switch (func)
                {
                    // RX lines are composed from the arguments in the reply layout for the
                    // function code, not from bytes read off the port; for a coil or input read
                    // this gives a byte count and the packed values.
                    case 1:
                    case 2:
                        byte[] bytetemp = boolarray2bytearray(coildata);
                        str += string.Format("{0:X2} ", (bytetemp.Length) & 0XFF);
                        str += byteArraytoString(bytetemp);
                        buff[cIndex++] = Convert.ToByte((bytetemp.Length) & 0XFF);
                        for(int j = 0; j < bytetemp.Length; j++)
                        {
                            buff[cIndex++] = bytetemp[j];
                        }
                        break;
                    // A register read reply holds a byte count of twice the quantity, followed by
                    // each register high byte first.
                    case 3:
                    case 4:
                        str += string.Format("{0:X2} ", ((slen*2)) & 0XFF);
                        str += U16ArraytoString(holddata);
                        buff[cIndex++] = Convert.ToByte((slen * 2) & 0XFF);
                        for (int i = 0; i < holddata.Length; i++)
                        {
                            buff[cIndex++] = Convert.ToByte((holddata[i] >> 8) & 0XFF);
                            buff[cIndex++] = Convert.ToByte((holddata[i]) & 0XFF);
                        }
                        break;
                    // A single-coil write reply echoes the address and the FF 00 or 00 00 value.
                    case 5:
                        str += string.Format("{0:X2} ", (saddr >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", saddr & 0XFF);
                        str += string.Format("{0:X2} ", coildata[0] ? 255 : 0);
                        str += string.Format("{0:X2} ", 0);
                        buff[cIndex++] = Convert.ToByte((saddr >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((saddr) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((coildata[0]) ? 255 : 0);
                        buff[cIndex++] = 0;
                        break;
                    case 15:
                        str += string.Format("{0:X2} ", (saddr >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", saddr & 0XFF);
                        str += string.Format("{0:X2} ", (slen >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", slen & 0XFF);

                        // A function-15 reply holds only address and quantity, so the CRC is
                        // taken over that header alone.
                        buff[cIndex++] = Convert.ToByte((saddr >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((saddr) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen) & 0XFF);
                        break;
                    case 16:
                        str += string.Format("{0:X2} ", (saddr >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", saddr & 0XFF);
                        str += string.Format("{0:X2} ", (slen >> 8) & 0XFF);
                        str += string.Format("{0:X2} ", slen & 0XFF);

                        buff[cIndex++] = Convert.ToByte((saddr >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((saddr) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen >> 8) & 0XFF);
                        buff[cIndex++] = Convert.ToByte((slen) & 0XFF);
                        break;
                    // Function 6 adds no payload here either.
                    case 6:

                        break;
                }
            }

            // The value Cal_Crc16 returns for the first cIndex bytes of buff is printed low byte
            // first and then high byte, in Modbus RTU order.
            UInt16 crcval = Cal_Crc16(buff, cIndex);
            str += string.Format("{0:X2} ", crcval & 0xff);
            str += string.Format("{0:X2} ", (crcval >> 8) & 0xff);
            listBox1.Items.Add(str);
            // The counter grows after each line, so the next line gets the next number.
            rx_line++;


        }
        /// <summary>
        /// 带日志写线圈接口
        /// </summary>
        /// <param name="id"></param>
        /// <param name="saddr"></param>
        /// <param name="coildata"></param>
        private void WriteCoil_WithLog(byte id, ushort saddr, bool[] coildata)
        {
            // locked records whether this thread holds mut, so the catch releases it only when the
            // wait has succeeded.
            bool locked = false;
            try
            {
                // Every coil write is logged and sent as function 15, even for a single coil. TX
                // is logged before the bus call, so a failed write leaves a TX line with no RX
                // line. Its exception goes on to the caller, which then keeps its coil state.
                Log_Process("TX", id, 15, saddr, Convert.ToUInt16(coildata.Length), null, coildata);
                // The wait has no timeout, so a coil write blocks until mut is free.
                mut.WaitOne();
                locked = true;
                master.WriteMultipleCoils(id, saddr, coildata);
                mut.ReleaseMutex();
                locked = false;
                Log_Process("RX", id, 15, saddr, Convert.ToUInt16(coildata.Length), null, coildata);

            }
            catch (Exception ex)
            {
                // The mutex is released before the exception is rethrown; otherwise mut would stay
                // held and later waits on it would block.
                if (locked) mut.ReleaseMutex();
                throw;
            }

        }
        /// <summary>
        /// 带日志写保持寄存器接口
        /// </summary>
        /// <param name="id"></param>
        /// <param name="saddr"></param>
        /// <param name="holddata"></param>
        private void WriteHold_WithLog(byte id, ushort saddr, UInt16[] holddata)
        {
            // Unlike the coil write, failures are caught here and not rethrown, so callers see no
            // exception and the RX line is skipped.
            try
            {
                Log_Process("TX", id, 16, saddr, Convert.ToUInt16(holddata.Length), holddata , null);
                mut.WaitOne();
                // This write is sent as function 16, with quantity holddata.Length from saddr.
                master.WriteMultipleRegisters(id, saddr, holddata);
                mut.ReleaseMutex();
                Log_Process("RX", id, 16, saddr, Convert.ToUInt16(holddata.Length), holddata, null);

            }
            catch (Exception ex)
            {
                // ReleaseMutex runs for any exception, including one raised before WaitOne.
                mut.ReleaseMutex();
            }

        }
    }
}
