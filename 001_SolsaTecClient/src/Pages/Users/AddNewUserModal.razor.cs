/*
 * Add-user modal built on UserModalBase. It hands the form layout to UserModalForm and supplies
 * only the creation logic. The form edits a GARVOLINGridRow. On valid submit, CreateUser converts
 * the row with UserHelper.ConvertToDto and the SSO usernames, then calls the user service. On
 * success it passes a grid row built from the returned user to SubmitUserCallback, then resets and
 * closes. IsSubmittingUser drives the submit button's text and enabled state during the request.
 */
using Blazored.Toast.Services;
using BrokersFinancialApiGateway.DTO;
using SolsaTec.Client.Models;
using SolsaTec.Shared;
using SolsaTec.Shared.Enums;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace SolsaTec.Client.Pages.Users
{
    [Authorize]
    public class AddNewUserModal : UserModalBase
    {
        /// <summary>
        /// Maps every GARVOLINRole value to its display name for the role choices. It is built once
        /// per component instance as a field initializer.
        /// </summary>
        IDictionary<GARVOLINRole, string> _roleSettingItems = Enum.GetValues(typeof(GARVOLINRole)).OfType<GARVOLINRole>().ToDictionary(k => k, v => v.GetDisplayName());

        protected override void OnInitialized()
        {
            // Starts with an empty row so the form has a model to bind on first render.
            UserModelItem = new GARVOLINGridRow();
        }

        protected override async Task CloseModal()
        {
            // Reset the row before the base close, so a reopened modal never shows half-entered
            // data from a cancelled attempt.
            UserModelItem = new GARVOLINGridRow();
            await base.CloseModal();
        }

        async Task CreateUser()
        {
            if (UserModelItem is null)
            {
                ToastService.ShowError("No user to create.");
                return;
            }

            // Set before the service call so the rendered submit button reads "Adding" and is
            // disabled while the request runs.
            IsSubmittingUser = true;

            // A null result from the service is treated as failure below.
            var newUser = await UserService.CreateNewUserAsync(UserHelper.ConvertToDto(UserModelItem, SsoUsernames));

            if (newUser is not null)
            {
                // The parent receives a row built from the user the service returned, not the
                // local form row.
                SubmitUserCallback.Invoke(new GARVOLINGridRow(newUser));
                ToastService.ShowSuccess("User successfully added.");
            }
            else
            {
                ToastService.ShowError("Unable to add user.");
                // On failure the flag is cleared and the modal stays open with the input intact
                // for a retry.
                IsSubmittingUser = false;
                return;
            }

            IsSubmittingUser = false;
            UserModelItem = new GARVOLINGridRow();

            await CloseModal();
        }

        protected override void BuildRenderTree(RenderTreeBuilder __builder)
        {
            __builder.OpenComponent<UserModalForm>(0);
            __builder.AddAttribute(1, "Title", "Add New User");
            __builder.AddAttribute(2, "UserModelItem", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<GARVOLINGridRow>(UserModelItem));
            __builder.AddAttribute<GARVOLINGridRow>(3, "OnValidSubmit", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<GARVOLINGridRow>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<GARVOLINGridRow>(this, new System.Func<System.Threading.Tasks.Task>(CreateUser))));
            // Derived from IsSubmittingUser: false gives "Add" with the button enabled, true gives
            // "Adding" with it disabled.
            __builder.AddAttribute(4, "SubmitButtonText", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<string>(IsSubmittingUser ? "Adding" : "Add"));
            __builder.AddAttribute(5, "SubmitEnabled", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(!IsSubmittingUser));
            __builder.AddAttribute(6, "CloseModal", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create(this, new System.Func<System.Threading.Tasks.Task>(CloseModal))));
            __builder.AddAttribute(7, "SsoUsernames", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<List<SSOUsername>>(SsoUsernames));
            __builder.AddAttribute(8, "RoleSettingItems", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<IDictionary<GARVOLINRole, string>>(_roleSettingItems));
            __builder.AddAttribute(9, "ModalVisible", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<bool>(ModalVisible));
            __builder.AddAttribute<bool>(10, "ModalVisibleChanged", Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<Microsoft.AspNetCore.Components.EventCallback<bool>>(Microsoft.AspNetCore.Components.EventCallback.Factory.Create<bool>(this, Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.CreateInferredEventCallback(this, __value => ModalVisible = __value, ModalVisible)
            )));
            __builder.CloseComponent();
        }
    }
}
