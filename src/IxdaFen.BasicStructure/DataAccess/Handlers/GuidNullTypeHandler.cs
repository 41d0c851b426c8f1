/*
 * Maps nullable Guids for Dapper: values are written as uppercase text and null as an empty
 * string, and any text that fails to parse, including that empty string, reads back as null.
 */
using Dapper;
using System;
using System.Data;

namespace IxdaFen.BasicStructure.DataAccess.Handlers
{
    public class GuidNullTypeHandler : SqlMapper.TypeHandler<Guid?>
    {
        public override Guid? Parse(object value)
        {
            if (!Guid.TryParse((string)value, out Guid id))
                return null;

            return id;
        }

        public override void SetValue(IDbDataParameter parameter, Guid? value)
        {
            parameter.Value = value.HasValue ? value.ToString().ToUpper() : "";
        }
    }
}
