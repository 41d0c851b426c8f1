/*
 * Contract for recording per-box usage minutes and reading statistics for one box or for all
 * boxes; totalMinutes defaults to zero.
 */
using IxdaFen.BasicStructure.Entities;

namespace IxdaFen.BasicStructure.Interfaces;

public interface IBoxClientStatisticService
{
    Task<bool> SetBoxStatistic(Guid boxId, int totalMinutes = 0);
    Task<BoxClientStatistic?> GetStatisticsByBoxId(Guid boxId);
    Task<IEnumerable<BoxClientStatistic>?> GetStatisticsAll();
}
