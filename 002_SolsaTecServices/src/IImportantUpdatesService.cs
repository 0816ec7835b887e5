/*
 * Declares one asynchronous read that returns a sequence of CardDocument items.
 */
using SolsaTec.Shared;

namespace SolsaTec.Services;

public interface IImportantUpdatesService
{
    Task<IEnumerable<CardDocument>> GetImportantUpdates();
}
