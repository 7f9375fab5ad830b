// Stand-in for the Google GData .NET client: the general classes Form1 uses.
using System;
using System.Collections.Generic;
using System.Xml;

namespace Google.GData.Client
{
    public class AtomEntry
    {
        internal const string AtomNamespace = "http://www.w3.org/2005/Atom";

        public DateTime Published { get; internal set; }

        public void SaveToXml(XmlWriter writer)
        {
            writer.WriteStartElement("entry", AtomNamespace);
            writer.WriteElementString("published", AtomNamespace, XmlConvert.ToString(Published, XmlDateTimeSerializationMode.Utc));
            SaveContent(writer);
            writer.WriteEndElement();
        }

        internal virtual void SaveContent(XmlWriter writer)
        {
        }
    }

    public class Feed<T>
    {
        public List<T> Entries { get; } = new List<T>();
    }

    public class MediaFileSource
    {
        internal readonly string FileName;

        /// <summary>
        /// The content type is dropped in this stub, while the GData client's MediaFileSource keeps
        /// it and sends it with the upload.
        /// </summary>
        public MediaFileSource(string fileName, string contentType)
        {
            FileName = fileName;
        }
    }
}

namespace Google.GData.Extensions
{
    public interface IExtensionElementFactory
    {
        string XmlName { get; }
        string XmlPrefix { get; }
    }

    public class XmlExtension : IExtensionElementFactory
    {
        internal XmlExtension(XmlNode node)
        {
            Node = node;
        }

        public XmlNode Node { get; private set; }
        public string XmlName { get { return Node.LocalName; } }
        public string XmlPrefix { get { return Node.Prefix; } }
    }
}

namespace Google.GData.Extensions.MediaRss
{
    public class MediaCategory
    {
        internal readonly string Scheme;

        public MediaCategory(string value, string scheme)
        {
            Value = value;
            Scheme = scheme;
        }

        public string Value { get; set; }
    }

    public class MediaThumbnail
    {
        internal MediaThumbnail(string url, string time, string height, string width)
        {
            Url = url;
            Time = time;
            Height = height;
            Width = width;
        }

        public string Url { get; private set; }
        public string Time { get; private set; }
        public string Height { get; private set; }
        public string Width { get; private set; }
    }

    public class MediaGroup
    {
        public List<MediaCategory> Categories { get; } = new List<MediaCategory>();
    }
}

namespace Google.GData.Extensions.Location
{
    // Form1 imports this namespace and uses nothing in it.
    internal static class Unused
    {
    }
}
