/*
 * Each test drives the real form through the App and Device test helpers and checks the CRC, the
 * register packing, polling timeouts, Modbus exception replies, the closed-port guard and config
 * loading.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Client.Tests
{
    /// <summary>The rules and error paths that the jobs rest on.</summary>
    public class RuleTests
    {
        [Fact]
        public void Crc16_MatchesKnownFramesAndPadsAnOddDigit()
        {
            using (App app = new App())
            {
                app.SetText("textBox3", "fe 04 03 e8 00 01");
                app.Click("button23");
                Assert.Equal(" FE 04 03 E8 00 01 A5 B5 ", app.Get<TextBox>("textBox3").Text);
                // The 13th digit is a lone "0", which becomes byte 00 before the CRC 0A 63 is
                // appended.
                app.SetText("textBox3", "0103000000010");
                app.Click("button23");
                Assert.Equal(" 01 03 00 00 00 01 00 0A 63 ", app.Get<TextBox>("textBox3").Text);
            }
        }

        [Fact]
        public void RegisterPacking_HexAndStrings()
        {
            using (Frmmain form = new Frmmain())
            {
                // Pairs are read left to right: "1a", "f0", then "z7" gives 07, and the odd
                // trailing "c" is dropped.
                Assert.Equal(new byte[] { 0x1A, 0xF0, 0x07 }, form.StringToByteArray("1af0z7c"));
                // Each register holds two characters with the first in the low byte, so "ab" packs
                // to 0x6261 and "c" to 0x0063.
                Assert.Equal(new ushort[] { 0x6261, 0x0063 }, form.StringToUshort("abc"));
                // An even-length string still gets a trailing all-zero register.
                Assert.Equal(new ushort[] { 0x6261, 0x0000 }, form.StringToUshort("ab"));
                Assert.Equal("host1\0", form.UshortToString(form.StringToUshort("host1")));
            }
        }

        [Fact]
        public void Poll_CountsATimeoutFromAnotherStation()
        {
            using (Device device = new Device())
            using (App app = new App())
            {
                // The device is not set to answer station 9, so every poll times out and no RSP
                // line appears.
                app.SetText("txtaddr", "9");
                app.Open(device);
                Assert.True(app.WaitFor(() => app.Get<Label>("label25_errcnt").Text != "0"));
                Assert.Contains("timed out", app.Get<Label>("label24_errinfo").Text);
                Assert.DoesNotContain(device.Lines, line => line.StartsWith("RSP"));
            }
        }

        [Fact]
        public void ExceptionReply_FailsTheReadWithoutAnRxLine()
        {
            using (Device device = new Device())
            using (App app = new App(config => { config["logic_addr"] = "65530"; config["model"] = "IO444-C"; }))
            {
                app.Open(device);
                app.Get<TabControl>("tabControl1").SelectedIndex = 1;
                app.Click("button_readlogic");
                Assert.Equal(new[] { "读取失败" }, app.Messages);
                // 0x83 is function 03 with the Modbus exception bit set, and exception code 02
                // follows it.
                Assert.Contains(device.Lines, line => line.StartsWith("RSP 01 83 02"));
                Assert.Contains(app.Log, line => line.Contains("TX | 01 03 FF FA"));
                Assert.DoesNotContain(app.Log, line => line.Contains("RX |"));
            }
        }

        [Fact]
        public void ClosedPort_RefusesAction()
        {
            using (App app = new App())
            {
                app.Click("btnOpenAll");
                Assert.Equal(new[] { "串口未打开！" }, app.Messages);
            }
        }

        [Fact]
        public void Config_MissingKeyShowsItsMessage()
        {
            using (App app = new App(config => config.Remove("lang")))
            {
                Assert.Single(app.Messages);
                // A missing "lang" key still leaves all four models loaded.
                Assert.Equal(4, app.Get<ComboBox>("comboBox_model").Items.Count);
            }
        }
    }
}
