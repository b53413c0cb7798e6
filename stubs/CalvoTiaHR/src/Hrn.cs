// Stands for CalvoTia.HR, the RTF/HTML converter component (not in this repository). RTF to HTML is
// handed on to RtfPipe, with each picture written as a file into WebFolder and named in the HTML by
// its file name; HTML to RTF is written here (HtmlToRtf). A licence key is valid only against the
// product key the component holds; this stand-in holds none, so every key is refused and the
// converter runs unlicensed, as the other CalvoTia components do in their evaluation.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using RtfPipe;

namespace CalvoTia.HR
{
    public class Hrn
    {
        public const int HTML_TO_RTF = 1;
        public const int RTF_TO_HTML = 2;

        private readonly List<string> pictNames = new List<string>();

        // Refuses every key: no product key is held to check it against.
        public static bool HrsSetLicenseInfo(string licenseKey, string licenseId, string company)
        {
            return false;
        }

        // The folder the pictures of an RTF to HTML conversion are written to.
        public string WebFolder { get; set; } = "";

        // No flag changes the conversions of this stand-in.
        public void HrsSetFlags(bool set, int flags)
        {
        }

        public string HrsConvertBuffer(string buffer, int conversionType)
        {
            pictNames.Clear();
            switch (conversionType)
            {
                case RTF_TO_HTML:
                    return Rtf.ToHtml(buffer, new RtfHtmlSettings { ImageUriGetter = WritePicture });
                case HTML_TO_RTF:
                    var converter = new HtmlToRtf();
                    string rtf = converter.Convert(buffer);
                    for (int i = 0; i < converter.PictureCount; i++) pictNames.Add("");
                    return rtf;
                default:
                    throw new ArgumentException("Unknown conversion type " + conversionType, nameof(conversionType));
            }
        }

        // The pictures of the last conversion.
        public int HrsGetPictCount() => pictNames.Count;

        public string HrsGetPictName(int index) => pictNames[index];

        private string WritePicture(Picture picture)
        {
            string name = "hrn" + (pictNames.Count + 1);
            if (picture.MimeType() == "image/jpeg")
            {
                name += ".jpg";
                File.WriteAllBytes(Path.Combine(WebFolder, name), picture.Bytes);
            }
            else
            {
                // A picture System.Drawing can't read (some metafiles) is written as it came.
                try
                {
                    using (var image = Image.FromStream(new MemoryStream(picture.Bytes)))
                    {
                        image.Save(Path.Combine(WebFolder, name + ".png"), ImageFormat.Png);
                    }
                    name += ".png";
                }
                catch (ArgumentException)
                {
                    name += "." + picture.MimeType().Split('/', '-').Last();
                    File.WriteAllBytes(Path.Combine(WebFolder, name), picture.Bytes);
                }
            }
            pictNames.Add(name);
            return name;
        }
    }
}
