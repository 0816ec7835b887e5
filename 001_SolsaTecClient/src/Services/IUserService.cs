/*
 * Declares removing a user by id and reporting success as a bool.
 */
namespace SolsaTec.Client.Services;

public interface IUserService
{
    Task<bool> RemoveUserAsync(Guid userId);
}
