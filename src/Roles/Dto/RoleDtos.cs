namespace CytaVex.Roles.Dto
{
    // Types named by IRoleAppService and IUserAppService; nothing in this library reads their members.
    public class RoleDto { }
    public class PagedRoleResultRequestDto { }
    public class CreateRoleDto { }
    public class PermissionDto { }
    public class GetRoleForEditOutput { }
    public class RoleListDto { }
    public class GetRolesInput { }
}
