/*
 * Records and queries per-box activity entries through the box info details data controller. One
 * SetBoxInfo overload builds a new entry with a fresh id and UTC timestamp, and the other stores a
 * caller-built entry as given. MarkedAsSync flags given entries as synced by id, and the
 * action-based queries pass straight through. A private routine deletes a box's entries older than
 * some days and then vacuums the store through the system data controller.
 */
using IxdaFen.BasicStructure.DataAccess.Controller;
using IxdaFen.BasicStructure.Entities;

using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaFen.BasicStructure.Enums;
using IxdaFen.BasicStructure.Interfaces;

namespace IxdaFen.BasicStructure.Services
{
    public class BoxInfoDetailsService : IBoxInfoDetailsService
    {
        private readonly BoxInfoDetailsDataController _boxInfoDetailsDataController;
        private readonly SystemDataController _systemDataController;

        private static ILogger Logger => global::Serilog.Log.Logger.ForContext<BoxInfoDetailsService>();

        public BoxInfoDetailsService(BoxInfoDetailsDataController boxInfoDetailsDataController,
            SystemDataController systemDataController)
        {
            _boxInfoDetailsDataController = boxInfoDetailsDataController;
            _systemDataController = systemDataController;
        }

        public virtual async Task<IEnumerable<BoxInfoDetails>> GetAll()
        {
            IEnumerable<BoxInfoDetails> res = await _boxInfoDetailsDataController.GetAll();
            return res;
        }

        public virtual async Task<IEnumerable<BoxInfoDetails>> GetByBoxId(Guid boxId)
        {
            IEnumerable<BoxInfoDetails> res = await _boxInfoDetailsDataController.GetByBoxId(boxId);
            return res;
        }

        /// <summary>
        /// Returns false without writing when the box id is the empty Guid. All other arguments are
        /// stored as given, including null optional parcel fields.
        /// </summary>
        public virtual async Task<bool> SetBoxInfo(Guid boxId, Guid userId, BoxInfoActions action,
            string description, VisitPageEnum page, bool isSync, bool isOnline,
            Guid? parcelId = null, Guid? parcelItemId = null, string parcelItemNumber = null, int? parcelItemStatus = null)
        {
            if (boxId == Guid.Empty) return false;
            // Each call creates a record with a new Guid, so repeated calls with identical
            // arguments add separate entries rather than updating one.
            var boxInfoDetails = new BoxInfoDetails
            {
                Id = Guid.NewGuid(),
                BoxId = boxId,
                UserId = userId,
                Page = page,
                Action = action,
                Description = description,
                ParcelId = parcelId,
                ParcelItemId = parcelItemId,
                ParcelItemNumber = parcelItemNumber,
                ParcelItemStatus = parcelItemStatus,
                IsSync = isSync,
                IsOnline = isOnline,
                DateTime = DateTime.UtcNow
            };
            return await _boxInfoDetailsDataController.CreateAsync(boxInfoDetails);
        }


        /// <summary>
        /// Stores the entry as given: unlike the other overload, it neither checks the box id nor
        /// sets Id and DateTime.
        /// </summary>
        public virtual async Task<bool> SetBoxInfo(BoxInfoDetails boxInfoDetails)
        {
            

            return await _boxInfoDetailsDataController.CreateAsync(boxInfoDetails);
        }

        public virtual async Task<bool> MarkedAsSync(IEnumerable<BoxInfoDetails> boxInfoDetails)
        {

            // Starts as true only for a non-empty input, so an empty list yields false. Each
            // controller result is ANDed in, so one failed mark makes the result false while the
            // loop still marks the remaining entries.
            var isMarked = boxInfoDetails.Any();
            foreach (BoxInfoDetails boxInfoDetail in boxInfoDetails)
            {
                isMarked &= await _boxInfoDetailsDataController.MarkedAsSync(boxInfoDetail.Id);
            }
            return isMarked;
        }

        public virtual Task<IEnumerable<BoxInfoDetails>> GetByActionNotSync(BoxInfoActions boxInfoActions)
        {
            // Wraps the single action in a list so both query methods share one controller call.
            return _boxInfoDetailsDataController.GetByActionNotSync(new List<BoxInfoActions> { boxInfoActions });
        }

        public virtual Task<IEnumerable<BoxInfoDetails>> GetByListActionsNotSync(List<BoxInfoActions> listBoxInfoActions)
        {
            return _boxInfoDetailsDataController.GetByActionNotSync(listBoxInfoActions);
        }


        private async Task DeleteOldRecords(Guid boxId, int days = 5)
        {
            var res = await _boxInfoDetailsDataController.GetByBoxId(boxId);
            if (res == null || !res.Any())
                return;


            // For example, with the default of 5 days, records whose DateTime is earlier than the
            // current time minus 5 days are selected for deletion.
            var date = DateTime.Now.AddDays(-days);

            var deleteList = res.Where(r => r.DateTime < date).ToList();


            if (deleteList.Any())
            {
                foreach (BoxInfoDetails item in deleteList)
                {
                    await _boxInfoDetailsDataController.DeleteByIdAsync(item.Id);
                }

                // The vacuum runs only when at least one record was deleted, and only once after
                // all the deletions.
                await _systemDataController.VacuumAsync();
            }
        }
    }
}
