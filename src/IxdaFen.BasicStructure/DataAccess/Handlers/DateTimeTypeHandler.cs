/*
 * Lets Dapper store DateTime values as seconds since the 1970 epoch and read them back from either
 * such a number or date text. The subtraction ignores DateTime.Kind, and one day after the epoch
 * is stored as 86400.
 */
using Dapper;
using System;
using System.Data;
using System.Globalization;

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
            // SetValue stores seconds since 1970; a date stored as text is parsed
            var dateTime = double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var seconds)
                ? new DateTime(1970, 1, 1).AddSeconds(seconds)
                : DateTime.Parse(value.ToString());

            return dateTime;
        }

    }
}
