/*
 * Records the chain of properties from an entity root down to a leaf property, which DbEngine uses
 * as the dictionary key for column bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace IxdeRio.Core.Data.Abstraction.Reflection
{
    public class PropertyPath : ICloneable
    {
        #region Properties

        /// <summary>
        /// Stays null until the first AddProperty call.
        /// </summary>
        public List<PropertyInfo> Path { get; private set; }

        public PropertyInfo LeafProperty
        {
            get { return GetLeafProperty(); }
        }

        #endregion Properties

        #region Methods

        public void AddProperty(PropertyInfo property)
        {
            if (Path == null)
            {
                Path = new List<PropertyInfo>();
            }

            Path.Add(property);
        }

        /// <summary>
        /// Copies the property list into a new instance, so extending the copy leaves this one
        /// unchanged; returns null when no property was ever added.
        /// </summary>
        public object Clone()
        {
            if (Path == null)
            {
                return null;
            }

            var path = new PropertyPath();

            foreach (var property in Path)
            {
                path.AddProperty(property);
            }

            return path;
        }

        /// <summary>
        /// Null for a path that holds no properties.
        /// </summary>
        private PropertyInfo GetLeafProperty()
        {
            if (Path == null ||
                Path.Count == 0)
            {
                return null;
            }

            return Path.Last();
        }

        #endregion Methods
    }
}
