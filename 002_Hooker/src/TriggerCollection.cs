/*
 * Keeps two flags in a two-element array and exposes them as hook and discovered.
 */
using System.Xml.Serialization;

namespace Hooker
{
    class TriggerCollection
    {
        public bool hook
        {
            get { return values[0];}
            set { values[0]=value;}
        }
        public bool discovered
        {
            get { return values[1];}
            set { values[1] = value;}
        }
        /// <summary>
        /// Index 0 backs hook and index 1 backs discovered.
        /// </summary>
        public bool[] values=new bool[2];
    }
}
