/*
 * Lets Web API bind a multipart/form-data upload to LicenseViewModel: it only reads, never writes,
 * and turns the first part of the body into a LicenseViewModel by XML deserialization. Any failure
 * along the way yields null instead of an error.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using BellaTro.Infrastructure.Models;

namespace BellaTro.Infrastructure.Formatters
{
    public class MultipartFormDataMediaTypeFormatter : MediaTypeFormatter
    {
        public MultipartFormDataMediaTypeFormatter()
        {
            SupportedMediaTypes.Add(new MediaTypeHeaderValue("multipart/form-data"));
        }
        public override bool CanReadType(System.Type type)
        {

            return type == typeof(LicenseViewModel);
        }

        public override bool CanWriteType(System.Type type)
        {
            // Returning false leaves every response body to the other registered formatters.
            return false;
        }

        public override async Task<object> ReadFromStreamAsync(System.Type type, Stream readStream, HttpContent content, IFormatterLogger formatterLogger)
        {
            if (content.IsMimeMultipartContent())
            {
                MultipartMemoryStreamProvider provider = await content.ReadAsMultipartAsync();
                // Only the first part is read; any further parts are ignored.
                HttpContent file1 = provider.Contents.FirstOrDefault();

                if (file1 != null)
                {
                    var stream = await file1.ReadAsStreamAsync();
                    LicenseViewModel license = null;
                    try
                    {
                        license = GetLicenseFromStream(stream);
                    }
                    catch (System.Exception)
                    {
                        // license is still null here, so a bad or unreadable XML part binds as
                        // null.
                        return license;
                    }

                    return license;
                }
            }
      
            return null;
        }


        private LicenseViewModel GetLicenseFromStream(Stream stream)
        {
            XmlSerializer xmlFormat = new XmlSerializer(typeof(LicenseViewModel));
            // With DTD processing prohibited, a document containing a DTD makes the reader throw,
            // which ReadFromStreamAsync turns into a null result; with no resolver, no external
            // resources are fetched.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
            using (var reader = XmlReader.Create(stream, settings))
            {
                return (LicenseViewModel)xmlFormat.Deserialize(reader);
            }
        }
    }
}
