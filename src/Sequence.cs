using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace HeadBanger
{
    /// <summary>
    /// One song's chart, read from an XML .seq file: the song's details and four channels of
    /// steps, lanes A, B, X and Y, one step every Interval milliseconds.
    /// </summary>
    public class Sequence
    {
        /// <summary>
        /// Reads the chart at a path relative to the game's folder; backslashes are allowed.
        /// </summary>
        public Sequence(string path)
        {
            XElement root;
            using (Stream stream = TitleContainer.OpenStream(path))
            {
                root = XDocument.Load(stream).Root;
            }

            Title = (string)root.Element("Title");
            Artist = (string)root.Element("Artist");
            BPM = (int)root.Element("BPM");
            MusicLength = (int)root.Element("MusicLength");
            CueName = (string)root.Element("CueName");
            PreviewCueName = (string)root.Element("PreviewCueName");
            Interval = (float)root.Element("Interval");

            Channels = new Channel[4];
            foreach (XElement element in root.Elements("Channel"))
            {
                Channel channel = new Channel((int)element.Attribute("Number"));
                channel.Data = element.Elements("Data").Select(d => XmlConvert.ToBoolean(d.Value)).ToArray();
                Channels[channel.Number] = channel;
            }
        }

        /// <summary>
        /// The song's title.
        /// </summary>
        public string Title { get; private set; }

        /// <summary>
        /// Who plays the song.
        /// </summary>
        public string Artist { get; private set; }

        /// <summary>
        /// Beats per minute.
        /// </summary>
        public int BPM { get; private set; }

        /// <summary>
        /// The song's length in seconds.
        /// </summary>
        public int MusicLength { get; private set; }

        /// <summary>
        /// The cue that plays the song.
        /// </summary>
        public string CueName { get; private set; }

        /// <summary>
        /// The cue that music select plays as the song's preview.
        /// </summary>
        public string PreviewCueName { get; private set; }

        /// <summary>
        /// Milliseconds between two rows of the chart.
        /// </summary>
        public float Interval { get; private set; }

        /// <summary>
        /// The four lanes, A, B, X and Y, by channel number.
        /// </summary>
        public Channel[] Channels { get; private set; }
    }
}
