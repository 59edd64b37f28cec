/*
 * Converts objects to XML text and back with XmlSerializer, and gzips or ungzips byte arrays with
 * SharpZipLib. The nested Utf8StringWriter supplies the writer used for XML output.
 */
namespace UniversalLib
{
    using System.IO;
    using System.Text;
    using System.Xml;
    using System.Xml.Serialization;

    using ICSharpCode.SharpZipLib.Core;
    using ICSharpCode.SharpZipLib.GZip;

    public static class Utils
    {
        #region Public Methods and Operators

        public static T DeserializeXml<T>(byte[] data)
        {
            // Reads the bytes as UTF-8 and passes the text to the string overload.
            string xmlString = Encoding.UTF8.GetString(data, 0, data.Length);
            return DeserializeXml<T>(xmlString);
        }

        public static T DeserializeXml<T>(string xml)
        {
            StringReader textReader = null;
            try
            {
                var serializer = new XmlSerializer(typeof(T));

                textReader = new StringReader(xml);
                using (var reader = new XmlTextReader(textReader))
                {
                    // DTDs are refused and no external resources are resolved, so input containing
                    // a DOCTYPE throws instead of being expanded.
                    reader.DtdProcessing = DtdProcessing.Prohibit;
                    reader.XmlResolver = null;
                    // From here the XmlTextReader owns the StringReader and closes it on dispose,
                    // so clearing the variable keeps the finally block from disposing it a second
                    // time. If creating the reader fails, finally still disposes it.
                    textReader = null;
                    return (T)serializer.Deserialize(reader);
                }
            }
            finally
            {
                if (textReader != null)
                {
                    textReader.Dispose();
                }
            }
        }

        public static string SerializeXml<T>(T data)
        {
            var serializer = new XmlSerializer(typeof(T));
            // A plain StringWriter reports UTF-16, which XmlSerializer writes into the XML
            // declaration. This writer reports UTF-8 instead, though the result is still a .NET
            // string.
            using (var writer = new Utf8StringWriter())
            {
                serializer.Serialize(writer, data);
                return writer.ToString();
            }
        }

        // Returns gzipped data
        public static byte[] CompressGzip(byte[] bytes)
        {
            var output = new MemoryStream();
            using (var gzipOutputStream = new GZipOutputStream(output))
            {
                gzipOutputStream.Write(bytes, 0, bytes.Length);
                // Leaves the MemoryStream open when the gzip stream is disposed. Disposing still
                // writes the gzip trailer, and this must happen before the bytes are read back.
                gzipOutputStream.IsStreamOwner = false;
            }

            // Rewinds to the start so Read copies the whole compressed output.
            output.Seek(0, SeekOrigin.Begin);
            var outBytes = new byte[output.Length];
            output.Read(outBytes, 0, outBytes.Length);
            return outBytes;
        }

        // Decrompresses gzipped data
        public static byte[] DecompressGzip(byte[] bytes)
        {
            var input = new MemoryStream(bytes);
            var gZipInputStream = new GZipInputStream(input);

            var outStream = new MemoryStream();
            // Copies through a 4096-byte buffer until the gzip stream ends.
            StreamUtils.Copy(gZipInputStream, outStream, new byte[4096]);

            return outStream.ToArray();
        }

        #endregion

        public class Utf8StringWriter : StringWriter
        {
            #region Public Properties

            public override Encoding Encoding
            {
                get
                {
                    return Encoding.UTF8;
                }
            }

            #endregion
        }
    }
}
