/*
 * Stores and reads Reason records in the Reasons table by building SQL text and Dapper parameter
 * sets and passing them to the injected ISqLiteRepository, which opens the connection, runs the
 * statement under its lock and maps the rows. Write methods report whether at least one row
 * changed, and read methods return mapped Reason objects. The only state kept is the repository
 * reference.
 */
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class ReasonDataController
    {
        private readonly ISqLiteRepository _sqLiteRepository;
        /// <summary>
        /// Because this is a property, each use builds a context logger from whatever Log.Logger
        /// holds at that moment, so a logger configured later is still picked up.
        /// </summary>
        private static ILogger Logger => Log.Logger.ForContext<ReasonDataController>();

        public ReasonDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        public Task<bool> CreateAsync(Reason reason)
        {
            // The task is returned without being awaited, so this catch only sees exceptions
            // raised while building the call, such as a null reason failing at reason.Id; database
            // errors surface when the caller awaits the task.
            try
            {
                var parameters = new DynamicParameters();
                // The Guid is sent as text, the same form GetByIdAsync and DeleteById send, so
                // lookups compare equal strings.
                parameters.Add("@Id", reason.Id.ToString());
                parameters.Add("@Title", reason.Title);
                parameters.Add("@Type", reason.Type);

                // There is no conflict clause here, so if Id carries a unique constraint, reusing
                // an existing Id fails instead of updating.
                var query = @"
                    INSERT INTO Reasons 
                        (Id, Title, Type) 
                    VALUES 
                        (@Id, @Title, @Type)
                ";

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query, parameters);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<bool> InsertOrUpdateAsync(Reason reason)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", reason.Id.ToString());
                parameters.Add("@Title", reason.Title);
                parameters.Add("@Type", reason.Type);

                // SQLite upsert: a new Id is inserted, and an existing one has its Title and Type
                // overwritten. Either path changes one row, so the repository reports true. ON
                // CONFLICT(Id) is accepted only if Id has a unique index or key.
                var query = @"
                    INSERT INTO Reasons 
                        (Id, Title, Type) 
                    VALUES 
                        (@Id, @Title, @Type)
                    ON CONFLICT(Id) 
                    DO UPDATE SET 
                        Title = @Title,
                        Type = @Type
                    WHERE Id = @Id
                ";

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query, parameters);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<IEnumerable<Reason>> GetAllAsync()
        {
            try
            {
                var query = @"
                    SELECT * 
                    FROM Reasons;
                ";

                return _sqLiteRepository.GetManyAsync<Reason>(query);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<Reason?> GetByIdAsync(Guid reasonId)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", reasonId.ToString());

                var query = @"
                    SELECT * 
                    FROM Reasons 
                    WHERE Id=$Id;
                ";

                // QueryFirstOrDefault gives null when no row has this Id, which is why the result
                // is nullable.
                return _sqLiteRepository.GetOneAsync<Reason?>(query, parameters);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<IEnumerable<Reason>> GetAllByTypeAsync(ReasonType type)
        {
            try
            {
                var parameters = new DynamicParameters();
                // Dapper sends an enum parameter as its underlying integer, so the Type column is
                // compared with that number.
                parameters.Add("@Type", type);

                var query = @"
                    SELECT * 
                    FROM Reasons 
                    WHERE Type=$Type;
                ";

                return _sqLiteRepository.GetManyAsync<Reason>(query, parameters);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<bool> DeleteById(Guid id)
        {
            try
            {
                var param = new DynamicParameters();

                param.Add("@Id", id.ToString());

                const string query = @"
                    DELETE 
                    FROM Reasons 
                    WHERE Id = $Id;
                ";

                // Returns false when no row had this Id, because zero affected rows map to false.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query, param);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }

        public Task<bool> DeleteAll()
        {
            try
            {
                const string query = @"
                    DELETE 
                    FROM Reasons;
                ";

                // Also returns false on an already empty table, because zero rows are deleted.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(query);
            }
            catch (Exception e)
            {
                Logger.Here().Error(e, e.Message);
                throw;
            }
        }
    }
}
