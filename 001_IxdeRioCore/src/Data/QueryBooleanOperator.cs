/*
 * Operators joining a where condition in IQueryBuilder.AddWhereField.
 */
namespace IxdeRio.Core.Data
{
    public enum QueryBooleanOperator
    {
        And = 0,

        Or = 1
    }
}
