/*
 * Contract for the box event journal. Entries are written either from separate fields or from a
 * prepared record. They are read back by box, or by action while still unsynchronized, and flagged
 * as synchronized once handled.
 */
using IxdaFen.BasicStructure.Entities;
using IxdaFen.BasicStructure.Enums;
namespace IxdaFen.BasicStructure.Interfaces;

public interface IBoxInfoDetailsService
{
    Task<IEnumerable<BoxInfoDetails>?> GetAll();

    Task<IEnumerable<BoxInfoDetails>?> GetByBoxId(Guid boxId);

    /// <summary>
    /// The parcel fields are optional and default to null, so an event with no parcel passes only
    /// the box, user, action, description, source page and the two flags.
    /// </summary>
    Task<bool> SetBoxInfo(
        Guid boxId,
        Guid userId,
        BoxInfoActions action,
        string description,
        VisitPageEnum page,
        bool isSync,
        bool isOnline,
        Guid? parcelId = null,
        Guid? parcelItemId = null,
        string? parcelItemNumber = null,
        int? parcelItemStatus = null);

    Task<bool> SetBoxInfo(BoxInfoDetails boxInfoDetails);

    Task<bool> MarkedAsSync(IEnumerable<BoxInfoDetails> boxInfoDetails);

    Task<IEnumerable<BoxInfoDetails>?> GetByActionNotSync(BoxInfoActions boxInfoActions);

    Task<IEnumerable<BoxInfoDetails>?> GetByListActionsNotSync(List<BoxInfoActions> listBoxInfoActions);
}
