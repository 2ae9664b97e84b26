/*
 * Pairs a property path on an entity with the DataTable column its value is written to.
 */
using System.Data;
using IxdeRio.Core.Data.Abstraction.Reflection;

namespace IxdeRio.Core.Data.Abstraction
{
    public class DbEntityBinding
    {
        public PropertyPath PropertyPath { get; set; }   
        public DataColumn   RelatedColumn { get; set; }
    }
}
