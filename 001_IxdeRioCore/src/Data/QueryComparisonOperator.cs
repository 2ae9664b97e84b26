/*
 * Comparison operators a condition takes in IQueryBuilder.AddWhereField.
 */
namespace IxdeRio.Core.Data
{
    public enum QueryComparisonOperator
    {
        Equal = 0,

        NotEqual = 1,

        IsNull = 2,

        IsNotNull = 3,

        Major = 4,

        Minor = 5,

        In = 6
    }
}
