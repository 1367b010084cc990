/*
 * Serializable record of one channel: its number goes out as an XML attribute and its bool array
 * as the Data element. The array stays null unless the two-argument constructor or the serializer
 * sets it.
 */
using System.Xml.Serialization;

namespace HeadBanger
{
    public class Channel
    {
        private int _channelNumber;
        private bool[] _data;

        /// <summary>
        /// Leaves Number 0 and Data null, for the XML serializer to fill.
        /// </summary>
        public Channel() { }

        public Channel(int channelNumber)
        {
            _channelNumber = channelNumber;
        }

        /// <summary>
        /// Allocates dataLength slots, all false.
        /// </summary>
        public Channel(int channelNumber, int dataLength)
        {
            _channelNumber = channelNumber;
            _data = new bool[dataLength];
        }

        [XmlAttribute("Number")]
        public int Number
        {
            get { return _channelNumber; }
            set { _channelNumber = value; }
        }

        [XmlElement("Data")]
        public bool[] Data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
