/*
 * Data access contract for the controllers: each call takes SQL text plus an optional parameter
 * object and returns mapped rows, an affected-row count or a success flag.
 */
namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public interface ISqLiteRepository
    {
        Task ValidateDb();

        Task<TModel?> GetOneAsync<TModel>(string query, object? parameters = null);

        Task<IEnumerable<TModel>?> GetManyAsync<TModel>(string query, object? parameters = null);

        Task<int> ExecuteNonQueryAsync(string query, object? parameters = null);

        Task<bool> ExecuteNonQueryBoolAsync(string query, object? parameters = null);
    }
}
