using System;

namespace Agility.Models
{
    public class StopwatchDataModel
    {
        private int _milliseconds;
        public int Milliseconds
        {
            get { return _milliseconds; }
            set {
                // Rounds half up to whole hundredths: 12344 becomes 12340 and 12345 becomes 12350.
                _milliseconds = ((value+5) / 10) * 10; // Round to 10s
            }
        }
        public int Mistakes { set; get; }
        public int Refusals { set; get; }
        /// <summary>
        /// Truncating instead of rounding is safe because the value is already a multiple of 10;
        /// 12340 prints as "12,34".
        /// </summary>
        public string FormattedTime => $"{Milliseconds / 1000:D},{(Milliseconds % 1000).ToString("D3").Substring(0, 2)}"; // This way we don't round when using Math.Floor or similar
        public bool HasRFData { set; get; } // Whether we have any new data from RFID timekeeping system
    }
}
