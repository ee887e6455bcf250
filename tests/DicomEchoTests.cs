/*
 * Tests run the DicomEcho form and EchoRQ against a real peer. Each Theory case starts storescp on
 * a free loopback port, clicks Echo, compares the label text and then stops the process. One test
 * calls EchoRQ.EchoRSPAsync on a port where nothing listens and expects the SocketException to
 * reach the caller. The last raises KeyPress on the port box through reflection and checks which
 * keys were marked handled.
 */
using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Xunit;

namespace DicomEcho.Tests
{
    public class DicomEchoTests
    {
        private static int FreePort()
        {
            // Binding to port 0 lets the system pick an unused port, and the listener is stopped
            // at once, so storescp can take the port, or nothing listens on it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts storescp on a free port and waits until it accepts connections.
        /// </summary>
        private static Process StartStorescp(string options, out int port)
        {
            port = FreePort();
            var storescp = Process.Start(new ProcessStartInfo("storescp", options + " " + port) { UseShellExecute = false });
            // There are up to 50 retries, 100 ms apart, about five seconds in all. On the next
            // failure the filter is false and the SocketException leaves the method.
            for (var tries = 0; ; tries++)
            {
                try
                {
                    new TcpClient("127.0.0.1", port).Close();
                    return storescp;
                }
                catch (SocketException) when (tries < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Clicks Echo on a shown form, as Program runs it, and returns what the label shows.
        /// </summary>
        private static string Echo(int port)
        {
            using (var form = new DicomEcho())
            {
                form.Show();
                form.Controls["textBoxHostName"].Text = "localhost";
                form.Controls["textBoxDicomPort"].Text = port.ToString();
                ((Button)form.Controls["buttonEcho"]).PerformClick();
                var label = form.Controls["labelRezultEcho"];
                var watch = Stopwatch.StartNew();
                // DoEvents lets the form handle its queued messages while the echo runs. After 20
                // seconds the loop stops and returns the current text, which may still be Wait....
                while (label.Text == "Wait..." && watch.Elapsed < TimeSpan.FromSeconds(20))
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
                return label.Text;
            }
        }

        [Theory]
        [InlineData("", "Success !")]
        [InlineData("--refuse", "Failed !")]
        public void EchoShowsTheAnswerOfThePeer(string options, string shown)
        {
            var storescp = StartStorescp(options, out var port);
            try
            {
                Assert.Equal(shown, Echo(port));
            }
            finally
            {
                // This is in finally so that storescp stops even when the assertion fails.
                storescp.Kill();
            }
        }

        [Fact]
        public async Task EchoToAPortWhereNothingListensThrows()
        {
            await Assert.ThrowsAsync<SocketException>(() => EchoRQ.EchoRSPAsync("LOCALAET", "TESTPACS", "localhost", FreePort()));
        }

        [Fact]
        public void PortBoxTakesDigitsOnly()
        {
            using (var form = new DicomEcho())
            {
                var box = form.Controls["textBoxDicomPort"];
                // OnKeyPress is protected, so it is found with NonPublic binding. Calling it
                // raises the box's KeyPress handlers, and Handled set to true means the key was
                // refused.
                var onKeyPress = typeof(Control).GetMethod("OnKeyPress", BindingFlags.Instance | BindingFlags.NonPublic);
                var letter = new KeyPressEventArgs('a');
                var digit = new KeyPressEventArgs('7');
                onKeyPress.Invoke(box, new object[] { letter });
                onKeyPress.Invoke(box, new object[] { digit });
                Assert.True(letter.Handled);
                Assert.False(digit.Handled);
            }
        }
    }
}
