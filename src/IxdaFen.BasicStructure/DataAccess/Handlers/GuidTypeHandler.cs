/*
 * Maps Guid columns to text for Dapper, writing the lowercase hyphenated form and reading through
 * the Guid constructor, which throws on text that is not a Guid.
 */
using Dapper;
using System;
using System.Data;

namespace IxdaFen.BasicStructure.DataAccess.Handlers
{
    class GuidTypeHandler : SqlMapper.TypeHandler<Guid>
    {
        public override void SetValue(IDbDataParameter parameter, Guid value)
        {
            parameter.Value = value.ToString();
        }

        public override Guid Parse(object value)
        {
            var id = new Guid(value.ToString());
            return id;
        }

    }

}
