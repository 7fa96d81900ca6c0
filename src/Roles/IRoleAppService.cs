/*
 * Asynchronous role operations: create, read, update and delete by long id, paged and filtered
 * listing, permission lookups overall and per role, and a check whether a role is still
 * referenced.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CytaVex.Domain;
using CytaVex.Roles.Dto;

namespace CytaVex.Roles
{
    public interface IRoleAppService
    {
        Task<RoleDto> GetAsync(long id);
        Task<PagedResultDto<RoleDto>> GetAllAsync(PagedRoleResultRequestDto input);
        Task<RoleDto> CreateAsync(CreateRoleDto input);
        Task<RoleDto> UpdateAsync(RoleDto input);
        Task DeleteAsync(long id);
        Task<ListResultDto<PermissionDto>> GetAllPermissions();
        Task<GetRoleForEditOutput> GetRoleForEdit(long id);
        Task<ListResultDto<RoleListDto>> GetRolesAsync(GetRolesInput input);
        Task<List<RoleDto>> GetDefaultRolesAsync();
        Task<List<RoleDto>> GetAllRolesWithDetails();
        Task<List<RoleDto>> GetAllRolesWithBasicDetails();
        Task<List<PermissionDto>> GetAllPermissionsByRoleIdAsync(long roleId);
        /// <summary>
        /// Yields only a flag, not where the role is referenced, so a caller learns whether it is
        /// in use but not by what.
        /// </summary>
        Task<bool> IsRoleBeingUsedAnywhere(long roleId);
    }
}
