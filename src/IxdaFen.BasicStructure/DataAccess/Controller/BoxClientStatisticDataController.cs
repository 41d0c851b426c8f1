/*
 * Keeps one BoxClientStatistic row per box and day, with a use count and accumulated minutes, and
 * reads those rows back joined to box and stack numbers. ChangeQuantity looks up today's row and
 * either inserts one starting at a single use or raises the existing counters. GetByBoxId totals
 * all days of a box into one row, while GetAll returns every daily row. Ids and dates are passed
 * as text, and lookups compare them with NOCASE collation. A failure in any method is logged and
 * rethrown.
 */
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class BoxClientStatisticDataController
    {
        private readonly ISqLiteRepository _sqLiteRepository;

        private static ILogger Logger => Log.Logger.ForContext<BoxClientStatisticDataController>();

        public BoxClientStatisticDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }


        /// <summary>
        /// Counts one use of the box for today and adds totalMinutes to its running time, returning
        /// what the repository reports for the insert or update. Example: a row holding 3 uses and
        /// 40 minutes, called with 15, becomes 4 uses and 55 minutes.
        /// </summary>
        public async Task<bool> ChangeQuantity(Guid boxId, int totalMinutes = 0)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@BoxId", boxId.ToString());
                // The day key is today's local date at midnight as culture-dependent text, so a
                // row only matches when the date is formatted the same way each call.
                parameters.Add("@Date", DateTime.Now.Date.ToString());

                var statistic = await _sqLiteRepository.GetOneAsync<BoxClientStatistic>(
                        @"
                        SELECT * FROM BoxClientStatistic WHERE BoxId = @BoxId AND Date = @Date COLLATE NOCASE
                    ", parameters);

                if (statistic == null)
                {
                    // The parameter bag from the lookup is reused, so @BoxId and @Date carry over
                    // into the insert.
                    parameters.Add("@Id", Guid.NewGuid().ToString());
                    parameters.Add("@QuantityOfUse", 1);
                    parameters.Add("@TotalTime", totalMinutes);

                    return await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                            INSERT INTO BoxClientStatistic 
                            (Id, BoxId, Date, QuantityOfUse, TotalTime) VALUES (@Id, @BoxId, @Date, @QuantityOfUse, @TotalTime)
                        ", parameters);
                }

                // The pre-increment also changes the loaded entity, and the raised count is what
                // gets stored.
                parameters.Add("@QuantityOfUse", ++statistic.QuantityOfUse);
                parameters.Add("@TotalTime", statistic.TotalTime + totalMinutes);

                return await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                            UPDATE BoxClientStatistic 
                            SET QuantityOfUse = @QuantityOfUse,
                                TotalTime = @TotalTime
                            WHERE BoxId = @BoxId AND Date = @Date
                        ", parameters);

            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Sums uses and minutes over every day of the box into one row, so Id and Date come from
        /// one of the grouped rows rather than a chosen day. Box and stack numbers are null when
        /// the box or its stack row is missing, because of the left joins.
        /// </summary>
        public Task<BoxClientStatistic> GetByBoxId(Guid boxId)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@BoxId", boxId.ToString());

                return _sqLiteRepository.GetOneAsync<BoxClientStatistic>(
                        @"
                        SELECT BCS.Id, 
		                    BCS.BoxId, 
                            B.Number AS BoxNumber, 
		                    S.Number AS StackNumber,
		                    BCS.Date,
		                    SUM(BCS.QuantityOfUse) AS QuantityOfUse,
		                    SUM(BCS.TotalTime) AS TotalTime
                        FROM BoxClientStatistic AS BCS
                        LEFT JOIN Boxes AS B ON B.Id = BCS.BoxId COLLATE NOCASE
                        LEFT JOIN Stacks AS S ON S.Id = B.StackId COLLATE NOCASE
                        WHERE BoxId = @BoxId COLLATE NOCASE 
                        GROUP BY BCS.BoxId
                    ", parameters);

            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Returns each daily row unaggregated, with the same joins as GetByBoxId.
        /// </summary>
        public Task<IEnumerable<BoxClientStatistic>> GetAll()
        {
            try
            {
                return _sqLiteRepository.GetManyAsync<BoxClientStatistic>(
                        @"
                        SELECT BCS.Id, 
		                    BCS.BoxId, 
                            B.Number AS BoxNumber, 
		                    S.Number AS StackNumber,
		                    BCS.Date,
		                    BCS.QuantityOfUse,
		                    BCS.TotalTime
                        FROM BoxClientStatistic AS BCS
                        LEFT JOIN Boxes AS B ON B.Id = BCS.BoxId COLLATE NOCASE
                        LEFT JOIN Stacks AS S ON S.Id = B.StackId COLLATE NOCASE
                    ");

            }
            catch (Exception ex)
            {
                Logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

    }
}
