/*
 * Carries the data of the permissions admin screens: one tenant's matrix of categories,
 * permissions and roles, the users who have or are excluded from a permission, and the latest
 * change. It also carries the input that toggles a role's permission and adjusts user exclusions.
 * These types hold data only. Each list starts empty, so a payload that omits one leaves an empty
 * list rather than null, though an explicit JSON null still sets null.
 */
using SolsaTec.Shared.Enums;

namespace SolsaTec.Shared.Models
{
    /// <summary>The roles-and-permissions matrix of one tenant (GET permissions-api/view/admin/roles-and-permissions/{tenant}).</summary>
    public class PermissionsAdminPageViewModel
    {
        public List<PermissionCategory> PermissionCategories { get; set; } = new();
        public List<PermissionsAdminPagePermission> Permissions { get; set; } = new();
        public List<PermissionsAdminPageRole> Roles { get; set; } = new();
    }

    public class PermissionCategory
    {
        public int Id { get; set; }
        public string CategoryName { get; set; }
        public int DisplayOrder { get; set; }
    }

    public class PermissionsAdminPagePermission
    {
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public int PermissionsCategoriesId { get; set; }
        public bool SiteSettingEnabled { get; set; }
        /// <summary>The roles that have the permission, each with its count of excluded users.</summary>
        public List<PermissionsAdminPagePermissionRole> Roles { get; set; } = new();
    }

    public class PermissionsAdminPagePermissionRole
    {
        public int Id { get; set; }
        public string RoleName { get; set; }
        public string Description { get; set; }
        public int ExcludedUsers { get; set; }
    }

    public class PermissionsAdminPageRole
    {
        public int Id { get; set; }
        public string RoleName { get; set; }
        public string Description { get; set; }
        public int UsersInRole { get; set; }
    }

    public class PermissionDetailsPageViewModel
    {
        public List<PermissionsDetailUser> UsersWithAccess { get; set; } = new();
        public List<PermissionsDetailUser> ExcludedUsers { get; set; } = new();
    }

    public class PermissionsDetailUser
    {
        public Guid Id { get; set; }
        public string Username { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
    }

    public class PermissionsGetMostRecentChangeViewModel
    {
        public DateTime MostRecentChangeDate { get; set; }
        public string MadeByUser { get; set; }
    }

    /// <summary>A role's permission switched on or off, and (modify-user-permissions) the users excluded or let back in.</summary>
    public class UpdatePermissionInputDto
    {
        public int PermissionId { get; set; }
        public int RoleId { get; set; }
        public bool IsEnabled { get; set; }
        /// <summary>
        /// Starts empty, so a plain on or off toggle sends an empty list rather than null.
        /// </summary>
        public List<UserExclusionDto> UsersToModify { get; set; } = new();
    }

    public class UserExclusionDto
    {
        public string UserId { get; set; }
        /// <summary>
        /// UserId is a string here while PermissionsDetailUser.Id is a Guid, so a caller copying
        /// one into the other has to format it.
        /// </summary>
        public ExclusionBehaviors ExclusionBehavior { get; set; }
    }
}
