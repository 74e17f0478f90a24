// Stand-in for Xceed.Wpf.Toolkit's DecimalUpDown and DoubleUpDown: value holders for a nullable
// number (see UpDownBase).
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class DecimalUpDown : UpDownBase<decimal?>
    {
    }

    public class DoubleUpDown : UpDownBase<double?>
    {
    }
}
