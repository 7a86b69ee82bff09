/*
 * Drives the main window end to end against a serial device simulator, one xUnit test per job.
 * Each test builds an App on a fresh copy of config.json, usually with a Device on its own
 * pseudo-terminal, and works the window's controls by name. It then checks the controls, the
 * rewritten config, the message-box texts App caught and the REQ/RSP lines the device printed.
 * Expected requests are written as their leading hex bytes without CRC, so they match the start of
 * the frame the device logged. The using blocks unwind in reverse, so the window is disposed
 * before its simulator is killed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Client.Tests
{
    /// <summary>One test for each job of the window, driven through its controls.</summary>
    public class JobTests
    {
        /// <summary>Chooses a network model (IO222-E), opens the port and shows the device panel, which stops the poll.</summary>
        private static void OpenQuiet(App app, Device device)
        {
            // Index 2 is IO222-E, by the model order checked in
            // Start_ShowsConfigurationAndModelCounts; button17 is enabled only for that kind of
            // model (see ModelAndLayout_CountsPanelsDoBoxAndResize).
            app.Get<ComboBox>("comboBox_model").SelectedIndex = 2;
            app.Open(device);
            // Showing the device panel stops the live poll, so afterwards the only frames on the
            // line are those the test triggers, and the device's last REQ/RSP lines belong to
            // them.
            app.Click("button17");
        }

        /// <summary>The window logged, byte for byte, the request and the reply that the device printed.</summary>
        private static void AssertLogged(App app, Device device, string request)
        {
            // Request and ReplyTo return the hex text after "REQ " or "RSP "; the log line must
            // end with exactly that text plus one space, whatever numbering or tag precedes it.
            Assert.Contains(app.Log, line => line.EndsWith("TX | " + device.Request(request) + " "));
            Assert.Contains(app.Log, line => line.EndsWith("RX | " + device.ReplyTo(request) + " "));
        }

        [Fact]
        public void Start_ShowsConfigurationAndModelCounts()
        {
            using (App app = new App())
            {
                ComboBox model = app.Get<ComboBox>("comboBox_model");
                // The order matters: other tests pick models by index, 1 for IO444-C, 2 for
                // IO222-E and 3 for IO3232-E.
                Assert.Equal(new[] { "IO888-C", "IO444-C", "IO222-E", "IO3232-E" }, model.Items.Cast<string>());
                Assert.Equal("IO888-C", model.Text);
                Assert.Equal("1", app.Get<TextBox>("txtaddr").Text);
                Assert.Equal("500", app.Get<Label>("label28_timeout").Text);
                Assert.Equal("8", app.Get<TextBox>("txtDONum").Text);
                Assert.Equal("8", app.Get<TextBox>("txtDINum").Text);
                Assert.Equal("4", app.Get<TextBox>("textBox_AInum").Text);
                Assert.Equal(4, app.Get<DataGridView>("dataGridView2_ai").RowCount);
                // Row 1 carries the formula %s/10, which later tests rely on to turn a raw 100
                // into 10.
                Assert.Equal("%s/10", app.Cell("dataGridView2_ai", 1, 3));
                Assert.StartsWith("VELBEVEX-IO V", app.Form.Text);
                // App closes and records every message box, so an empty list means startup raised
                // none.
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void Connect_OpensWritesSettingsBackAndCloses()
        {
            using (Device device = new Device())
            using (App app = new App())
            {
                // Address and model are changed before opening, so the config checks below show
                // that opening saves the current settings rather than the old ones.
                app.SetText("txtaddr", "3");
                app.Get<ComboBox>("comboBox_model").SelectedIndex = 1;
                app.Open(device);
                Assert.True(app.Get<Button>("button_close").Enabled);
                Assert.False(app.Get<Button>("btnopen").Enabled);
                // Config rereads the file from disk on each access, so these values prove the file
                // was rewritten when the port opened.
                var config = app.Config;
                Assert.Equal(device.Link, (string)config["com"]);
                Assert.Equal("9600", (string)config["baudl"]);
                Assert.Equal("3", (string)config["addr"]);
                Assert.Equal("IO444-C", (string)config["model"]);
                Assert.Equal("2000", (string)config["mqtt_addr"]);
                Assert.Equal("RTU从站", (string)config["工作模式"]["0"]);

                app.Click("button_close");
                Assert.True(app.Get<Button>("btnopen").Enabled);
                // With the port name emptied, opening stops at a message box, and its text is the
                // only one caught.
                app.SetText("cbxPortNum", "");
                app.Click("btnopen");
                Assert.Equal(new[] { "串口号为空！" }, app.Messages);
            }
        }

        [Fact]
        public void LiveMonitor_ShowsDeviceStateAndCountsPolls()
        {
            // The simulator reports DI states 1,0,1 and raw AI values 235 and 100.
            using (Device device = new Device("--di", "1,0,1", "--ai", "235,100"))
            using (App app = new App())
            {
                app.Open(device);
                Label count = app.Get<Label>("label24_commcnt");
                // No read button is pressed: once the port opens, the window polls on its own, and
                // three counted polls plus the first AI value show that the poll runs and fills
                // the grid.
                Assert.True(app.WaitFor(() => int.Parse(count.Text) >= 3 && app.Cell("dataGridView2_ai", 0, 1) == "235"));
                // ImageIndex 1 is the lit DI picture and 0 the dark one, matching the device's
                // 1,0,1.
                Assert.Equal(1, app.Get<Button>("btnDI1").ImageIndex);
                Assert.Equal(0, app.Get<Button>("btnDI2").ImageIndex);
                Assert.Equal(1, app.Get<Button>("btnDI3").ImageIndex);
                // Row 1 applies %s/10 to the raw 100, giving 10.
                Assert.Equal("10", app.Cell("dataGridView2_ai", 1, 2));
                Assert.False(app.Get<CheckBox>("checkBox1").Checked);
                Assert.Equal("0", app.Get<Label>("label25_errcnt").Text);

                // Clicking label8 clears the poll counter, so 1.1 s later fewer than three polls
                // have been counted again.
                app.Raise(app.Get<Label>("label8"), "OnClick", EventArgs.Empty);
                app.Pump(1100);
                Assert.True(int.Parse(count.Text) < 3);

                // A cleared DO count is left alone by the display until it is a number again.
                app.SetText("txtDONum", "");
                app.Pump(1100);
                Assert.True(app.Get<CheckBox>("checkBox1").Visible);
            }
        }

        [Fact]
        public void OneDo_SwitchesCoilAndWritesModeRegisters()
        {
            using (Device device = new Device())
            using (App app = new App())
            {
                // Register mode with the port closed: on and off send nothing.
                app.Get<ComboBox>("comboBox3").SelectedIndex = 1;
                // Switch raises Click and then MouseClick, so two calls turn checkBox2 on and off;
                // App would have caught a message box for any refused write.
                app.Switch("checkBox2");
                app.Switch("checkBox2");
                Assert.Empty(app.Messages);
                // Back to mode index 0 before opening, which writes coils with function 15.
                app.Get<ComboBox>("comboBox3").SelectedIndex = 0;

                app.Open(device);
                app.Switch("checkBox1");
                // Coil mode sends function 0F, start 0, one coil and one data byte: 01 for on,
                // then 00 for off. A non-null ReplyTo means the device answered that exact
                // request.
                Assert.NotNull(device.ReplyTo("01 0F 00 00 00 01 01 01"));
                app.Switch("checkBox1");
                Assert.NotNull(device.ReplyTo("01 0F 00 00 00 01 01 00"));

                // Mode index 1 writes two holding registers instead of a coil: for DO2 it writes
                // 0x0004 and 0x000A at register 8. Mode index 2 for DO3 writes 0x0002 and 0x000A
                // at register 13 (0x0D).
                app.Get<ComboBox>("comboBox3").SelectedIndex = 1;
                app.Switch("checkBox2");
                Assert.NotNull(device.ReplyTo("01 10 00 08 00 02 04 00 04 00 0A"));
                app.Get<ComboBox>("comboBox3").SelectedIndex = 2;
                app.Switch("checkBox3");
                Assert.NotNull(device.ReplyTo("01 10 00 0D 00 02 04 00 02 00 0A"));

                // A coil write that times out is shown, and the switch goes back to the state kept.
                app.Get<ComboBox>("comboBox3").SelectedIndex = 0;
                // The simulator does not answer station 9, so the coil write times out and exactly
                // one message box is caught.
                app.SetText("txtaddr", "9");
                app.Switch("checkBox4");
                Assert.Single(app.Messages);
                app.Pump(1100);
                Assert.False(app.Get<CheckBox>("checkBox4").Checked);
            }
        }

        [Fact]
        public void AllDo_OnAndOff()
        {
            using (Device device = new Device())
            using (App app = new App())
            {
                app.Open(device);
                // All-on writes eight coils (00 08) in one data byte FF, and all-off writes 00;
                // DO8 follows each write.
                app.Click("btnOpenAll");
                Assert.NotNull(device.ReplyTo("01 0F 00 00 00 08 01 FF"));
                Assert.True(app.Get<CheckBox>("checkBox8").Checked);
                app.Click("btnCloseAll");
                Assert.NotNull(device.ReplyTo("01 0F 00 00 00 08 01 00"));
                Assert.False(app.Get<CheckBox>("checkBox8").Checked);
            }
        }

        [Fact]
        public void ReadDi_ShowsInputs()
        {
            using (Device device = new Device("--di", "0,1"))
            using (App app = new App())
            {
                OpenQuiet(app, device);
                // The read asks for two inputs with function 02, and the device's 0,1 lights only
                // DI2.
                app.Click("button13");
                Assert.Equal(0, app.Get<Button>("btnDI1").ImageIndex);
                Assert.Equal(1, app.Get<Button>("btnDI2").ImageIndex);
                AssertLogged(app, device, "01 02 00 00 00 02");
            }
        }

        [Fact]
        public void ReadAi_ShowsRawAndScaledValues()
        {
            using (Device device = new Device("--ai", "235,100"))
            using (App app = new App())
            {
                OpenQuiet(app, device);
                // button14 reads the two AI values, showing each raw in column 1 and scaled in
                // column 2.
                app.Click("button14");
                Assert.Equal("235", app.Cell("dataGridView2_ai", 0, 1));
                // Row 0 shows the raw 235 unchanged, while row 1 divides its 100 by 10.
                Assert.Equal("235", app.Cell("dataGridView2_ai", 0, 2));
                Assert.Equal("100", app.Cell("dataGridView2_ai", 1, 1));
                Assert.Equal("10", app.Cell("dataGridView2_ai", 1, 2));

                // With 100 put in place of %s, this formula gives 100/, which the script engine
                // cannot evaluate, and the window reports it in one message box.
                app.Get<DataGridView>("dataGridView2_ai").Rows[1].Cells[3].Value = "%s/";
                app.Click("button14");
                Assert.Single(app.Messages);
            }
        }

        [Fact]
        public void Log_ShowsFramesAsSentAndItsTogglesAndMenu()
        {
            using (Device device = new Device("--di", "1"))
            using (App app = new App())
            {
                OpenQuiet(app, device);
                app.Switch("checkBox1");
                // Log lines are numbered from 0 and tagged TX then RX, each ending with a space
                // after the hex text the device printed.
                Assert.Equal("0 | TX | " + device.Request("01 0F 00 00 00 01 01 01") + " ", app.Log[0]);
                Assert.Equal("1 | RX | " + device.ReplyTo("01 0F 00 00 00 01 01 01") + " ", app.Log[1]);
                // The timeout 45 is sent as 00 2D in a function 16 write of one register at 0x03F1
                // (1009).
                app.SetText("textBox_tout", "45");
                app.Click("button_settout");
                AssertLogged(app, device, "01 10 03 F1 00 01 02 00 2D");
                app.Click("button13");
                AssertLogged(app, device, "01 02 00 00 00 02");

                // button20 hides the line numbers and changes its own text, and button21 then
                // hides the TX/RX tag, leaving the bare hex.
                app.Click("button20");
                Assert.Equal("不显示行号", app.Get<Button>("button20").Text);
                app.Switch("checkBox1");
                // The last log line is the reply, because it is logged after its request.
                Assert.StartsWith("RX | 01 0F", app.Log.Last());
                app.Click("button21");
                app.Switch("checkBox1");
                Assert.StartsWith("01 0F", app.Log.Last());

                // button24 empties the log. Restoring both toggles brings numbering back at 0, so
                // the clear also restarts the counter.
                app.Click("button24");
                Assert.Empty(app.Log);
                app.Click("button20");
                app.Click("button21");
                app.Switch("checkBox1");
                Assert.StartsWith("0 | TX | ", app.Log[0]);

                ListBox log = app.Get<ListBox>("listBox1");
                ToolStripItemCollection menu = log.ContextMenuStrip.Items;
                // Select all marks both lines, copy puts each selected line followed by a newline
                // on the clipboard, delete then leaves one line and delete-all leaves none.
                menu["全选ToolStripMenuItem"].PerformClick();
                Assert.Equal(2, log.SelectedItems.Count);
                menu["复制报文ToolStripMenuItem"].PerformClick();
                Assert.Equal(app.Log[0] + "\n" + app.Log[1] + "\n", Clipboard.GetText());
                menu["删除ToolStripMenuItem"].PerformClick();
                Assert.Single(app.Log);
                menu["删除全部ToolStripMenuItem"].PerformClick();
                Assert.Empty(app.Log);
            }
        }

        [Fact]
        public void RawFrames_AddCrcSendAndKeepHistory()
        {
            using (Device device = new Device())
            using (App app = new App())
            {
                // A network model lets the device panel stop the poll, which would share the line.
                app.Get<ComboBox>("comboBox_model").SelectedIndex = 2;
                // btnopen is never clicked: button22 sends the raw frame on whatever port
                // cbxPortNum names.
                app.Click("button17");
                app.SetText("cbxPortNum", device.Link);
                app.SetText("textBox3", "01 03 00 00 00 01");
                // button23 appends the CRC-16/Modbus of the typed bytes, low byte first. For 01 03
                // 00 00 00 01 the CRC is 0x0A84, written 84 0A, and the text is rebuilt with a
                // space before each byte and one at the end.
                app.Click("button23");
                Assert.Equal(" 01 03 00 00 00 01 84 0A ", app.Get<TextBox>("textBox3").Text);
                app.Click("button22");
                // The TX line repeats the box text exactly, so two spaces follow the bar.
                Assert.Equal("0 | TX |  01 03 00 00 00 01 84 0A ", app.Log[0]);
                Assert.Equal("1 | RX | " + device.ReplyTo("01 03 00 00 00 01 84 0A") + " ", app.Log[1]);
                ComboBox history = app.Get<ComboBox>("comboBox4");
                // The sent frame becomes history entry 0; Trim drops the spaces the box text
                // carries.
                Assert.Equal("01 03 00 00 00 01 84 0A", history.Items[0].ToString().Trim());

                // btnClear empties the frame box, and choosing history entry 0 puts that entry's
                // text back unchanged.
                app.Click("btnClear");
                Assert.Equal("", app.Get<TextBox>("textBox3").Text);
                history.SelectedIndex = 0;
                Assert.Equal(history.Items[0].ToString(), app.Get<TextBox>("textBox3").Text);
            }
        }

        [Fact]
        public void DeviceParameters_ReadWriteAllAndOne()
        {
            // Registers 1000 to 1009 hold 3,0,5,1,0,1,0,60,0,30, one value each.
            using (Device device = new Device("--hr", "1000=3,0,5,1,0,1,0,60,0,30"))
            using (App app = new App())
            {
                OpenQuiet(app, device);
                // button25 fills the panel: baud index 3 from 1000, address 5 from 1002, timer 60
                // from 1007, timeout 30 from 1009, and the two index-1 boxes from the 1s at 1003
                // and 1005.
                app.Click("button25");
                Assert.Equal("5", app.Get<TextBox>("textBox_swaddr").Text);
                Assert.Equal(3, app.Get<ComboBox>("comboBox_sbaud").SelectedIndex);
                Assert.Equal(1, app.Get<ComboBox>("comboBox_mode").SelectedIndex);
                Assert.Equal("60", app.Get<TextBox>("textBox_setupi").Text);
                Assert.Equal("30", app.Get<TextBox>("textBox_tout").Text);
                Assert.Equal(1, app.Get<ComboBox>("comboBox_bound").SelectedIndex);

                app.SetText("textBox_swaddr", "7");
                // button26 writes the panel one register per function 16 request: the new address
                // 7 goes to 0x03EA (1002) and the unchanged baud index 3 goes to 0x03E8 (1000).
                app.Click("button26");
                Assert.NotNull(device.ReplyTo("01 10 03 EA 00 01 02 00 07"));
                Assert.NotNull(device.ReplyTo("01 10 03 E8 00 01 02 00 03"));
                app.SetText("textBox_setupi", "90");
                // This button writes only 0x03EF (1007), with 90 sent as 0x5A.
                app.Click("button_setupi");
                Assert.NotNull(device.ReplyTo("01 10 03 EF 00 01 02 00 5A"));
            }
        }

        [Fact]
        public void SerialPort3_ReadWriteAndLock()
        {
            // The first simulator holds 2,1,9,3 from register 1000 and 0x0100 at 1005; the second
            // holds only 0x55AA at 1005.
            using (Device device = new Device("--hr", "1000=2,1,9,3", "--hr", "1005=0x0100"))
            using (Device locked = new Device("--hr", "1005=0x55AA"))
            using (App app = new App())
            {
                app.Open(device);
                // button10 reads the serial-port panel; 0x0100 at 1005 shows as function index 1
                // with the box enabled.
                app.Click("button10");
                ComboBox function = app.Get<ComboBox>("comboBox5");
                Assert.Equal(2, app.Get<ComboBox>("comboBox1").SelectedIndex);
                Assert.Equal(1, app.Get<ComboBox>("comboBox6_par").SelectedIndex);
                Assert.Equal("9", app.Get<TextBox>("textBox1_serialrelay_addr").Text);
                Assert.Equal(3, app.Get<ComboBox>("comboBox2").SelectedIndex);
                Assert.Equal(1, function.SelectedIndex);
                Assert.True(function.Enabled);

                app.Get<ComboBox>("comboBox1").SelectedIndex = 4;
                function.SelectedIndex = 0;
                // button3 writes one register per request: comboBox1 index 4 to 1000, comboBox2
                // index 3 to 1003 (0x03EB) and function index 0 to 1005 (0x03ED).
                app.Click("button3");
                Assert.NotNull(device.ReplyTo("01 10 03 E8 00 01 02 00 04"));
                Assert.NotNull(device.ReplyTo("01 10 03 EB 00 01 02 00 03"));
                Assert.NotNull(device.ReplyTo("01 10 03 ED 00 01 02 00 00"));

                // Closing first re-enables btnopen, so the window can open on the second
                // simulator's link.
                app.Click("button_close");
                app.Open(locked);
                app.Click("button10");
                // With 0x55AA at 1005, the function box is forced to index 0 and disabled, and the
                // write still sends 1000 but leaves 1005 alone.
                Assert.Equal(0, function.SelectedIndex);
                Assert.False(function.Enabled);
                app.Click("button3");
                Assert.NotNull(locked.ReplyTo("01 10 03 E8 00 01 02 00 00"));
                Assert.DoesNotContain(locked.Lines, line => line.StartsWith("REQ 01 10 03 ED"));
            }
        }

        [Fact]
        public void Logic_ReadWriteRoundTripsFloatsAndTabIsRefusedForOtherModels()
        {
            // Registers 4000 to 4006 hold one logic row: mode 2, values 5 and 6, then two floats
            // of two registers each, low word first.
            using (Device device = new Device("--hr", "4000=2,5,6,0,0x3FC0,0,0xC010"))
            using (App app = new App())
            {
                // Selecting the logic tab snaps back to tab 0 for the default IO888-C, and the
                // selection holds once IO444-C is chosen.
                TabControl tabs = app.Get<TabControl>("tabControl1");
                tabs.SelectedIndex = 1;
                Assert.Equal(0, tabs.SelectedIndex);
                app.Get<ComboBox>("comboBox_model").SelectedIndex = 1;
                tabs.SelectedIndex = 1;
                Assert.Equal(1, tabs.SelectedIndex);

                app.Open(device);
                app.Click("button_readlogic");
                Assert.Equal("输入闭合时，输出断开", app.Cell("dataGridView2", 0, 1));
                Assert.Equal("5", app.Cell("dataGridView2", 0, 2));
                Assert.Equal("6", app.Cell("dataGridView2", 0, 3));
                // 0x0000 then 0x3FC0 form 0x3FC00000, which is 1.5; 0x0000 then 0xC010 form
                // 0xC0100000, which is -2.25.
                Assert.Equal("1.5", app.Cell("dataGridView2", 0, 4));
                Assert.Equal("-2.25", app.Cell("dataGridView2", 0, 5));

                app.Click("button_setlogic");
                // The write starts at 4000 (0x0FA0) with 35 registers and 70 bytes (0x23, 0x46).
                // Its first seven registers equal those read, so the floats round-trip word for
                // word.
                Assert.NotNull(device.ReplyTo("01 10 0F A0 00 23 46 00 02 00 05 00 06 00 00 3F C0 00 00 C0 10 00 00"));
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void SlaveNodes_ReadAndWrite()
        {
            // Each slave row takes three registers: the node in the high byte and the function in
            // the low byte, then start and count. So 0x0503 is node 5 with function 03, and 0x0A01
            // is node 10 with function 01.
            using (Device device = new Device("--hr", "3000=0x0503,100,8,0x0A01,0,16"))
            using (App app = new App())
            {
                OpenQuiet(app, device);
                // button19 shows the slave panel, then button_readslave reads its rows.
                app.Click("button19");
                app.Click("button_readslave");
                Assert.Equal("5", app.Cell("dataGridView1", 0, 1));
                Assert.Equal("HoldingReg[03]", app.Cell("dataGridView1", 0, 2));
                Assert.Equal("100", app.Cell("dataGridView1", 0, 3));
                Assert.Equal("8", app.Cell("dataGridView1", 0, 4));
                Assert.Equal("10", app.Cell("dataGridView1", 1, 1));
                Assert.Equal("Coil[01]", app.Cell("dataGridView1", 1, 2));

                app.Get<DataGridView>("dataGridView1").Rows[0].Cells[3].Value = "200";
                // The write sends 72 registers (0x48, 144 bytes) from 3000 (0x0BB8), with row 0's
                // start now 200 (00 C8) and the rest as read.
                app.Click("button_writeslave");
                Assert.NotNull(device.ReplyTo("01 10 0B B8 00 48 90 05 03 00 C8 00 08 0A 01 00 00 00 10 00 00"));
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void Cloud_WriteAllReadBackAndWriteOne()
        {
            using (Device device = new Device())
            using (App app = new App())
            {
                OpenQuiet(app, device);
                // button18 shows the cloud panel. button27 writes all five fields; after they are
                // emptied, button9 reads them back.
                app.Click("button18");
                string[] fields = { "textBox1_serveraddr", "textBox1_serport", "textBox1_mqttid", "textBox1_devsecret", "textBox1_productkey" };
                string[] values = { "mqtt.example.org", "1883", "dev01", "s3cret", "pk9" };
                for (int i = 0; i < fields.Length; i++)
                    app.SetText(fields[i], values[i]);
                app.Click("button27");
                foreach (string field in fields)
                    app.SetText(field, "");
                app.Click("button9");
                // Read-back text may keep trailing NUL padding from the registers, so it is
                // trimmed before comparing.
                Assert.Equal(values, fields.Select(field => app.Get<TextBox>(field).Text.TrimEnd('\0')));

                app.SetText("textBox1_sub", "t/sub");
                app.Click("button6");
                // t/sub goes to 0x083E (2110) as three registers, two characters each with the
                // first in the low byte: t,/ gives 0x2F74, s,u gives 0x7573 and b alone gives
                // 0x0062.
                Assert.NotNull(device.ReplyTo("01 10 08 3E 00 03 06 2F 74 75 73 00 62"));
            }
        }

        [Fact]
        public void DeviceAddress_ReadThroughStation254()
        {
            using (Device device = new Device("--station", "7"))
            using (App app = new App())
            {
                // The simulator answers as station 7, while the window asks station 254 (FE) for
                // one input register at 1000 and then shows 7.
                OpenQuiet(app, device);
                app.Click("button100");
                Assert.Equal("7", app.Get<Label>("label14_caddr").Text);
                AssertLogged(app, device, "FE 04 03 E8 00 01");
                // button15 sets the window's own station address to 254.
                app.Click("button15");
                Assert.Equal("254", app.Get<TextBox>("txtaddr").Text);
            }
        }

        [Fact]
        public void Language_EnglishAndBackToChinese()
        {
            using (App app = new App())
            {
                // English relabels buttons, combo items and grid headers alike.
                app.Menu("englishToolStripMenuItem");
                Assert.Equal("Open", app.Get<Button>("btnopen").Text);
                Assert.Equal("Latching", app.Get<ComboBox>("comboBox3").Items[0]);
                Assert.Equal("Off", app.Get<ComboBox>("comboBox2").Items[5]);
                Assert.Equal("Formula", app.Get<DataGridView>("dataGridView2_ai").Columns["Column4"].HeaderText);
                // The log toggles also show English texts after being switched, not only in their
                // first state.
                app.Click("button20");
                app.Click("button21");
                Assert.Equal("Hide line number", app.Get<Button>("button20").Text);
                Assert.Equal("Hide TX/RX", app.Get<Button>("button21").Text);

                app.Menu("中文ToolStripMenuItem");
                Assert.Equal("打开串口", app.Get<Button>("btnopen").Text);
                Assert.Equal("显示行号", app.Get<Button>("button20").Text);
                Assert.Equal("RTU从站", app.Get<ComboBox>("comboBox2").Items[0]);
            }
            // A window started with lang set to en in config.json comes up in English without any
            // menu click.
            using (App app = new App(config => config["lang"] = "en"))
            {
                Assert.Equal("Open", app.Get<Button>("btnopen").Text);
                Assert.Equal("Show TX/RX", app.Get<Button>("button21").Text);
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void Menus_AboutVendorSiteAndExit()
        {
            using (App app = new App())
            {
                string about = null;
                // The about box is not a message box, so OnDialog gets it; it records every
                // control's text joined by | and presses okButton.
                app.OnDialog = dialog =>
                {
                    about = string.Join("|", dialog.Controls.Cast<Control>().Select(control => control.Text));
                    ((Button)dialog.Controls.Find("okButton", true)[0]).PerformClick();
                };
                app.Menu("guanyToolStripMenuItem");
                // The version shown is the title text after its fixed prefix.
                Assert.Equal("Client|版本 " + app.Form.Text.Substring("VELBEVEX-IO V".Length) + "|OK", about);

                // A recording xdg-open first on PATH: the desktop's opener gets the address.
                string bin = Path.Combine(app.Folder, "bin"), opened = Path.Combine(app.Folder, "opened");
                Directory.CreateDirectory(bin);
                File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\necho \"$@\" > " + opened + "\n");
                // The script must be executable for the menu's process start to run it.
                System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
                string path = Environment.GetEnvironmentVariable("PATH");
                Environment.SetEnvironmentVariable("PATH", bin + ":" + path);
                try
                {
                    app.Menu("wwwhy3iotcomToolStripMenuItem");
                    Assert.True(app.WaitFor(() => File.Exists(opened)));
                }
                finally
                {
                    // PATH is restored in finally, even when the menu or the wait fails, so later
                    // tests see the old value.
                    Environment.SetEnvironmentVariable("PATH", path);
                }
                Assert.Equal("http://www.vendor.example", File.ReadAllText(opened).Trim());
                // Opening the site leaves the window open. The exit item then disposes it, and
                // App.Dispose allows for that by checking IsDisposed.
                Assert.False(app.Form.IsDisposed);

                app.Menu("退出ToolStripMenuItem");
                Assert.True(app.Form.IsDisposed);
            }
        }

        [Fact]
        public void ModelAndLayout_CountsPanelsDoBoxAndResize()
        {
            using (App app = new App())
            {
                ComboBox model = app.Get<ComboBox>("comboBox_model");
                // IO222-E gives two DO, hides DO3 and groupBox6, shows two AI rows and enables
                // button17.
                model.SelectedIndex = 2;
                Assert.Equal("2", app.Get<TextBox>("txtDONum").Text);
                Assert.False(app.Get<GroupBox>("groupBox6").Visible);
                Assert.True(app.Get<Button>("button17").Enabled);
                Assert.False(app.Get<CheckBox>("checkBox3").Visible);
                Assert.Equal(2, app.Get<DataGridView>("dataGridView2_ai").RowCount);

                // button19 and button16 each bring their panel to the front, at child index 0 of
                // the form.
                app.Click("button19");
                Assert.Equal(0, app.Form.Controls.GetChildIndex(app.Get<GroupBox>("groupBox10")));
                app.Click("button16");
                Assert.Equal(0, app.Form.Controls.GetChildIndex(app.Get<GroupBox>("groupBox8")));

                model.SelectedIndex = 3;
                // IO3232-E shows 32 DO switches and 32 DI buttons.
                Assert.True(app.Get<CheckBox>("checkBox32").Visible);
                Assert.True(app.Get<Button>("btnDI32").Visible);
                // A DO count over the model's 32 is clamped back to 32.
                app.SetText("txtDONum", "40");
                Assert.Equal("32", app.Get<TextBox>("txtDONum").Text);
                // Empty and negative DO counts and an empty DI count all leave DO32 visible.
                app.SetText("txtDONum", "");
                app.SetText("txtDONum", "-1");
                app.SetText("txtDINum", "");
                Assert.True(app.Get<CheckBox>("checkBox32").Visible);
                app.SetText("txtDINum", "3");
                // A DI count of 3 hides DI4.
                Assert.False(app.Get<Button>("btnDI4").Visible);

                // IO444-C shows groupBox6 again and disables button17.
                model.SelectedIndex = 1;
                Assert.True(app.Get<GroupBox>("groupBox6").Visible);
                Assert.False(app.Get<Button>("button17").Enabled);

                Label doToggle = app.Get<Label>("label38");
                // Each click on label38 toggles the DO group, groupBox3.
                app.Raise(doToggle, "OnClick", EventArgs.Empty);
                Assert.False(app.Get<GroupBox>("groupBox3").Visible);
                app.Raise(doToggle, "OnClick", EventArgs.Empty);
                Assert.True(app.Get<GroupBox>("groupBox3").Visible);

                GroupBox connection = app.Get<GroupBox>("groupBox1");
                int width = connection.Width;
                // Widening the client area by a quarter and raising ResizeEnd scales groupBox1 by
                // the same ratio with integer division, so a width of 400 becomes 500.
                app.Form.ClientSize = new System.Drawing.Size(app.Form.ClientSize.Width * 5 / 4, app.Form.ClientSize.Height);
                app.Raise(app.Form, "OnResizeEnd", EventArgs.Empty);
                Assert.Equal(width * 5 / 4, connection.Width);
            }
        }
    }
}
