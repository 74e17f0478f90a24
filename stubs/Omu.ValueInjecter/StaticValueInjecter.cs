// Stand-in for Omu.ValueInjecter's InjectFrom, written from Agility's callers
// (TeamEditViewModel, SelectableChildrenBase): copies the values of same-named, same-typed public
// properties from each source onto the target.
using System.Linq;
using System.Reflection;

namespace Omu.ValueInjecter
{
    public static class StaticValueInjecter
    {
        /// <summary>Sources are applied in order; returns the target.</summary>
        public static object InjectFrom(this object target, params object[] sources)
        {
            var targetProperties = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.GetSetMethod() != null && p.GetIndexParameters().Length == 0)
                .ToList();
            foreach (var source in sources)
            {
                foreach (var from in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (from.GetGetMethod() == null || from.GetIndexParameters().Length > 0) continue;
                    var to = targetProperties.FirstOrDefault(p => p.Name == from.Name && p.PropertyType == from.PropertyType);
                    if (to != null) to.SetValue(target, from.GetValue(source));
                }
            }
            return target;
        }
    }
}
