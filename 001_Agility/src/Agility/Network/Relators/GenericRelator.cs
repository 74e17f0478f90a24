/*
 * Folds joined rows into parents with child lists: a row of the current parent adds its child and
 * returns null, a new parent returns the finished previous one, and a null parent flushes the
 * last.
 */
using Agility.Models.Interfaces;
using System.Collections.Generic;

namespace Agility.Network.Relators
{
    internal class GenericRelator<T, TR> where T : class, IHasId, IHasChildren<TR> where TR : class, IHasId
    {
        public T Current;
        public T MapIt(T s, TR r)
        {
            if(s == null)
            {
                return Current;
            }

            if(Current != null && Current.Id == s.Id)
            {
                Current.Children.Add(r);
                return null;
            }

            var ret = Current;
            Current = s;
            Current.Children = new List<TR>();

            // A child Id of 0 counts as no child.
            if (r.Id != 0) { Current.Children.Add(r); }

            return ret;
        }
    }
}
