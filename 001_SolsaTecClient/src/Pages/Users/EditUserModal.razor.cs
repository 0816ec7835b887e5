/*
 * Converts the loaded user and its SSO usernames to a DTO and awaits the service update. On
 * success it hands the DTO back as a grid row through the callback, then closes the modal.
 */
using SolsaTec.Client.Models;
using SolsaTec.Client.Services;

namespace SolsaTec.Client.Pages.Users
{
    public partial class EditUserModal : UserModalBase
    {
        private async Task UpdateUser()
        {
            if (UserModelItem is null)
            {
                ToastService.ShowError("No user to update.");
                return;
            }

            // Set before the await and cleared in both branches, so the submitting state ends
            // whether the update succeeds or fails.
            IsSubmittingUser = true;

            var dtoModel = UserHelper.ConvertToDto(UserModelItem, SsoUsernames);
            var response = await UserService.UpdateUserAsync(dtoModel);
            if (response)
            {
                SubmitUserCallback.Invoke(new GARVOLINGridRow(dtoModel));
                IsSubmittingUser = false;
                await CloseModal();
                ToastService.ShowSuccess("User successfully updated.");
            }
            else
            {
                IsSubmittingUser = false;
                ToastService.ShowError("Error updating user.");
            }
        }
    }
}
