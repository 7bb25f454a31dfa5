/*
 * Hosts a test controller in an in-memory HttpServer with the multipart formatter added, posts a
 * licence file as multipart form data and checks the status and JSON body returned. A readable
 * serialized licence binds to the model; a truncated XML file or a request with no file part is
 * expected to bind as null and get ForbiddenActionResult.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Web.Http;
using System.Xml.Serialization;
using BellaTro.Infrastructure.ActionResults;
using BellaTro.Infrastructure.Formatters;
using BellaTro.Infrastructure.Models;
using Xunit;

namespace BellaTroTests
{
    /// <summary>ForbiddenActionResult and the licence upload formatter in an in-memory Web API host.</summary>
    public class WebApiTests
    {
        /// <summary>
        /// Reached through the route {controller} by its name without the Controller suffix.
        /// </summary>
        public class InfraLicenceUploadController : ApiController
        {
            public IHttpActionResult Post(LicenseViewModel license)
            {
                if (license == null)
                    return new ForbiddenActionResult(Request, "Licence file unreadable");
                // Ok serializes the string as JSON, hence the quotes in the expected bodies.
                return Ok(license.Owner + "|" + license.Email + "|" + license.ExpirationDate.ToString("yyyy-MM-dd"));
            }
        }

        [Fact]
        public void UploadedLicenceFileIsReadIntoTheModel()
        {
            var file = new MemoryStream();
            new XmlSerializer(typeof(LicenseViewModel)).Serialize(file, new LicenseViewModel { Owner = "Ada", Email = "ada@example.org", ExpirationDate = new DateTime(2031, 5, 17) });

            var (status, body) = Upload(file.ToArray());

            Assert.Equal(HttpStatusCode.OK, status);
            Assert.Equal("\"Ada|ada@example.org|2031-05-17\"", body);
        }

        [Theory]
        [InlineData("<LicenseViewModel><Owner>Ada</Owner>")]
        [InlineData(null)]
        public void BrokenOrMissingLicenceFileIsForbiddenWithTheReason(string file)
        {
            var (status, body) = Upload(file == null ? null : Encoding.UTF8.GetBytes(file));

            Assert.Equal(HttpStatusCode.Forbidden, status);
            Assert.Equal("\"Licence file unreadable\"", body);
        }

        private static (HttpStatusCode, string) Upload(byte[] file)
        {
            var config = new HttpConfiguration();
            config.Routes.MapHttpRoute("upload", "{controller}");
            config.Formatters.Add(new MultipartFormDataMediaTypeFormatter());
            var content = new MultipartFormDataContent();
            // Without a file the multipart content has no part at all.
            if (file != null)
                content.Add(new ByteArrayContent(file), "file", "licence.lic");
            using (var client = new HttpClient(new HttpServer(config)))
            {
                // HttpServer handles the request in process, so .Result completes without any
                // network.
                var response = client.PostAsync("http://localhost/InfraLicenceUpload", content).Result;
                return (response.StatusCode, response.Content.ReadAsStringAsync().Result);
            }
        }
    }
}
