/*
 * Keeps a capped history of per-box activity records in a SQLite table, reached through an
 * injected repository with Dapper parameters. CreateAsync first runs BoxDetailsCountCheck, which
 * removes the oldest row of a box once it holds 30 or more, and only then inserts the new row. The
 * read methods return every row, the rows of one box joined with its box and stack numbers, or the
 * unsynced rows for a set of actions. MarkedAsSync sets IsSync so a row stops appearing in the
 * unsynced query. Guids and enums are stored as text, and every method wraps its body in a try
 * that logs the error and rethrows it.
 */
using Dapper;
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Helpers;
using Serilog;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace IxdaFen.BasicStructure.DataAccess.Controller
{
    public class BoxInfoDetailsDataController
    {
        #region Properties
        /// <summary>
        /// The repository handles the SQL calls; the controller keeps no other state between calls.
        /// </summary>
        private readonly ISqLiteRepository _sqLiteRepository;
        /// <summary>
        /// This is the per-box limit used by the trimming step. With 30 rows stored for a box, one
        /// check deletes the oldest, and the insert that follows brings the count back to 30.
        /// </summary>
        private const int BoxDetailsMaxCount = 30;

        /// <summary>
        /// Each read of this property builds a logger tagged with this class as its source context.
        /// </summary>
        private static ILogger Logger => Serilog.Log.Logger.ForContext<BoxInfoDetailsDataController>();
        #endregion

        #region Constructor
        public BoxInfoDetailsDataController(ISqLiteRepository sqLiteRepository)
        {
            _sqLiteRepository = sqLiteRepository;
        }
        #endregion

        #region CRUD

        /// <summary>
        /// Create
        /// </summary>
        /// <param name="boxInfoDetails"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public Task<bool> CreateAsync(BoxInfoDetails boxInfoDetails)
        {
            try
            {
                // Blocks until trimming finishes, so the delete of the oldest row completes before
                // the new row is written and can never pick that new row. The bool it returns is
                // not used here.
                BoxDetailsCountCheck(boxInfoDetails.BoxId).Wait();

                var parameters = new DynamicParameters();
                // A fresh Guid is generated for every insert, so any Id already set on the passed
                // object is not stored.
                parameters.Add("@Id", System.Guid.NewGuid().ToString());
                parameters.Add("@BoxId", boxInfoDetails.BoxId.ToString());
                parameters.Add("@UserId", boxInfoDetails.UserId.ToString());
                // The null-conditional lets a missing parcel be stored as NULL instead of
                // throwing.
                parameters.Add("@ParcelId", boxInfoDetails.ParcelId?.ToString());
                parameters.Add("@ParcelItemId", boxInfoDetails.ParcelItemId?.ToString());
                parameters.Add("@ParcelItemNumber", boxInfoDetails.ParcelItemNumber);
                parameters.Add("@ParcelItemStatus", boxInfoDetails.ParcelItemStatus);
                parameters.Add("@Action", boxInfoDetails.Action.ToString());
                parameters.Add("@Description", boxInfoDetails.Description);
                parameters.Add("@Page", boxInfoDetails.Page);
                parameters.Add("@IsSync", boxInfoDetails.IsSync);
                // The "s" format gives sortable text such as 2020-01-31T14:05:09, which drops
                // fractions of a second. Because of this layout, the text ORDER BY in the count
                // check sorts rows by time.
                parameters.Add("@DateTime", boxInfoDetails.DateTime.ToString("s"));
                parameters.Add("@IsOnline", boxInfoDetails.IsOnline);

                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        INSERT INTO 
                            BoxInfoDetails (Id, BoxId, UserId, ParcelId, ParcelItemId, ParcelItemNumber, ParcelItemStatus, Action, Description, Page, IsSync, DateTime, IsOnline) 
                        VALUES 
                            (@Id, @BoxId, @UserId, @ParcelId, @ParcelItemId, @ParcelItemNumber, @ParcelItemStatus, @Action, @Description, @Page, @IsSync, @DateTime, @IsOnline)
                    ", parameters);
            }
            catch (System.Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// Box Details Count Check
        /// </summary>
        /// <param name="boxId"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public async Task<bool> BoxDetailsCountCheck(System.Guid boxId)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@BoxId", boxId.ToString());

                // Get the count
                int countResult = await _sqLiteRepository.GetOneAsync<int>(@"
                        SELECT COUNT(*) FROM [BoxInfoDetails] WHERE [BoxId] = @BoxId
                    ", parameters);

                // Below the cap, nothing is deleted and the method reports success.
                if (countResult < BoxDetailsMaxCount)
                    return true;

                // Picks the single row of this box with the earliest DateTime text, using the
                // ascending order with LIMIT 1.
                System.Guid selectIdResult = await _sqLiteRepository.GetOneAsync<System.Guid>(@"
                        SELECT [Id] FROM [BoxInfoDetails] WHERE [BoxId] = @BoxId ORDER BY [DateTime] ASC LIMIT 1
                    ", parameters);

                // Adds the id to the same parameter set, so @BoxId stays in it next to @DeletedId.
                parameters.Add("@DeletedId", selectIdResult.ToString());

                // When the cap is reached, the result of this delete becomes the result of the
                // check.
                return await _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                            DELETE FROM [BoxInfoDetails] WHERE [Id] = @DeletedId
                    ", parameters);
            }
            catch (System.Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Delete be id
        /// </summary>
        /// <param name="boxInfoDetaiId"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public Task<bool> DeleteByIdAsync(System.Guid boxInfoDetaiId)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", boxInfoDetaiId.ToString());

                // COLLATE NOCASE lets the stored Guid text match whether it was written in upper
                // or lower case.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM BoxInfoDetails
                        WHERE Id = @Id COLLATE NOCASE
                    ", parameters);
            }
            catch (System.Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Get All
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public Task<IEnumerable<BoxInfoDetails>> GetAll()
        {
            try
            {
                // No parameters are passed, and every row for every box comes back unfiltered.
                return _sqLiteRepository.GetManyAsync<BoxInfoDetails>(@"
                        SELECT 
                            *
                        FROM BoxInfoDetails 
                    ", null);
            }
            catch (System.Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Get By Box Id
        /// </summary>
        /// <param name="boxId"></param>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public Task<IEnumerable<BoxInfoDetails>> GetByBoxId(System.Guid boxId)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@BoxId", boxId.ToString());

                // The LEFT JOINs keep a detail row even when its box or stack row is missing, and
                // BoxNumber and StackNumber are then null. The column aliases let these values map
                // by name onto the result type.
                return _sqLiteRepository.GetManyAsync<BoxInfoDetails>(@"
                        SELECT BID.Id, 
		                        BID.BoxId, 
		                        B.Number AS BoxNumber, 
		                        S.Number AS StackNumber,
		                        BID.UserId,
		                        BID.ParcelId,
		                        BID.ParcelItemId,
		                        BID.ParcelItemNumber,
		                        BID.ParcelItemStatus,
		                        BID.Action,
		                        BID.Description,
		                        BID.Page,
		                        BID.IsSync,
		                        BID.IsOnline,
		                        BID.DateTime                                                
                        FROM BoxInfoDetails AS BID
                        LEFT JOIN Boxes AS B ON B.Id = BID.BoxId COLLATE NOCASE
                        LEFT JOIN Stacks AS S ON S.Id = B.StackId COLLATE NOCASE
                        WHERE BoxId = @BoxId COLLATE NOCASE 
                    ", parameters);
            }
            catch (System.Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Get By Action Not Sync
        /// </summary>
        /// <param name="listBoxInfoActions"></param>
        /// <returns></returns>
        public Task<IEnumerable<BoxInfoDetails>> GetByActionNotSync(List<BoxInfoActions> listBoxInfoActions)
        {
            try
            {
                var parameters = new DynamicParameters();
                // The action names are passed as a sequence, which Dapper expands into a list of
                // parameters for the IN clause. They are compared as enum names because
                // CreateAsync stores Action with ToString.
                parameters.Add("@Action", listBoxInfoActions.Select(item => item.ToString()));

                // IsSync = 0 keeps only rows not yet marked by MarkedAsSync.
                return _sqLiteRepository.GetManyAsync<BoxInfoDetails>(@"
                        SELECT 
                            *
                        FROM BoxInfoDetails
                        WHERE Action IN @Action AND IsSync = 0 COLLATE NOCASE
                    ", parameters);
            }
            catch (System.Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Marked As Sync
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task<bool> MarkedAsSync(System.Guid id)
        {
            try
            {
                var parameters = new DynamicParameters();
                parameters.Add("@Id", id.ToString());

                // Setting IsSync to 1 takes the row out of the results of GetByActionNotSync, and
                // the row itself stays in the table.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        UPDATE ""BoxInfoDetails""
                        SET ""IsSync""=1
                        WHERE
                            Id = @Id
                    ", parameters);
            }
            catch (System.Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        #region House Keeping Services 
        /// <summary>
        /// Remove All
        /// </summary>
        /// <returns></returns>
        /// <exception cref="System.Exception"></exception>
        public Task<bool> RemoveAll()
        {
            try
            {
                // With no WHERE clause, this clears the history of every box at once.
                return _sqLiteRepository.ExecuteNonQueryBoolAsync(@"
                        DELETE FROM BoxInfoDetails
                    ", null);
            }
            catch (System.Exception ex)
            {
                LoggerHelper.Here(Logger).Error(ex, ex.Message);
                throw;
            }
        }

        #endregion
    }
}
