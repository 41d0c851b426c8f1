/*
 * Reads and writes stack rows in the SQLite Stacks table, and also clears the dependent Locks,
 * Boxes and StacksLight rows when a stack is deleted. Every method builds a Dapper
 * DynamicParameters set and passes fixed SQL to the injected ISqLiteRepository, then returns that
 * task directly. Reads go through GetOneAsync or GetManyAsync and writes through
 * ExecuteNonQueryBoolAsync. Guids are bound as strings from Guid.ToString(), so stored Ids must be
 * in that same text form to match. Calls share no state beyond the repository and the logger.
 */
using Dapper;

using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Helpers;

using Serilog;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class StacksDataController
    {
        /// <summary>
        /// Set once in the constructor and used by every method; nothing checks it for null, so a
        /// null repository throws at the first call inside the try, and that error is logged and
        /// rethrown.
        /// </summary>
        private readonly ISqLiteRepository _sqLiteRepository;
        /// <summary>
        /// Expression-bodied, so each access builds a context logger for this class from whatever
        /// Log.Logger is at that moment; a global logger configured after construction is still
        /// picked up.
        /// </summary>
        private static ILogger logger => Log.Logger.ForContext<StacksDataController>();

        public StacksDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }

        /// <summary>
        /// Добавление ячейки
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public Task<bool> CreateAsync(StackBase model)
        {
            // The try covers only the synchronous part, which reads the model and starts the call.
            // Because the task is returned without await, a failure inside the database call
            // reaches the awaiting caller and skips this catch, while a null model throws here and
            // is logged and rethrown.
            try
            {
                var parameters = new DynamicParameters();

                // Guid.ToString() gives the 36-character form of 32 lowercase hex digits and four
                // hyphens, and every Id comparison in this class matches against that text.
                parameters.Add("@Id", model.Id.ToString());
                parameters.Add("@Number", model.Number);
                parameters.Add("@Description", model.Description);
                parameters.Add("@OrderBy", model.OrderBy);
                parameters.Add("@Type", model.Type);
                parameters.Add("@Options", model.Options);

                // Inserts unconditionally; for a row that may already exist, InsertOrUpdateAsync
                // is the variant with ON CONFLICT handling.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                    INSERT INTO Stacks (
                        Id,
                        Number,
                        Description,
                        OrderBy,
                        Type,
                        Options) 
                      VALUES (
                        @Id,
                        @Number,
                        @Description,
                        @OrderBy,
                        @Type,
                        @Options)
                    ", parameters);
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                // A bare throw keeps the original stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// Обновление данных ячейки
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public Task<bool> UpdateAsync(StackBase model)
        {
            try
            {
                var parameters = new DynamicParameters();

                parameters.Add("@Id", model.Id.ToString());
                parameters.Add("@Number", model.Number);
                parameters.Add("@Description", model.Description);
                parameters.Add("@OrderBy", model.OrderBy);
                parameters.Add("@Type", model.Type);
                parameters.Add("@Options", model.Options);

                // Every column except Id is overwritten from the model, so unset model fields
                // overwrite stored values as well; if no row has this Id, nothing changes.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Stacks 
                        SET Number = @Number,
                        Description = @Description,
                        OrderBy = @OrderBy,
                        Type = @Type,
                        Options = @Options
                        Where Id = @Id
                    ", parameters);
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Обновление номера ячейки
        /// </summary>
        /// <param name="stackId"></param>
        /// <param name="newNumber"></param>
        /// <returns></returns>
        public Task<bool> UpdateStackNumberAsync(Guid stackId, int newNumber)
        {
            try
            {
                var parameters = new DynamicParameters();

                parameters.Add("@Id", stackId.ToString());
                parameters.Add("@Number", newNumber);

                // Only Number is written; Description, OrderBy, Type and Options keep their stored
                // values.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Stacks 
                        SET Number = @Number
                        Where Id = @Id
                    ", parameters);
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Upsert keyed on Id: a new Id inserts a full row, and an existing Id has all other
        /// columns replaced from the model.
        /// </summary>
        public Task<bool> InsertOrUpdateAsync(StackBase model)
        {
            try
            {
                var parameters = new DynamicParameters();

                parameters.Add("@Id", model.Id.ToString());
                parameters.Add("@Number", model.Number);
                parameters.Add("@Description", model.Description);
                parameters.Add("@OrderBy", model.OrderBy);
                parameters.Add("@Type", model.Type);
                parameters.Add("@Options", model.Options);

                // SQLite accepts ON CONFLICT(Id) only when Id is covered by a primary key or
                // unique index. The update branch reuses the bound parameters instead of the
                // excluded row, and here both carry the same values.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO Stacks (Id, Number, Description, OrderBy, Type, Options) 
                        VALUES (@Id, @Number, @Description, @OrderBy, @Type, @Options)
                        ON CONFLICT(Id) DO UPDATE 
                        SET Number = @Number,
                        Description = @Description, 
                        OrderBy = @OrderBy,
                        Type = @Type,
                        Options = @Options
                        Where Id = @Id 
                    ", parameters);
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Обновление данных с настройками ячейки
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public Task<bool> UpdateOptionsAsync(StackOptions model)
        {
            try
            {
                var parameters = new DynamicParameters();

                parameters.Add("@Id", model.Id.ToString());
                parameters.Add("@Options", model.Options);

                // Only the Id and Options of the StackOptions object are read, and only the
                // Options column changes.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Stacks 
                        SET Options = @Options
                        Where Id = @Id 
                    ", parameters);
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Удаление всех ячеек
        /// </summary>
        /// <returns></returns>
        public Task<bool> RemoveAll()
        {
            try
            {
                // Deletes every Stacks row with no filter. Unlike DeleteAsync, it leaves Locks,
                // Boxes and StacksLight alone, so their StackId or BoxId values stay as they were.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM Stacks 
                    ", null);
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Удаление ячейки по Id
        /// </summary>
        /// <param name="stackId"></param>
        /// <returns></returns>
        public Task<bool> DeleteAsync(Guid stackId)
        {
            try
            {
                var parameters = new DynamicParameters();

                parameters.Add("@Id", stackId.ToString());

                // The statements run in dependency order. Locks attached to this stack's boxes
                // lose their BoxId first, so no lock points at a removed box; the subquery is
                // needed because Locks reach the stack only through Boxes. Then the boxes go, then
                // the stack's light rows, and the stack row last. Example: a stack with two boxes,
                // one of them holding a lock, ends with that lock unassigned and no Boxes,
                // StacksLight or Stacks rows left for this Id.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Locks SET BoxId = NULL
                        WHERE Id IN (SELECT L.Id
			                        FROM Locks as L
			                        INNER JOIN Boxes as B on B.Id = L.BoxId
			                        WHERE B.StackId = @Id);
                        DELETE FROM Boxes WHERE StackId = @Id;
                        DELETE FROM StacksLight WHERE StackId = @Id;
                        DELETE FROM Stacks WHERE Id = @Id
                    ", parameters);
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Поиск по Id ячейки
        /// </summary>
        /// <param name="stackId"></param>
        /// <returns></returns>
        public Task<StackBase?> GetByIdAsync(Guid stackId)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", stackId.ToString());

                // SELECT * relies on Dapper matching column names to StackBase properties; an
                // unknown Id yields no row.
                return _sqLiteRepository.GetOneAsync<StackBase>(@"
                        SELECT * FROM Stacks WHERE Id = @Id
                    ", parameters);
            }
            catch (Exception ex)
            {
                logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Поиск ячейки по Id бокса
        /// </summary>
        /// <param name="boxId"></param>
        /// <returns></returns>
        public Task<StackBase?> GetByBoxIdAsync(Guid boxId)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", boxId.ToString());

                // Joins from Boxes, so an unknown box id gives no row, while a box whose StackId
                // matches no stack still gives one row with every stack column NULL.
                return _sqLiteRepository.GetOneAsync<StackBase>(@"
                        SELECT S.* 
                        FROM Boxes as B
                        LEFT JOIN Stacks as S ON S.Id = B.StackId
                        WHERE B.Id = @Id
                    ", parameters);
            }
            catch (Exception ex)
            {
                logger.Here().Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Поиск всех ячеек
        /// </summary>
        /// <returns></returns>
        public Task<IEnumerable<StackBase>> GetAllAsync()
        {
            try
            {
                // The repository's result type is nullable while this method's is not, so a null
                // result passes through unchanged despite the signature.
                return _sqLiteRepository.GetManyAsync<StackBase>(@"
                        SELECT * FROM Stacks
                    ", null);
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Поиск мастер-ячейки
        /// </summary>
        /// <returns></returns>
        public Task<StackBase?> GetMasterStack()
        {
            try
            {
                // The WHERE on B.IsMaster drops stacks without boxes, because their IsMaster is
                // NULL and SQLite treats NULL as false. If more than one box is master, several
                // rows match, and which one comes back depends on GetOneAsync and row order.
                return _sqLiteRepository.GetOneAsync<StackBase>(@"
                        SELECT 
                            ST.* 
                        FROM 
                           Stacks ST 
                        LEFT JOIN Boxes B 
                            ON ST.Id = B.StackId 
                        WHERE B.IsMaster
                    ", null);
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Обновление Id ячейки
        /// </summary>
        /// <returns></returns>
        public Task<bool> UpdateIdAsync(Guid oldId, Guid newId)
        {
            try
            {
                var parameters = new DynamicParameters();

                parameters.Add("@OldId", oldId.ToString());
                parameters.Add("@NewId", newId.ToString());

                // Only the Stacks row gets the new Id; Boxes.StackId and StacksLight.StackId still
                // hold the old value unless the caller updates them too.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE Stacks
                        SET Id = @NewId
                        Where Id = @OldId
                    ", parameters);
            }
            catch (Exception ex)
            {
                logger
                    .Here()
                    .Error(ex, ex.Message);
                throw;
            }
        }
    }
}
