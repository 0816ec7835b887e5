/*
 * Supplies icon class names and the user-management icon name for menus.
 */
namespace SolsaTec.Client.Shared.Navigation
{
    public interface INavMenuContentService
    {
        string GetIconClassNames();

        string GetUserManagementIconName();
    }
}
