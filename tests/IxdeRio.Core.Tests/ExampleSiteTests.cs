/*
 * Drives the example MVC site over HTTP and checks what comes back. Setting reads keys from the
 * test assembly's own .config file. Send issues a GET or a form POST and returns error responses
 * instead of throwing. Text and Png turn a response into a string or a checked bitmap. One
 * CookieContainer passed across several Send calls carries the login cookie, so the steps of the
 * account test depend on running in order.
 */
using System;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Security.Principal;
using System.Text;
using IxdeRio.Core.Mvc3.Entities;
using Xunit;

namespace IxdeRio.Core.Tests
{
    // The example MVC 3 site (001_IxdeRioCore/example), which tests/run.sh serves on this machine.
    public class ExampleSiteTests
    {
        /// <summary>
        /// Opens the config file beside the test assembly by its path, not the host's
        /// configuration; a missing key leaves Settings[key] null, so reading Value throws
        /// NullReferenceException.
        /// </summary>
        public static string Setting(string key)
        {
            var map = new ExeConfigurationFileMap { ExeConfigFilename = typeof(ExampleSiteTests).Assembly.Location + ".config" };
            return ConfigurationManager.OpenMappedExeConfiguration(map, ConfigurationUserLevel.None).AppSettings.Settings[key].Value;
        }

        static HttpWebResponse Send(string path, CookieContainer cookies = null, string form = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(Setting("ExampleSiteUrl") + path);
            // With no container the request carries no cookies, which is how the last Status call
            // in the account test acts as a separate, anonymous client.
            request.CookieContainer = cookies ?? new CookieContainer();
            // A null form means a plain GET; otherwise the string is sent as an already-encoded
            // urlencoded body, with ContentLength taken from its UTF-8 byte count before the body
            // is written.
            if (form != null)
            {
                byte[] body = Encoding.UTF8.GetBytes(form);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream()) stream.Write(body, 0, body.Length);
            }
            // GetResponse throws WebException for 4xx and 5xx statuses; the filter below hands
            // back the response it carries, so tests can assert on codes such as 401, while
            // failures with no response at all still throw.
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                return (HttpWebResponse)e.Response;
            }
        }

        static string Text(HttpWebResponse response)
        {
            // The response is disposed here, so callers pass a fresh one and must not use it
            // afterwards.
            using (response)
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        static Bitmap Png(string path)
        {
            using (HttpWebResponse response = Send(path))
            {
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                Assert.Equal("image/png", response.ContentType);
                var memory = new MemoryStream();
                response.GetResponseStream().CopyTo(memory);
                // The leading bytes must match the start of the PNG signature, so a wrong body
                // fails here rather than inside Bitmap.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new ArraySegment<byte>(memory.ToArray(), 0, 4));
                // The MemoryStream is not disposed because a Bitmap built from a stream needs that
                // stream for as long as the bitmap lives.
                return new Bitmap(memory);
            }
        }

        [Fact]
        public void DrawLineWithGradient_ReturnsAPngOfTheAskedSize()
        {
            using (Bitmap line = Png("CommonActions/DrawLineWithGradient?length=60&startColor=FF0000&endColor=0000FF&lineDirection=Vertical&lineWeight=4"))
            {
                // A vertical line is lineWeight wide and length tall, so 4 and 60 give 4×60; a red
                // top pixel and a blue pixel at row 59 show the gradient runs from startColor to
                // endColor.
                Assert.Equal(new Size(4, 60), line.Size);
                Assert.True(line.GetPixel(0, 0).R > 200 && line.GetPixel(0, 59).B > 200);
            }
            // Without lineWeight the horizontal line comes back one pixel tall.
            using (Bitmap line = Png("CommonActions/DrawLineWithGradient?length=30&startColor=00FF00&endColor=00FF00&lineDirection=Horizontal"))
                Assert.Equal(new Size(30, 1), line.Size);
        }

        [Fact]
        public void Account_LogsInShowsTheUserAndLogsOut()
        {
            var cookies = new CookieContainer();
            // Status answers with one line of four key=value pairs; before login the ids and the
            // principal are empty.
            Assert.Equal("UserId=; UserName=; IsAuthenticationNeeded=True; Principal=", Text(Send("Account/Status", cookies)));

            HttpWebResponse refused = Send("Account/LogIn", cookies, "userName=demo&password=wrong");
            // Because of Send's catch, the refused login yields a 401 response rather than an
            // exception; closing it frees the connection.
            Assert.Equal(HttpStatusCode.Unauthorized, refused.StatusCode);
            refused.Close();

            // The LogIn response already names the user, but its Principal is still empty; the
            // following request, which carries the login cookie, shows demo.
            Assert.Equal("UserId=1; UserName=demo; IsAuthenticationNeeded=False; Principal=",
                Text(Send("Account/LogIn", cookies, "userName=demo&password=demo-password")));
            Assert.Equal("UserId=1; UserName=demo; IsAuthenticationNeeded=False; Principal=demo", Text(Send("Account/Status", cookies)));
            // The same request without the cookie container is not logged in.
            Assert.Equal("UserId=; UserName=; IsAuthenticationNeeded=True; Principal=", Text(Send("Account/Status")));

            // LogOut's own response still shows Principal=demo because that request arrived
            // authenticated; the next Status shows it cleared.
            Assert.Equal("UserId=; UserName=; IsAuthenticationNeeded=True; Principal=demo", Text(Send("Account/LogOut", cookies)));
            Assert.Equal("UserId=; UserName=; IsAuthenticationNeeded=True; Principal=", Text(Send("Account/Status", cookies)));

            // The site's principal holds no roles.
            Assert.False(new SitePrincipal(new GenericIdentity("demo")).IsInRole("admin"));
        }
    }
}
