/*
 * Checks that HttpHelper's Get and Post answer a Basic authentication challenge with the given
 * user name and password. A small TCP server on loopback replies 401 with a challenge until a
 * request carries credentials. It then echoes the method and the decoded user:password, so the
 * assertions see exactly what reached the wire.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using IxdeRio.Core.Web;
using Xunit;

namespace IxdeRio.Core.Tests
{
    public class HttpHelperTests
    {
        [Fact]
        public void GetAndPost_SendCredentialsToTheServer()
        {
            // Binding to port 0 lets the OS pick a free port; the probe is stopped and that port
            // reused for the real listener.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();

            string url = string.Format("http://127.0.0.1:{0}/echo/", port);
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            // A minimal HTTP server: challenges for Basic credentials, then echoes the method and the credentials.
            Task.Run(() =>
            {
                while (true)
                {
                    using (TcpClient client = listener.AcceptTcpClient())
                    using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                    {
                        // The method is the first token of the request line; headers are then read
                        // up to the blank line that ends them.
                        string method = reader.ReadLine().Split(' ')[0], credentials = null, line;
                        while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                        {
                            if (line.StartsWith("Authorization: Basic "))
                                credentials = Encoding.UTF8.GetString(Convert.FromBase64String(line.Substring(21)));
                        }
                        string body = credentials == null ? "" : method + " " + credentials;
                        // Without credentials the reply is 401 with a WWW-Authenticate challenge
                        // and an empty body, which prompts the client to retry with its
                        // credentials.
                        string head = credentials == null ? "401 Unauthorized\r\nWWW-Authenticate: Basic realm=\"test\"" : "200 OK";
                        byte[] response = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0}\r\nContent-Length: {1}\r\nConnection: close\r\n\r\n{2}", head, body.Length, body));
                        client.GetStream().Write(response, 0, response.Length);
                    }
                }
            });

            Assert.Equal("GET john:secret", HttpHelper.Get(url, "john", "secret"));
            Assert.Equal("POST ann:pw", HttpHelper.Post(url, "ann", "pw"));
            // With no credentials given, the 401 reaches the caller as a WebException.
            Assert.Throws<WebException>(() => HttpHelper.Get(url));
            // Stopping the listener makes the pending AcceptTcpClient throw, which ends the server
            // loop.
            listener.Stop();
        }
    }
}
