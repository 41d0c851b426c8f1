using Dapper;
using System;
using System.Data;

namespace IxdaFen.BasicStructure.DataAccess.Handlers
{
    class DateTimeTypeHandler : SqlMapper.TypeHandler<DateTime>
    {
        public override void SetValue(IDbDataParameter parameter, DateTime value)
        {
            parameter.Value = (value - new DateTime(1970, 1, 1)).TotalSeconds;
        }

        public override DateTime Parse(object value)
        {
            var dateTime = DateTime.Parse(value.ToString());

            return dateTime;
        }

    }
}
