/*
 * Declares adding a note to a case and reporting success as a bool.
 */
namespace SolsaTec.Client.Services;

public interface ICaseNoteService
{
    Task<bool> AddNoteAsync(Guid caseId, string note);
}
