/*
 * Holds one editable SSO username row, and turns a grid user plus its SSO rows into the user
 * management DTO. ConvertToDto copies the user's fields and maps each SSO row that has a username
 * into an external username entry.
 */
using SolsaTec.Shared;
using BrokersFinancialApiGateway.DTO;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SolsaTec.Client.Models;
using SolsaTec.Server.Services;
using Blazored.Toast.Configuration;
using SolsaTec.Shared.OpenApiClients.IdentityServer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Telerik.Blazor;
using Telerik.Blazor.Components;
using Blazored.Toast.Services;

namespace SolsaTec.Client.Pages.Users
{
    public class SSOUsername
    {
        public BIFSSSOType Type { get; set; }
        /// <summary>
        /// The enum member name of Type, which ConvertToDto sends as the SSO type.
        /// </summary>
        public string TypeName => Type.ToString();
        public string Username { get; set; }
        public bool HasRepCodes { get; set; }
        public string RepCodes { get; set; }
    }

    public static class UserHelper
    {
        /// <summary>
        /// Rows whose Username is null or empty are dropped, and kept usernames and the email are
        /// trimmed. A null Role becomes its default value. RepCodes is split on commas with no
        /// trimming, so "A1, B2" gives "A1" and " B2". Blank RepCodes becomes null, not an empty
        /// list. ClientIpAddress is always sent empty.
        /// </summary>
        public static UserManagementUserDTO ConvertToDto(GARVOLINGridRow user, List<SSOUsername> ssoUsernames) =>
            new UserManagementUserDTO
            {
                UserId = user.UserId,
                FirstName = user.FirstName,
                LastName = user.LastName,
                Email = user.Email?.Trim(),
                Phone = user.Phone,
                TwoFactorEnabled = user.TwoFactorEnabled,
                TermsAccepted = user.TermsAccepted,
                Role = user.Role.GetValueOrDefault(),
                Usernames = ssoUsernames.Where(s => !string.IsNullOrEmpty(s.Username)).Select(s =>
                        new ExternalUsernameDTO
                        {
                            Username = s.Username.Trim(),
                            ClientIpAddress = "",
                            SSOType = s.TypeName,
                            RepCodes =
                                string.IsNullOrWhiteSpace(s.RepCodes)
                                    ? null
                                    : s.RepCodes.Split(",").ToList()
                        })
                    .ToList()
            };
    }
}
