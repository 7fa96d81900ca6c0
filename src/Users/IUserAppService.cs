/*
 * Asynchronous user operations: create, read, update and delete, a per-tenant language preference,
 * several password-change paths including a forced change on first use, permission lookup by role,
 * and reading and writing audit logs. The tenant id is nullable, so language calls can be made
 * with no tenant given.
 */
using CytaVex.Domain;
using CytaVex.Repositories.Authentication.Dto;
using CytaVex.Roles.Dto;
using CytaVex.Settings;
using CytaVex.Users.Dto;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CytaVex.Users
{
    public interface IUserAppService
    {
        Task<UserDto> GetAsync(long id);
        Task<PagedResultDto<UserDto>> GetAllAsync(PagedUserResultRequestDto input);
        Task<UserDto> CreateAsync(CreateUserDto input);
        Task<UserDto> UpdateAsync(EditUserDto input);
        Task DeleteAsync(long id);

        Task<List<UserDto>> GetAllUsers();
        Task<ListResultDto<RoleDto>> GetRoles();
        /// <summary>
        /// Records the user's own language choice.
        /// </summary>
        Task ChangeLanguage(int? tenantId, long userId, ChangeUserLanguageDto input);
        Task<string> GetSelectedLanguage(int? tenantId, long userId);
        Task<bool> ChangePassword(ChangePasswordDto input);
        /// <summary>
        /// Takes the current password alongside the new one, and pairs with
        /// MustChangePasswordAsync, which reports whether this change is still required.
        /// </summary>
        Task ChangePasswordOnFirstUseAsync(long userId, string currentPassword, string newPassword);
        Task<bool> MustChangePasswordAsync(long userId);

        /// <summary>
        /// Changes the password by user id alone.
        /// </summary>
        Task<bool> ChangePasswordByUserId(ChangePasswordDto input);
        /// <summary>
        /// Takes a LoginResult and the new password instead of the current one, and reports the
        /// outcome as a bool.
        /// </summary>
        Task<bool> ResetPasswordByUserId(LoginResult loginResult, long userId, string newPassword);
        Task<UserDto> UpdateUserAsync(EditUserDto input);

        Task<List<GetUserPermissionsDto>> GetPermissionsByRoleId(GetUserPermissionsInputDto input);
        Task<PagedResultDto<GetAuditLogDto>> GetAllLogsAsync(PagedLogsResultRequestDto input);
        Task<RecordTrailDto> GetRecordTrailAsync(string entityName, string entityId);
        Task SaveAuditLogs(string methodName, string serviceName);
    }
}
