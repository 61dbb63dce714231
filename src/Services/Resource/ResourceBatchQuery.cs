/*
 * Acts as a dictionary key for one load request: a bundle name plus an ordered list of resource
 * names. GetHashCode returns a hash computed once in the constructor. Equals compares the names in
 * order, so the same names in a different order make a different key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using WebSocketSharp;

namespace Services.Resource
{
    internal class ResourceBatchQuery
    {
        public readonly string BundleName;
        public readonly IEnumerable<string> ResourceNames;

        public ResourceBatchQuery(string bundleName, IEnumerable<string> resourceNames)
        {
            BundleName = bundleName;
            // Copied into a list so the stored hash and later comparisons don't shift if the
            // caller's sequence changes.
            ResourceNames = resourceNames.ToList();
            _hash = CalcHash();
        }

        /// <summary>
        /// Joins without separators, so bundle "ab" with name "c" hashes like bundle "a" with name
        /// "c" prefixed by "b"; Equals still tells them apart.
        /// </summary>
        private int CalcHash()
        {
            var sb = new StringBuilder(BundleName);
            foreach (var name in ResourceNames)
            {
                sb.Append(name);
            }

            return sb.ToString().GetHashCode();
        }

        public override int GetHashCode()
        {
            return _hash;
        }

        public override bool Equals(object obj)
        {
            var query = obj as ResourceBatchQuery;
            // Equality checks the hash first, then the bundle and each name in order.
            if (query != null)
                return _hash == query._hash && BundleName == query.BundleName && ResourceNames.SequenceEqual(query.ResourceNames);
            return base.Equals(obj);
        }

        public override string ToString()
        {
            var sb = new StringBuilder(BundleName);
            foreach (var name in ResourceNames)
            {
                sb.Append(":").Append(name);
            }

            return sb.ToString();
        }

        private readonly int _hash;
    }
}
