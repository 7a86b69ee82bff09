using System.Drawing;
using System.Windows.Forms;

namespace Client
{
    partial class Frmmain
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// Places a control in its parent with its name, text, position and size.
        /// </summary>
        private static T Put<T>(Control parent, T control, string name, string text, int x, int y, int width, int height) where T : Control
        {
            control.Name = name;
            control.Text = text;
            control.Location = new Point(x, y);
            control.Size = new Size(width, height);
            parent.Controls.Add(control);
            return control;
        }

        /// <summary>
        /// Places a caption label that sizes itself to its text.
        /// </summary>
        private static Label Caption(Control parent, Label label, string name, string text, int x, int y)
        {
            Put(parent, label, name, text, x, y, 10, 15).AutoSize = true;
            return label;
        }

        /// <summary>
        /// A plain single-colour square, the placeholder image of a DI state.
        /// </summary>
        private static Bitmap Square(Color color)
        {
            Bitmap image = new Bitmap(16, 16);
            using (Graphics g = Graphics.FromImage(image))
            {
                g.Clear(color);
            }
            return image;
        }

        /// <summary>
        /// 设计器支持所需的方法
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            string[] bauds = { "1200", "2400", "4800", "9600", "19200", "38400", "57600", "115200" };
            string[] parities = { "None", "Odd", "Even" };

            //菜单
            this.menuStrip1 = new MenuStrip();
            this.toolStripMenuItem1 = new ToolStripMenuItem("语言");
            this.中文ToolStripMenuItem = new ToolStripMenuItem("中文");
            this.englishToolStripMenuItem = new ToolStripMenuItem("English");
            this.关于ToolStripMenuItem = new ToolStripMenuItem("关于");
            this.guanyToolStripMenuItem = new ToolStripMenuItem("关于");
            this.wwwhy3iotcomToolStripMenuItem = new ToolStripMenuItem("访问官网");
            this.退出ToolStripMenuItem = new ToolStripMenuItem("退出");
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.中文ToolStripMenuItem.Name = "中文ToolStripMenuItem";
            this.englishToolStripMenuItem.Name = "englishToolStripMenuItem";
            this.关于ToolStripMenuItem.Name = "关于ToolStripMenuItem";
            this.guanyToolStripMenuItem.Name = "guanyToolStripMenuItem";
            this.wwwhy3iotcomToolStripMenuItem.Name = "wwwhy3iotcomToolStripMenuItem";
            this.退出ToolStripMenuItem.Name = "退出ToolStripMenuItem";
            this.toolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] { this.中文ToolStripMenuItem, this.englishToolStripMenuItem });
            this.关于ToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.guanyToolStripMenuItem, this.wwwhy3iotcomToolStripMenuItem });
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.toolStripMenuItem1, this.关于ToolStripMenuItem, this.退出ToolStripMenuItem });
            this.menuStrip1.Name = "menuStrip1";
            this.中文ToolStripMenuItem.Click += new System.EventHandler(this.中文ToolStripMenuItem_Click);
            this.englishToolStripMenuItem.Click += new System.EventHandler(this.englishToolStripMenuItem_Click);
            this.guanyToolStripMenuItem.Click += new System.EventHandler(this.guanyToolStripMenuItem_Click);
            this.wwwhy3iotcomToolStripMenuItem.Click += new System.EventHandler(this.wwwhy3iotcomToolStripMenuItem_Click);
            this.退出ToolStripMenuItem.Click += new System.EventHandler(this.退出ToolStripMenuItem_Click);

            this.contextMenuStrip1 = new ContextMenuStrip(this.components);
            this.复制报文ToolStripMenuItem = new ToolStripMenuItem("复制报文");
            this.删除ToolStripMenuItem = new ToolStripMenuItem("删除");
            this.删除全部ToolStripMenuItem = new ToolStripMenuItem("删除全部");
            this.全选ToolStripMenuItem = new ToolStripMenuItem("全选");
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.复制报文ToolStripMenuItem.Name = "复制报文ToolStripMenuItem";
            this.删除ToolStripMenuItem.Name = "删除ToolStripMenuItem";
            this.删除全部ToolStripMenuItem.Name = "删除全部ToolStripMenuItem";
            this.全选ToolStripMenuItem.Name = "全选ToolStripMenuItem";
            this.contextMenuStrip1.Items.AddRange(new ToolStripItem[] { this.复制报文ToolStripMenuItem, this.删除ToolStripMenuItem, this.删除全部ToolStripMenuItem, this.全选ToolStripMenuItem });
            this.复制报文ToolStripMenuItem.Click += new System.EventHandler(this.复制报文ToolStripMenuItem_Click);
            this.删除ToolStripMenuItem.Click += new System.EventHandler(this.删除ToolStripMenuItem_Click);
            this.删除全部ToolStripMenuItem.Click += new System.EventHandler(this.删除全部ToolStripMenuItem_Click);
            this.全选ToolStripMenuItem.Click += new System.EventHandler(this.全选ToolStripMenuItem_Click);

            this.timer1 = new Timer(this.components);
            this.timer1.Interval = 1000;
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);

            this.imageList1 = new ImageList(this.components);
            this.imageList1.Images.Add(Square(Color.Gray));
            this.imageList1.Images.Add(Square(Color.LimeGreen));

            //串口设置
            this.groupBox1 = Put(this, new GroupBox(), "groupBox1", "串口设置", 8, 30, 280, 250);
            Caption(this.groupBox1, this.label1 = new Label(), "label1", "串口号", 10, 25);
            this.cbxPortNum = Put(this.groupBox1, new ComboBox(), "cbxPortNum", "", 90, 22, 170, 21);
            Caption(this.groupBox1, this.label3 = new Label(), "label3", "波特率", 10, 55);
            this.cbxBaudRate = Put(this.groupBox1, new ComboBox(), "cbxBaudRate", "", 90, 52, 170, 21);
            this.cbxBaudRate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbxBaudRate.Items.AddRange(bauds);
            Caption(this.groupBox1, this.label4 = new Label(), "label4", "校验位", 10, 85);
            this.comboBox_parity = Put(this.groupBox1, new ComboBox(), "comboBox_parity", "", 90, 82, 170, 21);
            this.comboBox_parity.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_parity.Items.AddRange(parities);
            this.comboBox_parity.SelectedIndex = 0;
            Caption(this.groupBox1, this.label5 = new Label(), "label5", "站地址", 10, 115);
            this.txtaddr = Put(this.groupBox1, new TextBox(), "txtaddr", "1", 90, 112, 110, 21);
            this.button15 = Put(this.groupBox1, new Button(), "button15", "254", 205, 111, 55, 23);
            Caption(this.groupBox1, this.label6 = new Label(), "label6", "型号", 10, 145);
            this.comboBox_model = Put(this.groupBox1, new ComboBox(), "comboBox_model", "", 90, 142, 170, 21);
            this.comboBox_model.DropDownStyle = ComboBoxStyle.DropDownList;
            Caption(this.groupBox1, this.label7 = new Label(), "label7", "超时(ms)", 10, 175);
            Caption(this.groupBox1, this.label28_timeout = new Label(), "label28_timeout", "500", 90, 175);
            this.btnopen = Put(this.groupBox1, new Button(), "btnopen", "打开串口", 10, 205, 120, 32);
            this.button_close = Put(this.groupBox1, new Button(), "button_close", "关闭串口", 140, 205, 120, 32);
            this.button_close.Enabled = false;
            this.cbxPortNum.Click += new System.EventHandler(this.cbxPortNum_Click);
            this.button15.Click += new System.EventHandler(this.button15_Click);
            this.comboBox_model.SelectedIndexChanged += new System.EventHandler(this.comboBox_model_SelectedIndexChanged);
            this.btnopen.Click += new System.EventHandler(this.btnopen_Click);
            this.button_close.Click += new System.EventHandler(this.button_close_Click);

            //通讯状态
            this.groupBox2 = Put(this, new GroupBox(), "groupBox2", "通讯状态", 8, 285, 280, 150);
            Caption(this.groupBox2, this.label11 = new Label(), "label11", "设备地址", 10, 25);
            Caption(this.groupBox2, this.label14_caddr = new Label(), "label14_caddr", "--", 90, 25);
            this.button100 = Put(this.groupBox2, new Button(), "button100", "读地址", 180, 20, 90, 25);
            Caption(this.groupBox2, this.label9 = new Label(), "label9", "通讯次数", 10, 55);
            Caption(this.groupBox2, this.label24_commcnt = new Label(), "label24_commcnt", "0", 90, 55);
            Caption(this.groupBox2, this.label8 = new Label(), "label8", "清零", 180, 55);
            Caption(this.groupBox2, this.label10 = new Label(), "label10", "错误次数", 10, 85);
            Caption(this.groupBox2, this.label25_errcnt = new Label(), "label25_errcnt", "0", 90, 85);
            Caption(this.groupBox2, this.label24_errinfo = new Label(), "label24_errinfo", "无", 10, 115);
            this.button100.Click += new System.EventHandler(this.button100_Click);
            this.label8.Click += new System.EventHandler(this.label8_Click_1);

            //面板切换
            this.button16 = Put(this, new Button(), "button16", "IO控制", 300, 30, 120, 30);
            this.button17 = Put(this, new Button(), "button17", "设备参数", 425, 30, 120, 30);
            this.button18 = Put(this, new Button(), "button18", "云平台", 550, 30, 120, 30);
            this.button19 = Put(this, new Button(), "button19", "从机节点", 675, 30, 120, 30);
            this.button16.Click += new System.EventHandler(this.button16_Click);
            this.button17.Click += new System.EventHandler(this.button17_Click);
            this.button18.Click += new System.EventHandler(this.button18_Click);
            this.button19.Click += new System.EventHandler(this.button19_Click);

            //IO
            this.groupBox8 = Put(this, new GroupBox(), "groupBox8", "IO", 300, 65, 870, 470);
            this.tabControl1 = Put(this.groupBox8, new TabControl(), "tabControl1", "", 6, 18, 858, 446);
            this.tabPage1 = new TabPage("输入输出");
            this.tabPage2 = new TabPage("联动逻辑");
            this.tabPage1.Name = "tabPage1";
            this.tabPage2.Name = "tabPage2";
            this.tabControl1.TabPages.Add(this.tabPage1);
            this.tabControl1.TabPages.Add(this.tabPage2);
            this.tabControl1.Selecting += new TabControlCancelEventHandler(this.tabControl1_Selecting);

            //DO
            this.groupBox3 = Put(this.tabPage1, new GroupBox(), "groupBox3", "数字输出(DO)", 5, 5, 560, 210);
            CheckBox[] dos = {
                this.checkBox1 = new CheckBox(), this.checkBox2 = new CheckBox(), this.checkBox3 = new CheckBox(), this.checkBox4 = new CheckBox(),
                this.checkBox5 = new CheckBox(), this.checkBox6 = new CheckBox(), this.checkBox7 = new CheckBox(), this.checkBox8 = new CheckBox(),
                this.checkBox9 = new CheckBox(), this.checkBox10 = new CheckBox(), this.checkBox11 = new CheckBox(), this.checkBox12 = new CheckBox(),
                this.checkBox13 = new CheckBox(), this.checkBox14 = new CheckBox(), this.checkBox15 = new CheckBox(), this.checkBox16 = new CheckBox(),
                this.checkBox17 = new CheckBox(), this.checkBox18 = new CheckBox(), this.checkBox19 = new CheckBox(), this.checkBox20 = new CheckBox(),
                this.checkBox21 = new CheckBox(), this.checkBox22 = new CheckBox(), this.checkBox23 = new CheckBox(), this.checkBox24 = new CheckBox(),
                this.checkBox25 = new CheckBox(), this.checkBox26 = new CheckBox(), this.checkBox27 = new CheckBox(), this.checkBox28 = new CheckBox(),
                this.checkBox29 = new CheckBox(), this.checkBox30 = new CheckBox(), this.checkBox31 = new CheckBox(), this.checkBox32 = new CheckBox() };
            for (int i = 0; i < dos.Length; i++)
            {
                Put(this.groupBox3, dos[i], "checkBox" + (i + 1), "DO" + (i + 1), 10 + (i % 8) * 68, 20 + (i / 8) * 26, 60, 22);
                dos[i].Paint += new PaintEventHandler(this.checkBox1_Paint);
            }
            Caption(this.groupBox3, this.label12 = new Label(), "label12", "DO数量", 10, 133);
            this.txtDONum = Put(this.groupBox3, new TextBox(), "txtDONum", "8", 70, 130, 40, 21);
            Caption(this.groupBox3, this.label19 = new Label(), "label19", "DO模式", 125, 133);
            this.comboBox3 = Put(this.groupBox3, new ComboBox(), "comboBox3", "", 185, 130, 110, 21);
            this.comboBox3.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox3.Items.AddRange(new object[] { "断线保持", "置位寄存器", "双稳态" });
            Caption(this.groupBox3, this.label20 = new Label(), "label20", "参数", 310, 133);
            this.textBox1 = Put(this.groupBox3, new TextBox(), "textBox1", "10", 385, 130, 60, 21);
            this.btnOpenAll = Put(this.groupBox3, new Button(), "btnOpenAll", "全部打开", 10, 165, 100, 30);
            this.btnCloseAll = Put(this.groupBox3, new Button(), "btnCloseAll", "全部关闭", 120, 165, 100, 30);
            this.txtDONum.TextChanged += new System.EventHandler(this.txtDONum_TextChanged);
            this.btnOpenAll.Click += new System.EventHandler(this.btnOpenAll_Click);
            this.btnCloseAll.Click += new System.EventHandler(this.btnCloseAll_Click);
            Caption(this.tabPage1, this.label38 = new Label(), "label38", "DO显示/隐藏", 570, 5);
            this.label38.Click += new System.EventHandler(this.label38_Click);

            //DI
            this.groupBox4 = Put(this.tabPage1, new GroupBox(), "groupBox4", "数字输入(DI)", 5, 220, 560, 195);
            Button[] dis = {
                this.btnDI1 = new Button(), this.btnDI2 = new Button(), this.btnDI3 = new Button(), this.btnDI4 = new Button(),
                this.btnDI5 = new Button(), this.btnDI6 = new Button(), this.btnDI7 = new Button(), this.btnDI8 = new Button(),
                this.btnDI9 = new Button(), this.btnDI10 = new Button(), this.btnDI11 = new Button(), this.btnDI12 = new Button(),
                this.btnDI13 = new Button(), this.btnDI14 = new Button(), this.btnDI15 = new Button(), this.btnDI16 = new Button(),
                this.btnDI17 = new Button(), this.btnDI18 = new Button(), this.btnDI19 = new Button(), this.btnDI20 = new Button(),
                this.btnDI21 = new Button(), this.btnDI22 = new Button(), this.btnDI23 = new Button(), this.btnDI24 = new Button(),
                this.btnDI25 = new Button(), this.btnDI26 = new Button(), this.btnDI27 = new Button(), this.btnDI28 = new Button(),
                this.btnDI29 = new Button(), this.btnDI30 = new Button(), this.btnDI31 = new Button(), this.btnDI32 = new Button() };
            for (int i = 0; i < dis.Length; i++)
            {
                Put(this.groupBox4, dis[i], "btnDI" + (i + 1), "DI" + (i + 1), 10 + (i % 8) * 68, 20 + (i / 8) * 34, 62, 30);
                dis[i].ImageList = this.imageList1;
                dis[i].ImageIndex = 0;
                dis[i].ImageAlign = ContentAlignment.MiddleLeft;
                dis[i].TextAlign = ContentAlignment.MiddleRight;
            }
            Caption(this.groupBox4, this.label13 = new Label(), "label13", "DI数量", 10, 163);
            this.txtDINum = Put(this.groupBox4, new TextBox(), "txtDINum", "8", 70, 160, 40, 21);
            this.button13 = Put(this.groupBox4, new Button(), "button13", "读取DI", 125, 157, 100, 28);
            this.txtDINum.TextChanged += new System.EventHandler(this.txtDINum_TextChanged);
            this.button13.Click += new System.EventHandler(this.button13_Click);

            //AI
            this.groupBox5 = Put(this.tabPage1, new GroupBox(), "groupBox5", "模拟输入(AI)", 570, 25, 275, 180);
            this.dataGridView2_ai = Put(this.groupBox5, new DataGridView(), "dataGridView2_ai", "", 5, 18, 265, 113);
            this.dataGridView2_ai.AllowUserToAddRows = false;
            this.dataGridView2_ai.RowHeadersVisible = false;
            this.Column1 = new DataGridViewTextBoxColumn { Name = "Column1", HeaderText = "通道", Width = 70 };
            this.Column2 = new DataGridViewTextBoxColumn { Name = "Column2", HeaderText = "原始值", Width = 60 };
            this.Column3 = new DataGridViewTextBoxColumn { Name = "Column3", HeaderText = "数值", Width = 60 };
            this.Column4 = new DataGridViewTextBoxColumn { Name = "Column4", HeaderText = "公式", Width = 70 };
            this.dataGridView2_ai.Columns.AddRange(new DataGridViewColumn[] { this.Column1, this.Column2, this.Column3, this.Column4 });
            Caption(this.groupBox5, this.label18 = new Label(), "label18", "AI数量", 10, 148);
            this.textBox_AInum = Put(this.groupBox5, new TextBox(), "textBox_AInum", "4", 70, 145, 40, 21);
            this.button14 = Put(this.groupBox5, new Button(), "button14", "读取AI", 125, 142, 100, 28);
            this.button14.Click += new System.EventHandler(this.button14_Click);

            //串口3
            this.groupBox6 = Put(this.tabPage1, new GroupBox(), "groupBox6", "串口3设置", 570, 210, 275, 205);
            Caption(this.groupBox6, this.label21 = new Label(), "label21", "波特率", 10, 23);
            this.comboBox1 = Put(this.groupBox6, new ComboBox(), "comboBox1", "", 90, 20, 170, 21);
            this.comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox1.Items.AddRange(bauds);
            Caption(this.groupBox6, this.label22 = new Label(), "label22", "校验位", 10, 51);
            this.comboBox6_par = Put(this.groupBox6, new ComboBox(), "comboBox6_par", "", 90, 48, 170, 21);
            this.comboBox6_par.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox6_par.Items.AddRange(parities);
            Caption(this.groupBox6, this.label23 = new Label(), "label23", "地址", 10, 79);
            this.textBox1_serialrelay_addr = Put(this.groupBox6, new TextBox(), "textBox1_serialrelay_addr", "1", 90, 76, 170, 21);
            Caption(this.groupBox6, this.label29 = new Label(), "label29", "工作模式", 10, 107);
            this.comboBox2 = Put(this.groupBox6, new ComboBox(), "comboBox2", "工作模式", 90, 104, 170, 21);
            this.comboBox2.DropDownStyle = ComboBoxStyle.DropDownList;
            Caption(this.groupBox6, this.label30 = new Label(), "label30", "功能位", 10, 135);
            this.comboBox5 = Put(this.groupBox6, new ComboBox(), "comboBox5", "", 90, 132, 170, 21);
            this.comboBox5.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox5.Items.AddRange(new object[] { "关闭", "开启" });
            this.button10 = Put(this.groupBox6, new Button(), "button10", "读取", 10, 165, 100, 28);
            this.button3 = Put(this.groupBox6, new Button(), "button3", "写入", 120, 165, 100, 28);
            this.button10.Click += new System.EventHandler(this.button10_Click);
            this.button3.Click += new System.EventHandler(this.button3_Click);

            //联动逻辑
            this.dataGridView2 = Put(this.tabPage2, new DataGridView(), "dataGridView2", "", 5, 5, 840, 360);
            foreach (string header in new string[] { "通道", "模式", "参数1", "参数2", "浮点1", "浮点2" })
            {
                this.dataGridView2.Columns.Add(new DataGridViewTextBoxColumn { HeaderText = header, Width = 130 });
            }
            this.button_readlogic = Put(this.tabPage2, new Button(), "button_readlogic", "读取逻辑", 5, 380, 110, 30);
            this.button_setlogic = Put(this.tabPage2, new Button(), "button_setlogic", "写入逻辑", 125, 380, 110, 30);
            this.button_readlogic.Click += new System.EventHandler(this.button_readlogic_Click);
            this.button_setlogic.Click += new System.EventHandler(this.button_setlogic_Click);

            //设备参数
            this.groupBox12 = Put(this, new GroupBox(), "groupBox12", "设备参数", 300, 65, 870, 470);
            Caption(this.groupBox12, this.label33 = new Label(), "label33", "从站地址", 20, 33);
            this.textBox_swaddr = Put(this.groupBox12, new TextBox(), "textBox_swaddr", "1", 120, 30, 170, 21);
            Caption(this.groupBox12, this.label36 = new Label(), "label36", "波特率", 20, 68);
            this.comboBox_sbaud = Put(this.groupBox12, new ComboBox(), "comboBox_sbaud", "", 120, 65, 170, 21);
            this.comboBox_sbaud.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_sbaud.Items.AddRange(bauds);
            Caption(this.groupBox12, this.label37 = new Label(), "label37", "上报模式", 20, 103);
            this.comboBox_mode = Put(this.groupBox12, new ComboBox(), "comboBox_mode", "", 120, 100, 170, 21);
            this.comboBox_mode.DropDownStyle = ComboBoxStyle.DropDownList;
            Caption(this.groupBox12, this.label39 = new Label(), "label39", "上报间隔", 20, 138);
            this.textBox_setupi = Put(this.groupBox12, new TextBox(), "textBox_setupi", "0", 120, 135, 170, 21);
            this.button_setupi = Put(this.groupBox12, new Button(), "button_setupi", "写入", 300, 133, 80, 25);
            Caption(this.groupBox12, this.label40 = new Label(), "label40", "超时时间", 20, 173);
            this.textBox_tout = Put(this.groupBox12, new TextBox(), "textBox_tout", "0", 120, 170, 170, 21);
            this.button_settout = Put(this.groupBox12, new Button(), "button_settout", "写入", 300, 168, 80, 25);
            Caption(this.groupBox12, this.label41 = new Label(), "label41", "绑定", 20, 208);
            this.comboBox_bound = Put(this.groupBox12, new ComboBox(), "comboBox_bound", "", 120, 205, 170, 21);
            this.comboBox_bound.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBox_bound.Items.AddRange(new object[] { "否", "是" });
            this.button_bound = Put(this.groupBox12, new Button(), "button_bound", "写入", 300, 203, 80, 25);
            this.button25 = Put(this.groupBox12, new Button(), "button25", "读取", 20, 250, 110, 30);
            this.button26 = Put(this.groupBox12, new Button(), "button26", "写入", 140, 250, 110, 30);
            this.button_setupi.Click += new System.EventHandler(this.button_setupi_Click);
            this.button_settout.Click += new System.EventHandler(this.button_settout_Click);
            this.button_bound.Click += new System.EventHandler(this.button_bound_Click);
            this.button25.Click += new System.EventHandler(this.button25_Click);
            this.button26.Click += new System.EventHandler(this.button26_Click);

            //云平台
            this.groupBox11 = Put(this, new GroupBox(), "groupBox11", "云平台参数", 300, 65, 870, 470);
            this.groupBox13 = Put(this.groupBox11, new GroupBox(), "groupBox13", "服务器", 10, 20, 600, 95);
            Caption(this.groupBox13, this.label42 = new Label(), "label42", "服务器地址", 10, 28);
            this.textBox1_serveraddr = Put(this.groupBox13, new TextBox(), "textBox1_serveraddr", "", 110, 25, 330, 21);
            this.button1 = Put(this.groupBox13, new Button(), "button1", "写入", 450, 23, 130, 25);
            Caption(this.groupBox13, this.label8__ = new Label(), "label8__", "服务器端口", 10, 60);
            this.textBox1_serport = Put(this.groupBox13, new TextBox(), "textBox1_serport", "", 110, 57, 330, 21);
            this.button2 = Put(this.groupBox13, new Button(), "button2", "写入", 450, 55, 130, 25);
            this.groupBox14 = Put(this.groupBox11, new GroupBox(), "groupBox14", "认证与主题", 10, 120, 600, 190);
            Caption(this.groupBox14, this.label89 = new Label(), "label89", "客户端ID", 10, 28);
            this.textBox1_mqttid = Put(this.groupBox14, new TextBox(), "textBox1_mqttid", "", 110, 25, 330, 21);
            this.button8 = Put(this.groupBox14, new Button(), "button8", "写入", 450, 23, 130, 25);
            this.textBox1_devsecret = Put(this.groupBox14, new TextBox(), "textBox1_devsecret", "", 110, 58, 330, 21);
            this.button4 = Put(this.groupBox14, new Button(), "button4", "写设备密钥", 450, 56, 130, 25);
            this.textBox1_productkey = Put(this.groupBox14, new TextBox(), "textBox1_productkey", "", 110, 91, 330, 21);
            this.button5 = Put(this.groupBox14, new Button(), "button5", "写产品密钥", 450, 89, 130, 25);
            this.textBox1_sub = Put(this.groupBox14, new TextBox(), "textBox1_sub", "", 110, 124, 330, 21);
            this.button6 = Put(this.groupBox14, new Button(), "button6", "写订阅主题", 450, 122, 130, 25);
            this.textBox1_publish = Put(this.groupBox14, new TextBox(), "textBox1_publish", "", 110, 157, 330, 21);
            this.button7 = Put(this.groupBox14, new Button(), "button7", "写发布主题", 450, 155, 130, 25);
            this.button9 = Put(this.groupBox11, new Button(), "button9", "读取", 10, 320, 110, 30);
            this.button27 = Put(this.groupBox11, new Button(), "button27", "写入", 130, 320, 110, 30);
            this.button1.Click += new System.EventHandler(this.button1_Click_2);
            this.button2.Click += new System.EventHandler(this.button2_Click_3);
            this.button8.Click += new System.EventHandler(this.button8_Click);
            this.button4.Click += new System.EventHandler(this.button4_Click);
            this.button5.Click += new System.EventHandler(this.button5_Click);
            this.button6.Click += new System.EventHandler(this.button6_Click);
            this.button7.Click += new System.EventHandler(this.button7_Click);
            this.button9.Click += new System.EventHandler(this.button9_Click);
            this.button27.Click += new System.EventHandler(this.button27_Click);

            //从机节点
            this.groupBox10 = Put(this, new GroupBox(), "groupBox10", "从机节点列表", 300, 65, 870, 470);
            this.dataGridView1 = Put(this.groupBox10, new DataGridView(), "dataGridView1", "", 6, 18, 855, 400);
            this.Column5 = new DataGridViewTextBoxColumn { Name = "Column5", HeaderText = "节点", Width = 150 };
            this.Column6 = new DataGridViewTextBoxColumn { Name = "Column6", HeaderText = "从机地址", Width = 150 };
            this.Column7 = new DataGridViewTextBoxColumn { Name = "Column7", HeaderText = "功能码", Width = 180 };
            this.Column8 = new DataGridViewTextBoxColumn { Name = "Column8", HeaderText = "起始地址", Width = 150 };
            this.Column9 = new DataGridViewTextBoxColumn { Name = "Column9", HeaderText = "数量", Width = 150 };
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] { this.Column5, this.Column6, this.Column7, this.Column8, this.Column9 });
            this.button_readslave = Put(this.groupBox10, new Button(), "button_readslave", "读取节点", 6, 428, 110, 30);
            this.button_writeslave = Put(this.groupBox10, new Button(), "button_writeslave", "写入节点", 126, 428, 110, 30);
            this.button_readslave.Click += new System.EventHandler(this.button_readslave_Click);
            this.button_writeslave.Click += new System.EventHandler(this.button_writeslave_Click);

            //通讯日志
            this.groupBox7 = Put(this, new GroupBox(), "groupBox7", "通讯日志", 8, 540, 700, 215);
            this.listBox1 = Put(this.groupBox7, new ListBox(), "listBox1", "", 6, 18, 688, 160);
            this.listBox1.SelectionMode = SelectionMode.MultiExtended;
            this.listBox1.ContextMenuStrip = this.contextMenuStrip1;
            this.button20 = Put(this.groupBox7, new Button(), "button20", "显示行号", 6, 182, 120, 27);
            this.button21 = Put(this.groupBox7, new Button(), "button21", "显示TX/RX", 136, 182, 120, 27);
            this.button24 = Put(this.groupBox7, new Button(), "button24", "清空日志", 266, 182, 120, 27);
            this.button20.Click += new System.EventHandler(this.button20_Click);
            this.button21.Click += new System.EventHandler(this.button21_Click);
            this.button24.Click += new System.EventHandler(this.button24_Click);

            //报文发送
            this.groupBox9 = Put(this, new GroupBox(), "groupBox9", "报文发送", 715, 540, 455, 215);
            this.textBox3 = Put(this.groupBox9, new TextBox(), "textBox3", "", 6, 20, 440, 21);
            this.comboBox4 = Put(this.groupBox9, new ComboBox(), "comboBox4", "历史记录", 6, 50, 440, 21);
            this.button23 = Put(this.groupBox9, new Button(), "button23", "加CRC", 6, 85, 100, 30);
            this.button22 = Put(this.groupBox9, new Button(), "button22", "发送", 116, 85, 100, 30);
            this.btnClear = Put(this.groupBox9, new Button(), "btnClear", "清除", 226, 85, 100, 30);
            this.comboBox4.SelectedIndexChanged += new System.EventHandler(this.comboBox4_SelectedIndexChanged);
            this.button23.Click += new System.EventHandler(this.button23_Click);
            this.button22.Click += new System.EventHandler(this.button22_Click);
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);

            //Frmmain
            this.Controls.Add(this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.ClientSize = new Size(1180, 760);
            this.Name = "Frmmain";
            this.Text = "Frmmain";
            this.Load += new System.EventHandler(this.Frmmain_Load);
            this.FormClosing += new FormClosingEventHandler(this.Frmmain_FormClosing);
            this.ResizeEnd += new System.EventHandler(this.Frmmain_ResizeEnd);
        }

        #endregion

        private MenuStrip menuStrip1;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem 中文ToolStripMenuItem;
        private ToolStripMenuItem englishToolStripMenuItem;
        private ToolStripMenuItem 关于ToolStripMenuItem;
        private ToolStripMenuItem guanyToolStripMenuItem;
        private ToolStripMenuItem wwwhy3iotcomToolStripMenuItem;
        private ToolStripMenuItem 退出ToolStripMenuItem;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem 复制报文ToolStripMenuItem;
        private ToolStripMenuItem 删除ToolStripMenuItem;
        private ToolStripMenuItem 删除全部ToolStripMenuItem;
        private ToolStripMenuItem 全选ToolStripMenuItem;
        private Timer timer1;
        private ImageList imageList1;
        private GroupBox groupBox1, groupBox2, groupBox3, groupBox4, groupBox5, groupBox6, groupBox7, groupBox8, groupBox9;
        private GroupBox groupBox10, groupBox11, groupBox12, groupBox13, groupBox14;
        private Label label1, label3, label4, label5, label6, label7, label8, label9, label10, label11, label12, label13;
        private Label label18, label19, label20, label21, label22, label23, label29, label30, label33, label36, label37, label38;
        private Label label39, label40, label41, label42, label8__, label89;
        private Label label14_caddr, label24_commcnt, label25_errcnt, label24_errinfo, label28_timeout;
        private ComboBox cbxPortNum, cbxBaudRate, comboBox_parity, comboBox_model, comboBox1, comboBox2, comboBox3, comboBox4, comboBox5;
        private ComboBox comboBox6_par, comboBox_sbaud, comboBox_mode, comboBox_bound;
        private TextBox txtaddr, txtDONum, txtDINum, textBox1, textBox3, textBox_AInum, textBox1_serialrelay_addr;
        private TextBox textBox_swaddr, textBox_setupi, textBox_tout;
        private TextBox textBox1_serveraddr, textBox1_serport, textBox1_mqttid, textBox1_devsecret, textBox1_productkey, textBox1_sub, textBox1_publish;
        private Button btnopen, button_close, button15, button100, button16, button17, button18, button19;
        private Button btnOpenAll, btnCloseAll, button13, button14, button10, button3, button_readlogic, button_setlogic;
        private Button button_setupi, button_settout, button_bound, button25, button26;
        private Button button1, button2, button4, button5, button6, button7, button8, button9, button27;
        private Button button_readslave, button_writeslave, button20, button21, button24, button22, button23, btnClear;
        private TabControl tabControl1;
        private TabPage tabPage1, tabPage2;
        private DataGridView dataGridView2_ai, dataGridView2, dataGridView1;
        private DataGridViewTextBoxColumn Column1, Column2, Column3, Column4, Column5, Column6, Column7, Column8, Column9;
        private ListBox listBox1;
        private CheckBox checkBox1, checkBox2, checkBox3, checkBox4, checkBox5, checkBox6, checkBox7, checkBox8;
        private CheckBox checkBox9, checkBox10, checkBox11, checkBox12, checkBox13, checkBox14, checkBox15, checkBox16;
        private CheckBox checkBox17, checkBox18, checkBox19, checkBox20, checkBox21, checkBox22, checkBox23, checkBox24;
        private CheckBox checkBox25, checkBox26, checkBox27, checkBox28, checkBox29, checkBox30, checkBox31, checkBox32;
        private Button btnDI1, btnDI2, btnDI3, btnDI4, btnDI5, btnDI6, btnDI7, btnDI8, btnDI9, btnDI10, btnDI11;
        private Button btnDI12, btnDI13, btnDI14, btnDI15, btnDI16, btnDI17, btnDI18, btnDI19, btnDI20, btnDI21;
        private Button btnDI22, btnDI23, btnDI24, btnDI25, btnDI26, btnDI27, btnDI28, btnDI29, btnDI30, btnDI31, btnDI32;
    }
}
