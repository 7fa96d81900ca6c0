namespace CytaVex.Users.Dto
{
    // Types named by IUserAppService; nothing in this library reads their members.
    public class UserDto { }
    public class PagedUserResultRequestDto { }
    public class CreateUserDto { }
    public class EditUserDto { }
    public class ChangePasswordDto { }
    public class GetUserPermissionsDto { }
    public class GetUserPermissionsInputDto { }
    public class GetAuditLogDto { }
    public class PagedLogsResultRequestDto { }
    public class RecordTrailDto { }
}
