/*
 * Declares turning off notifications for the user with the given id.
 */
namespace SolsaTec.Client.Services;

public interface INotificationHttpClient
{
    Task DisableNotifications(Guid userId);
}
